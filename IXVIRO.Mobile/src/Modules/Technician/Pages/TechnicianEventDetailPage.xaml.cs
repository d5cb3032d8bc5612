/*
 * Shows one technician service event and moves it through its status steps. The page starts from a
 * summary DTO. Each time it appears, it fetches the full event by the summary's id, recomputes the
 * ETA against UTC now, sets the buttons from the status code, raises notifications for its derived
 * display properties and rebuilds the numbered problem list. The status button sends the next
 * status code and reloads the event through RefreshEvent. In Progress instead opens the repair
 * detail page, whose save callback marks the event Completed and replaces that page with the
 * update detail page.
 */
using IXVIRO.Mobile.Interfaces;
using IXVIRO.Mobile.Modules.Technician.Services;
using IXVIRO.Mobile.Modules.Technician.ViewModels;
using IXVIRO.Mobile.Views;
using IXVIRO.Common.Models.DTOs;
using System.ComponentModel;
using System.Net.Http.Json;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;



namespace IXVIRO.Mobile.Modules.Technician.Pages;

public partial class TechnicianEventDetailPage : ContentPage, INotifyPropertyChanged
{
    private readonly IPhotoUploadService _uploader;
    private readonly IIxviroApi _api;
    private readonly ServiceEventSummaryDto _summary;
    /// <summary>
    /// Full event as last fetched; null until the first successful load in OnAppearing.
    /// </summary>
    private TechnicianServiceEventDto? _se;
    /// <summary>
    /// When no event is loaded these fall back to 0 or an empty string, so bindings never receive
    /// null text.
    /// </summary>
    public long ServiceEventNumber => _se?.ServiceEventNumber ?? 0;
    public long? InvoiceNumber => _se?.InvoiceNumber;
    public string UnitNumber => _se?.Unit?.UnitNumber ?? "";
    public string UnitType => _se?.Unit?.UnitTypeName ?? "";
    public string StatusTypeName => _se?.StatusTypeName ?? "";

    /// <summary>
    /// An invoice number of 0 counts the same as having none.
    /// </summary>
    public bool HasInvoiceNumber => InvoiceNumber != null && InvoiceNumber != 0;

