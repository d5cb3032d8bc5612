/*
 * Shows a technician's completion checklist for one service event. Four flags record whether an
 * on-site photo, a repair detail, a repair photo and a signature exist, and each flag drives a
 * status text and a green or red color that the page binds to on itself. The flags are recomputed
 * from the held event in the constructor, after each re-fetch in OnAppearing, and through the
 * callback given to the repair detail page. The buttons push capture pages that share the same
 * event and services, and Complete pops back.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Mobile.Interfaces;
using IXVIRO.Mobile.Modules.Technician.Services;
using IXVIRO.Mobile.Views;

namespace IXVIRO.Mobile.Modules.Technician.Pages;

public partial class UpdateDetailPage : ContentPage, INotifyPropertyChanged
{
    private readonly IPhotoUploadService _uploader;
    private readonly IIxviroApi _api;
    /// <summary>
    /// Replaced only when a fetch returns data; every check reads from whichever event is held
    /// here.
    /// </summary>
    private TechnicianServiceEventDto _se;

    /// <summary>
    /// These setters raise no change notification, so setting a flag directly leaves the UI stale
    /// until RefreshChecks runs.
    /// </summary>
    public bool OnSitePhotoUploaded { get; set; }
    public bool RepairDetailSaved { get; set; }
    public bool RepairPhotoUploaded { get; set; }
    public bool SignatureSaved { get; set; }

    /// <summary>
    /// True only when all four flags hold; false if any single item is missing.
    /// </summary>
    public bool AllChecksPassed =>
        OnSitePhotoUploaded && RepairDetailSaved && RepairPhotoUploaded && SignatureSaved;

    public string OnSitePhotoStatus => OnSitePhotoUploaded ? "On-Site Photo: Uploaded" : "On-Site Photo: Missing";
    public string RepairDetailStatus => RepairDetailSaved ? "Repair Detail: Entered" : "Repair Detail: Missing";
    public string RepairPhotoStatus => RepairPhotoUploaded ? "Repair Photo(s): Uploaded" : "Repair Photo(s): Missing";
    public string SignatureStatus => SignatureSaved ? "Signature: Captured" : "Signature: Missing";

    public Microsoft.Maui.Graphics.Color OnSitePhotoColor => OnSitePhotoUploaded 
        ? Microsoft.Maui.Graphics.Colors.Green 
        : Microsoft.Maui.Graphics.Colors.Red;

    public Microsoft.Maui.Graphics.Color RepairDetailColor => RepairDetailSaved 
        ? Microsoft.Maui.Graphics.Colors.Green 
        : Microsoft.Maui.Graphics.Colors.Red;

    public Microsoft.Maui.Graphics.Color RepairPhotoColor => RepairPhotoUploaded 
        ? Microsoft.Maui.Graphics.Colors.Green 
        : Microsoft.Maui.Graphics.Colors.Red;

    public Microsoft.Maui.Graphics.Color SignatureColor => SignatureSaved 
        ? Microsoft.Maui.Graphics.Colors.Green 
        : Microsoft.Maui.Graphics.Colors.Red;

    public UpdateDetailPage(TechnicianServiceEventDto se, IPhotoUploadService uploader, IIxviroApi api)
    {
        InitializeComponent();
        _se = se;
        _uploader = uploader;
        _api = api;
        // The page is its own binding source, so the XAML binds straight to the status and color
        // properties.
        BindingContext = this;
        // Computes the checks from the passed-in event so the list shows state before any fetch
        // completes.
        RefreshChecks();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        // Re-fetch to get latest attachments/repair detail
        try
        {
            var latest = await _api.ServiceEventAsync(_se.ServiceEventId);
            // A null response or null Data keeps the current event rather than clearing it.
            if (latest?.Data != null)
                _se = latest.Data;
        }
        catch (Exception)
        {
            // The fetch failed; the last known event is kept.
        }
        // Runs whether the fetch succeeded or failed, so the checks always reflect the held event.
        RefreshChecks();
    }

    private void RefreshChecks()
    {
        // Reads TypeCode by reflection on each attachment's runtime type; a null attachment,
        // missing property or null value compares unequal, and null Attachments yields false.
        OnSitePhotoUploaded = _se.Attachments?.Any(a =>
            a?.GetType().GetProperty("TypeCode")?.GetValue(a)?.ToString() == "OSPIC") ?? false;
        // A repair detail whose Id is Guid.Empty counts as not saved.
        RepairDetailSaved = _se.RepairDetail != null && _se.RepairDetail.Id != Guid.Empty;
        RepairPhotoUploaded = _se.Attachments?.Any(a =>
            a?.GetType().GetProperty("TypeCode")?.GetValue(a)?.ToString() == "RPPIC") ?? false;
        // Either a SIGN attachment or a non-null Signature passes; comparing with true turns a
        // null Attachments result into false.
        SignatureSaved = _se.Attachments?.Any(a => a.TypeCode == "SIGN") == true
                         || _se.Signature != null;

        // The computed status and color properties raise nothing themselves, so each is notified
        // here after the flags change.
        OnPropertyChanged(nameof(OnSitePhotoUploaded));
        OnPropertyChanged(nameof(RepairDetailSaved));
        OnPropertyChanged(nameof(RepairPhotoUploaded));
        OnPropertyChanged(nameof(SignatureSaved));
        OnPropertyChanged(nameof(AllChecksPassed));
        OnPropertyChanged(nameof(OnSitePhotoStatus));
        OnPropertyChanged(nameof(RepairDetailStatus));
        OnPropertyChanged(nameof(RepairPhotoStatus));
        OnPropertyChanged(nameof(SignatureStatus));

        OnPropertyChanged(nameof(OnSitePhotoColor));
        OnPropertyChanged(nameof(RepairDetailColor));
        OnPropertyChanged(nameof(RepairPhotoColor));
        OnPropertyChanged(nameof(SignatureColor));
    }

    /// <summary>
    /// The pushed page gets the same event; its changes reach this page through the re-fetch in
    /// OnAppearing when the page shows again.
    /// </summary>
    private async void OnOnSitePhotoClicked(object sender, EventArgs e)
    {
        // Reuse the existing camera page: send to OnSitePhotoPage
        await Navigation.PushAsync(new OnSitePhotoPage(_uploader, _se, _api));
    }

    private async void OnRepairDetailClicked(object sender, EventArgs e)
    {
        // Pass a refresh callback so RepairDetailPage can update the checklist in this page
        await Navigation.PushAsync(new RepairDetailPage(_se, _api, async () =>
        {
            // Re-reads the held event without fetching; the awaited completed task only fills the
            // async lambda.
            RefreshChecks();
            await Task.CompletedTask;
        }));
    }

    private async void OnRepairPhotoClicked(object sender, EventArgs e)
    {
        // Reuse the repair photo capture page (PictureCapturePage)
        await Navigation.PushAsync(new PictureCapturePage(_uploader, _se, _api));
    }

    private async void OnSignatureClicked(object sender, EventArgs e)
    {
        // Pass _se and _api to the signature page so it can save the signature
        await Navigation.PushAsync(new SignaturePadPage(_se, _api));
    }

    private async void OnCompleteClicked(object sender, EventArgs e)
    {
        // Returns without checking AllChecksPassed.
        await Navigation.PopAsync();
    }

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the caller's name when no property name is passed.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
