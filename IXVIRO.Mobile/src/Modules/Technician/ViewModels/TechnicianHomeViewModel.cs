/*
 * Backs the technician home screen. InitializeAsync first checks the server's mobile version
 * against the installed one and may prompt for an update or end the app. Otherwise it fills the
 * bindable profile fields from the current authentication claims. Commands navigate to the
 * technician events page, start user impersonation for super admins, and log out. Both
 * impersonation and logout report failures through the alert service instead of throwing.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging;
using IXVIRO.Common.Extensions;
using IXVIRO.Mobile.Models;
using IXVIRO.Mobile.Providers;
using IXVIRO.Mobile.Services;
using IAuthService = IXVIRO.Mobile.Services.IAuthService;

namespace IXVIRO.Mobile.Modules.Technician.ViewModels;

public partial class TechnicianHomeViewModel : ObservableObject
{
    private readonly ILogger<TechnicianHomeViewModel> _logger;
    private readonly IRestService _restService;
    private readonly IAuthService _authService;
    public readonly AuthStateProvider _authState;
    private readonly IRootNavigator _rootNavigator;
    private readonly IAlertService _alertService;

    public string AppVersion { get; }

    public string AppEnvironment { get; }

    [ObservableProperty] 
    private bool isSuperAdmin;
    [ObservableProperty] 
    private bool isImpersonating;
    /// <summary>
    /// This derived property has no backing field, so the UI only learns of its changes through
    /// OnIsTechnicianChanged.
    /// </summary>
    public bool IsNotTechnician => !IsTechnician;
    [ObservableProperty]
    [NotNull]
    private string displayName = string.Empty;
    [ObservableProperty]
    [NotNull]
    private string employeeNumber = string.Empty;

    [ObservableProperty]
    private bool isTechnician;

    /// <summary>
    /// The generated IsTechnician setter raises change notification only for IsTechnician itself,
    /// so this hook raises it for IsNotTechnician too.
    /// </summary>
    partial void OnIsTechnicianChanged(bool value)
    {
        OnPropertyChanged(nameof(IsNotTechnician));
    }

    public TechnicianHomeViewModel(
        ILogger<TechnicianHomeViewModel> logger,
        IRestService restService,
        IAuthService authService,
        AuthStateProvider authState,
        IRootNavigator rootNavigator,
        IEnvironmentService envService,
        IAlertService alertService)
    {
        _logger = logger;
        _restService = restService;
        _authService = authService;
        _authState = authState;
        _rootNavigator = rootNavigator;
        _alertService = alertService;

        // Read once at construction, so the value is fixed for the lifetime of this view model.
        AppVersion = Microsoft.Maui.ApplicationModel.AppInfo.Current.VersionString;
        AppEnvironment = envService.CurrentEnvironment;
    }
    
    /// <summary>
    /// Must run before the profile fields are meaningful, because LoadUserProfileAsync is only
    /// reached through the version check below or after impersonation.
    /// </summary>
    public async Task InitializeAsync()
    {
        _logger.LogInformation("TechnicianHomeViewModel InitializeAsync");

        string currentVersion = Microsoft.Maui.ApplicationModel.AppInfo.Current.VersionString;
        
        var mobileVersion = await _restService.GetMobileVersionAsync();
        // If the server returns nothing, the installed version is used as its own target, so the
        // comparison is false and the profile loads without any prompt.
        var version = mobileVersion?.version ?? currentVersion;
        var forceUpdate = mobileVersion?.forceUpdate ?? false;
        var downloadUrl = "https://downloads.example/android.html";

        
        // A server version that is the same as or older than the installed one counts as current;
        // the profile is loaded then, or after the user declines an optional update.
        if (IsOlderVersion(currentVersion, version))
        {
            if (forceUpdate)
            {
                await _alertService.ShowAlertAsync("Update Required", "A new version of the app is available. Please download the latest version to continue using the app.", "OK");
                // Open download page and close app
                await Launcher.OpenAsync(new Uri(downloadUrl));
                // The process is killed right after the download page opens, so a required update
                // never reaches the profile load.
                this.CloseApp();
            }
            else
            {
                var result = await _alertService.ShowConfirmationAsync("Update Available", "A new version of the app is available. Do you want to update now?", "Yes", "No");
                if (result)
                {
                    await Launcher.OpenAsync(new Uri(downloadUrl));
                    this.CloseApp();
                }
                await LoadUserProfileAsync();
            }
        }
        else
        {
            await LoadUserProfileAsync();
        }
    }
    
    /// <summary>
    /// Compares numerically per component: "1.2.9" against "1.2.10" is older, because 9 &lt; 10.
    /// Each string needs at least a major and a minor part such as "1.2", or the Version
    /// constructor throws.
    /// </summary>
    private bool IsOlderVersion(string curVersion ,string newVersion)
    {
        var curVer = new Version(curVersion);
        var newVer = new Version(newVersion);
        return curVer < newVer;
    }
    
    private void CloseApp()
    {
        // Killing the app's own process ID ends the app at once without normal shutdown.
        var pid = Android.OS.Process.MyPid();
        Android.OS.Process.KillProcess(pid);
    }

    /// <summary>
    /// Every field falls back when its claim is absent: the name becomes "Unknown User", the
    /// employee number becomes empty, and the flags come from role or claim checks.
    /// </summary>
    private async Task LoadUserProfileAsync()
    {
        var authState = await _authState.GetAuthenticationStateAsync();
        var user = authState.User;
        var employeeNumber = user.GetClaimValue<string>("EmployeeNumber") ?? "";
        DisplayName = user.GetClaimValue<string>("Name") ?? "Unknown User";
        IsSuperAdmin = user.HasRole("SuperAdmin");
        IsImpersonating = user.GetClaimValue<bool>("IsImpersonating", false);
        IsTechnician = user.HasRole("Tech");
        
        // Adds a leading "#" for display, so "1234" becomes "#1234" and an empty number stays
        // empty.
        EmployeeNumber = !string.IsNullOrEmpty(employeeNumber) ? $"#{employeeNumber}" : string.Empty;
    }

    [RelayCommand]
    public async Task TechServiceEvents()
    {
        await _rootNavigator.ToTechnicianEventsPageAsync();
    }

    [RelayCommand]
    private async Task Impersonate()
    {
        string? username = await _alertService.ShowInputDialog("Impersonate User", "Enter the username to impersonate:", (string?)null, "OK", "Cancel");
        // A blank or whitespace username stops here, before the company code is asked for.
        if (string.IsNullOrWhiteSpace(username))
            return;
        string? companyCode = await _alertService.ShowInputDialog("Company Code", "Enter the company code:", "IXVIRO", "OK", "Cancel");

        try
        {
            var success = await _authService.ImpersonateUserAsync(username, companyCode);
            // A false result shows no message and leaves the profile unchanged.
            if (success)
            {
                await _alertService.ShowAlertAsync("Success", $"Impersonation of {username} successful.", "OK");
                // Reloads the claims so the screen shows the impersonated user's name, roles and
                // impersonation flag.
                await LoadUserProfileAsync();
            }
        }
        catch (Exception ex)
        {
            await _alertService.ShowAlertAsync("Error", $"Impersonation failed: {ex.Message}", "OK");
        }
    }

    [RelayCommand]
    public async Task Logout()
    {
        try
        {
            await _authService.LogoutAsync();
            // Navigation happens only after logout completes; if logout throws, the alert is shown
            // and the user stays on this page.
            await _rootNavigator.ToMainPageAsync();
        }
        catch (Exception ex)
        {
            await _alertService.ShowAlertAsync("Logout Failed", ex.Message, "OK");
        }
    }
}