    private bool _isBusy;
    public bool IsBusy
    {
        get => _isBusy;
        set
        {
            // Notifications are raised only on a real change; the other settable properties below
            // follow the same pattern.
            if (_isBusy != value)
            {
                _isBusy = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Time left until the estimated arrival; negative once that time has passed. Only OnAppearing
    /// recomputes it, not RefreshEvent.
    /// </summary>
    private TimeSpan ETA;

    public ObservableCollection<ProblemDisplayViewModel> Problems { get; set; } =
    new ObservableCollection<ProblemDisplayViewModel>();

    private bool _showAddPictures = true;
    public bool ShowAddPictures
    {
        get => _showAddPictures;
        set
        {
            if (_showAddPictures != value)
            {
                _showAddPictures = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _showCaptureSignature = true;
    public bool ShowCaptureSignature
    {
        get => _showCaptureSignature;
        set
        {
            if (_showCaptureSignature != value)
            {
                _showCaptureSignature = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _showRepairDetail = false;
    public bool ShowRepairDetail
    {
        get => _showRepairDetail;
        set
        {
            if (_showRepairDetail != value)
            {
                _showRepairDetail = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _showStatusButton;
    public bool ShowStatusButton
    {
        get => _showStatusButton;
        set
        {
            if (_showStatusButton != value)
            {
                _showStatusButton = value;
                OnPropertyChanged();
            }
        }
    }

    private string _statusButtonText = "Update Status";
    public string StatusButtonText
    {
        get => _statusButtonText;
        set
        {
            if (_statusButtonText != value)
            {
                _statusButtonText = value;
                OnPropertyChanged();
            }
        }
    }

    private string _statusText = "";
    public string StatusText
    {
        get => _statusText;
        set
        {
            if (_statusText != value)
            {
                _statusText = value;
                OnPropertyChanged();
            }
        }
    }

    private bool _showUpdateButton = false;
    public bool ShowUpdateButton
    {
        get => _showUpdateButton;
        set
        {
            if (_showUpdateButton != value)
            {
                _showUpdateButton = value;
                OnPropertyChanged();
            }
        }
    }

    /// <summary>
    /// Reads the constructor summary rather than _se, so customer and driver text are available
    /// before the fetch completes.
    /// </summary>
    public string CustomerDisplay => "Customer: " + _summary.CustomerName;
    public bool HasDriver => _summary?.DriverName != null;

    public string DriverDisplay =>
    HasDriver ? "Driver: " +_summary.DriverName : "Driver:";
    /// <summary>
    /// A location with a null TypeName shows "Location: Unknown"; a missing location shows just
    /// "Location:".
    /// </summary>
    public string LocationDisplay => _se?.Location != null ? "Location: " + (_se.Location?.TypeName ?? "Unknown") : "Location:";

    /// <summary>
    /// For example, UnitType "Trailer" and UnitNumber "42" give "Unit: Trailer #42".
    /// </summary>
    public string UnitDisplayName => $"{"Unit"}: {UnitType} #{UnitNumber}";
    /// <summary>
    /// Whole hours come from TotalHours, and Abs drops the minute sign, so -1.5 hours shows "-1h
    /// 30m " instead of "-1h -30m ".
    /// </summary>
    public string ETADisplayName => $"{(int)ETA.TotalHours}h {Math.Abs(ETA.Minutes)}m ";
    /// <summary>
    /// Uses the Hours and Minutes components. For example, 0h 20m is overdue and 2h 10m is not; a
    /// passed arrival such as -1h 30m also counts, since -1 &lt; 1 and -30 &lt;= 30.
    /// </summary>
    public bool IsOverdue => ETA.Hours < 1 && (ETA.Minutes <= 30);

    public TechnicianEventDetailPage(ServiceEventSummaryDto eventDetails, IIxviroApi api, IPhotoUploadService uploader)
    {
        InitializeComponent();
        _summary = eventDetails;
        _api = api;
        _uploader = uploader;
        // XAML bindings resolve against this page's own properties.
        BindingContext = this;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        IsBusy = true;

        try
        {
            // This runs on every appearance, including returning from a pushed page, so status
            // changes made there show up here.
            var response = await _api.ServiceEventAsync(_summary.ServiceEventId);
            _se = response.Data;
        }
        catch (Exception)
        {
            // The fetch failed; the last known event is kept.
        }
        // The ETA is measured against UtcNow, so a negative span means the arrival time has
        // already passed. With no event loaded the last ETA is kept.
        ETA = _se?.EstimatedTimeArrival - DateTime.UtcNow ?? ETA;
        UpdateButtonVisibility();

        // These are computed properties with no setters, so each one must be raised by name after
        // _se and ETA change.
        OnPropertyChanged(nameof(ServiceEventNumber));
        OnPropertyChanged(nameof(InvoiceNumber));
        OnPropertyChanged(nameof(UnitNumber));
        OnPropertyChanged(nameof(UnitType));
        OnPropertyChanged(nameof(StatusTypeName));
        OnPropertyChanged(nameof(CustomerDisplay));
        OnPropertyChanged(nameof(DriverDisplay));
        OnPropertyChanged(nameof(LocationDisplay));
        OnPropertyChanged(nameof(HasInvoiceNumber));
        OnPropertyChanged(nameof(UnitDisplayName));
        OnPropertyChanged(nameof(ETADisplayName));
        OnPropertyChanged(nameof(IsOverdue));
        OnPropertyChanged(nameof(EtaColor));

        Problems.Clear();

        // A missing problem list yields an empty one. Items are numbered from 1 with the total, so
        // three problems give (1,3), (2,3) and (3,3). Only OnAppearing rebuilds this collection.
        var probs = _se?.Problems?.ToList() ?? new List<ProblemDto>();
        int index = 1;
        int total = probs.Count;

        foreach (var prob in probs)
        {
            Problems.Add(new ProblemDisplayViewModel(prob, index, total));
            index++;
        }
        OnPropertyChanged(nameof(Problems));

        IsBusy = false;
    }

    private void UpdateButtonVisibility()
    {
        // Defaults are set first; only status "7" turns the update button on.
        ShowStatusButton = true;
        ShowUpdateButton = false; 

        // A null event or any other code falls to the default and hides the status button.
        switch (_se?.StatusTypeCode)
        {
            case "4": // En Route
                StatusButtonText = "Update to On-Site";
                ShowStatusButton = true;
                break;

            case "5": // On Site
                StatusButtonText = "Update to In Progress";
                ShowStatusButton = true;
                break;

            case "6": // In Progress
                StatusButtonText = "Enter Repair Detail";
                ShowStatusButton = true;
                break;

            case "7": // Completed
                StatusButtonText = "Update to Completed";
                ShowStatusButton = false;
                ShowUpdateButton= true;
                break;

            default:
                StatusButtonText = "Update Status";
                ShowStatusButton = false;
                break;
        }
    }

    private async void OpenCustomerInfo(object sender, EventArgs e)
    {
        // Each navigation handler passes the event currently held in _se to the new page.
        await Navigation.PushAsync(new CustomerDetailsPage(_se));
    }

    private async void OnImageButtonClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new PictureCapturePage(_uploader, _se, _api));
    }

    private async void OnCaptureSignatureClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new SignaturePadPage(_se, _api));
    }

    private async void OnRepairDetailClicked(object sender, EventArgs e)
    {
        // OnRepairDetailSaved is handed over as a callback for the repair detail page to call.
        await Navigation.PushAsync(new RepairDetailPage(_se, _api, OnRepairDetailSaved));
    }

    private async void OnUpdateDetailsClicked(object sender, EventArgs e)
    {
        await Navigation.PushAsync(new UpdateDetailPage(_se, _uploader, _api));
    }
    private async void OnStatusButtonClicked(object sender, EventArgs e)
    {
        // Nothing happens until an event has been loaded, because every step below reads its id.
        if (_se == null)
        {
            return;
        }

        try
        {
            switch (_se.StatusTypeCode)
            {
                case "4": // En Route → On Site
                    await _api.ServiceEventStatusUpdateAsync(_se.ServiceEventId, "5"); // On Site
                    await RefreshEvent();
                    break;

                case "5": // On Site → In Progress
                    await _api.ServiceEventStatusUpdateAsync(_se.ServiceEventId, "6"); // In Progress
                    await RefreshEvent();
                    // The photo page receives the event as reloaded by the refresh just above.
                    await Navigation.PushAsync(new OnSitePhotoPage( _uploader, _se, _api));
                    break;

                case "6": // In Progress → Final Details
                    // In Progress does not change status here; the move to Completed happens in
                    // OnRepairDetailSaved. The early return skips the refresh below.
                    OnRepairDetailClicked(sender, e);
                    return;

                case "7": // Completed → Complete
                    await _api.ServiceEventStatusUpdateAsync(_se.ServiceEventId, "8"); // Complete
                    break;
            }
            // Runs for every other path, including codes with no case, so the buttons reflect the
            // server's current status.
            await RefreshEvent();
        }
        catch (Exception ex)
        {
            // Any API or navigation failure in the steps above ends here. A status update may
            // already have been stored when a later refresh fails.
            await DisplayAlert("Error", "Failed to update status: " + ex.Message, "OK");
        }
    }

    private async Task RefreshEvent()
    {
        // Callers must ensure _se is set, since its id is read without a check.
        var response = await _api.ServiceEventAsync(_se.ServiceEventId);
        _se = response.Data;

        UpdateButtonVisibility();

        // An empty property name tells listeners that all properties changed, replacing the long
        // per-name list used in OnAppearing.
        OnPropertyChanged(string.Empty);
    }

    private async Task OnRepairDetailSaved()
    {
        if (_se != null)
        {
            await _api.ServiceEventStatusUpdateAsync(_se.ServiceEventId, "7"); // Completed
            var responseTemp = await _api.ServiceEventAsync(_se.ServiceEventId);
            // If the reload returns no data, the event held before the status update is passed on.
            var finalSe = responseTemp?.Data ?? _se;

            // Remove RepairDetailPage from the navigation stack
            var stack = Navigation.NavigationStack;
            // The top page is removed only if it is a repair detail page and is not the only page.
            // The update detail page then takes its place, and going back returns here.
            if (stack.Count > 1 && stack[stack.Count - 1] is RepairDetailPage)
            {
                Navigation.RemovePage(stack[stack.Count - 1]);
            }

            await Navigation.PushAsync(new UpdateDetailPage(finalSe, _uploader, _api));
        }
        return;
    }

    /// <summary>
    /// Hides the inherited event. Because the class lists INotifyPropertyChanged again, the
    /// interface's event maps to this one, and OnPropertyChanged below raises it.
    /// </summary>
    public new event PropertyChangedEventHandler? PropertyChanged;
    protected new void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    enum EtaStatusTypes
    {
        Info, Warning, Error
    }

    static readonly Color InfoColor = Colors.Black;
    static readonly Color WarningColor = Colors.Red;
    static readonly Color ErrorColor = Colors.Red;

    /// <summary>
    /// For example, 12 minutes gives Warning, 0 or -5 give Error, and 45 gives Info.
    /// </summary>
    private static EtaStatusTypes GetEtaStatusType(double mins)
    {
        if (mins < 30)
        {
            return mins > 0 ? EtaStatusTypes.Warning : EtaStatusTypes.Error;
        }
        else
        {
            return EtaStatusTypes.Info;
        }
    }

    private static Color GetEtaStatusColor(EtaStatusTypes status)
    {
        switch (status)
        {
            case EtaStatusTypes.Warning: return WarningColor;
            case EtaStatusTypes.Error: return ErrorColor;
            default: return InfoColor;
        }
    }
    /// <summary>
    /// Warning and Error both map to red and Info maps to black, so any ETA under 30 minutes,
    /// passed or not, is shown in red.
    /// </summary>
    public Color EtaColor => GetEtaStatusColor(GetEtaStatusType(ETA.TotalMinutes));
}
