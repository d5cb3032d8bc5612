/*
 * Shows a technician the on-site photos already attached to a service event and lets them pick or
 * capture one more for upload. When the page appears, it loads the list of attachment types from
 * the cache or the API and looks for the one with code OSPIC. It then filters the event's
 * attachments by that code. Tapping the photo button uploads the photo under that type, tries to
 * reload the event, and pops the page. Skip only pops.
 */
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Media;
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Mobile.Interfaces;
using IXVIRO.Mobile.Modules.Technician.Services;
using System.Collections.ObjectModel;

namespace IXVIRO.Mobile.Modules.Technician.Pages;

public partial class OnSitePhotoPage : ContentPage
{
    private readonly IPhotoUploadService _uploader;
    private readonly IIxviroApi _api;
    /// <summary>
    /// Not readonly, because the refresh after an upload replaces it with the server's copy of the
    /// event.
    /// </summary>
    private TechnicianServiceEventDto _se;
    /// <summary>
    /// Stays null if the type list has no OSPIC entry, and the photo handler then stops with an
    /// alert.
    /// </summary>
    private AttachmentTypeDto? _onSiteType;

    /// <summary>
    /// A plain property, so each change is announced by an explicit OnPropertyChanged call.
    /// </summary>
    public bool IsUploading { get; set; }
    public ObservableCollection<AttachmentDto> Attachments { get; set; } = new();

    public OnSitePhotoPage(IPhotoUploadService uploader, TechnicianServiceEventDto se, IIxviroApi api)
    {
        InitializeComponent();
        // The page binds to itself, so XAML bindings resolve against IsUploading and Attachments
        // here.
        BindingContext = this;
        _uploader = uploader;
        _api = api;
        _se = se;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        // 1. Load or cache AttachmentTypes
        var cached = CacheHelper.Load<List<AttachmentTypeDto>>("AttachmentTypes");
        // A cached empty list counts as not loaded, so the types are fetched again.
        if (cached == null || cached.Count == 0)
        {
            List<AttachmentTypeDto> list;
            try
            {
                var types = await _api.AttachmentTypeListAsync();
                // A null response or null Data becomes an empty list, which leaves _onSiteType
                // null.
                list = types?.Data?.ToList() ?? new List<AttachmentTypeDto>();
            }
            catch (Exception)
            {
                // Any API failure also yields an empty list, so it is neither cached nor reused
                // next time.
                list = new List<AttachmentTypeDto>();
            }

            // Only a non-empty response is cached.
            if (list.Count > 0)
                CacheHelper.Save("AttachmentTypes", list);

            cached = list;
        }

        // 2. Determine On-Site type
        _onSiteType = cached.FirstOrDefault(t => t.Code == "OSPIC");

        // 3. Initialize attachments collection
        Attachments = new ObservableCollection<AttachmentDto>(
            _se.Attachments?.Where(a => a.TypeCode == "OSPIC")
            ?? Array.Empty<AttachmentDto>());

        // Attachments was given a new instance rather than being changed in place, so bindings
        // only see it after this notification.
        OnPropertyChanged(nameof(Attachments));
    }
    private async void OnTakePhotoClicked(object sender, EventArgs e)
    {
        if (_onSiteType == null)
        {
            await DisplayAlert("Error", "On-Site attachment type not found.", "OK");
            return;
        }

        try
        {
            // The storage write request's result is never checked; only a denied camera permission
            // ends the handler.
            var cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
            await Permissions.RequestAsync<Permissions.StorageWrite>();

            if (cameraStatus != PermissionStatus.Granted)
            {
                await DisplayAlert("Permissions", "Camera permission is required.", "OK");
                return;
            }

            FileResult? photo = null;
            var choice = await DisplayActionSheet("Upload a photo", "Cancel", null, "Choose from library", "Take photo");
            if (choice == "Choose from library")
                photo = await MediaPicker.PickPhotoAsync();
            else if (choice == "Take photo")
                photo = await MediaPicker.CapturePhotoAsync(new MediaPickerOptions { Title = $"OnSite-{DateTime.UtcNow:yyyyMMdd_HHmmss}.jpg" });

            // The flag is cleared in finally, so it resets whether the upload succeeds or throws.
            IsUploading = true;
            OnPropertyChanged(nameof(IsUploading));
            await _uploader.UploadPhotoAsync(
                photo,
                typeCode: _onSiteType.Code,
                photoTypeId: _onSiteType.Id,
                photoTypeName: _onSiteType.Name,
                seId: _se.ServiceEventId,
                companyCode: _se.CompanyCode,
                seNumber: _se.ServiceEventNumber.ToString());

            await DisplayAlert("Success", "On-Site photo uploaded successfully.", "OK");
        }
        catch (Exception ex)
        {
            await DisplayAlert("Upload Error", ex.Message, "OK");
        }
        finally
        {
            IsUploading = false;
            OnPropertyChanged(nameof(IsUploading));
        }

        // Refresh to include new attachment
        try
        {
            var seRefresh = await _api.ServiceEventAsync(_se.ServiceEventId);
            if (seRefresh?.Data != null)
            {
                _se = seRefresh.Data;
            }
        }
        catch (Exception)
        {
            // The refresh failed; the event held so far is kept.
        }

        // This is reached after a success and after an upload error alike, because the catch
        // blocks above do not return.
        await Navigation.PopAsync();
    }
    private async void OnSkipClicked(object sender, EventArgs e)
    {
        await Navigation.PopAsync();
    }
}
