/*
 * Shows a technician's service event summaries as cards, fetched from the API with the employee
 * and company claims taken from the auth state. The page is its own binding context, so IsBusy,
 * IsEmpty and HasItems are raised together through OnStateChanged whenever loading starts or ends.
 * OnAppearing loads the list, and does so twice when the collection starts empty, because
 * ReloadEventsAsync always calls LoadAsync again. Tapping a card pushes a detail page that shares
 * the same API and uploader. The status button posts an update and then reloads the list.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.AspNetCore.Components.Authorization;
using IXVIRO.Common.Extensions;
using IXVIRO.Mobile.Interfaces;
using IXVIRO.Mobile.Modules.Technician.Services;
using IXVIRO.Mobile.Providers;
using System.Collections.ObjectModel;

namespace IXVIRO.Mobile.Modules.Technician.Pages;

public partial class TechnicianEventsPage : ContentPage
{
    private readonly IIxviroApi _api;
    private readonly AuthStateProvider _authState;
    private readonly IPhotoUploadService _uploader;

    public ObservableCollection<ServiceEventCard> Cards { get; } = new();

    /// <summary>
    /// This is a plain auto-property with no change notification, so every assignment must be
    /// followed by OnStateChanged for bindings to see it.
    /// </summary>
    public bool IsBusy { get; set; }

    /// <summary>
    /// For example, when not busy with 0 cards, IsEmpty is true and HasItems is false. While busy,
    /// both are false.
    /// </summary>
    public bool IsEmpty => !IsBusy && Cards.Count == 0;
    public bool HasItems => !IsBusy && Cards.Count > 0;

    public TechnicianEventsPage(IIxviroApi api, AuthStateProvider authState, IPhotoUploadService uploader)
    {
        InitializeComponent();

        _api = api;
        _authState = authState;
        _uploader = uploader;

        BindingContext = this;

        // The converter is registered only when it is absent, because Add throws on a duplicate
        // key.
        if(!this.Resources.TryGetValue("IndexOfConverter", out var val))
        {
            this.Resources.Add("IndexOfConverter", new IndexOfInLayoutConverter());
        }

    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        if (Cards.Count == 0)
            await LoadAsync();

        await ReloadEventsAsync();
    }

    private async Task LoadAsync()
    {
        try
        {
            IsBusy = true;
            OnStateChanged();
            Cards.Clear();


            var auth = await _authState.GetAuthenticationStateAsync();
            var employeeCode = auth.User.GetClaimValue<string>("EmployeeNumber");
            // The company falls back to "IXVIRO" when its claim is missing, so in practice only a
            // blank employee number fails this check. The early return still runs the finally
            // block, which clears IsBusy.
            var companyCode = auth.User.GetClaimValue<string>("CompanyCode") ?? "IXVIRO";

            if (string.IsNullOrWhiteSpace(employeeCode) || string.IsNullOrWhiteSpace(companyCode))
            {
                await DisplayAlert("Error", "Invalid user profile. Please contact support.", "OK");
                return;
            }

            var result = await _api.GetServiceEventSummaryListAsync(employeeCode, companyCode);

            // A null result or null Data adds no cards, which leaves IsEmpty true.
            foreach(var ev in result?.Data ?? Enumerable.Empty<IXVIRO.Common.Models.DTOs.ServiceEventSummaryDto>())
            {
                var c = new ServiceEventCard(ev);
                Cards.Add(c);
            }
        }
        catch(Exception ex)
        {
            await DisplayAlert("Error", "Failed to load events: " + ex.Message, "OK");
        }
        finally
        {
            IsBusy = false;
            OnStateChanged();
        }
    }

    /// <summary>
    /// After a full reload, a given eventId moves its matching card to index 0. With no match, the
    /// API order stays.
    /// </summary>
    public async Task ReloadEventsAsync(Guid? eventId = null)
    {
        await LoadAsync();
        if (eventId.HasValue)
        {
            var id = eventId.Value;

            var card = Cards.FirstOrDefault(c => c.Event.ServiceEventId == id);

            // Find the matching card in the collection
            if(card != null)
            {
                Cards.Remove(card);
                Cards.Insert(0, card);
            }
        }
    }

    async void OnServiceEventTapped(object? sender, EventArgs e)
    {
        // The sender must be a Frame whose BindingContext is a ServiceEventCard.
        if(sender is Frame frame)
        {
            if(frame.BindingContext is ServiceEventCard card)
            {
                var detailPage = new TechnicianEventDetailPage(card.Event, _api, _uploader);
                await Navigation.PushAsync(detailPage);
            }
            else
            {
                await DisplayAlert("Error", "Binding was null", "OK");
            }
        }
        else
        {
            await DisplayAlert("Error", "Frame was null", "OK");
        }
    }

    void OnStateChanged()
    {
        OnPropertyChanged(nameof(IsBusy));
        OnPropertyChanged(nameof(IsEmpty));
        OnPropertyChanged(nameof(HasItems));
    }

    public async void UpdateStatus(object sender, EventArgs e)
    {
        if(sender is Button btn)
        {
            if(btn.BindingContext is ServiceEventCard card)
            {
                var item = card.Event;

                if (item == null)
                    return;

                try
                {
                    await _api.ServiceEventStatusUpdateAsync(item.ServiceEventId, "5");
                    OnPropertyChanged(nameof(ServiceEventCard.IsDispatched));
                }
                catch(Exception ex)
                {
                    await DisplayAlert("Error", "Failed to update status: " + ex.Message, "OK");
                }
            }
        }
        // The reload runs after success, after a failure, or when the sender is not a matching
        // button. It is skipped only when the card's Event is null, since that case returns
        // earlier.
        await LoadAsync();
    }
}
