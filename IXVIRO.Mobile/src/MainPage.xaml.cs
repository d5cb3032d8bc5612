/*
 * Start page that checks the server for a newer app version each time it appears, then checks and
 * requests location-always and camera permissions. Granted permissions toggle which controls are
 * visible. Other handlers upload compressed logs, open the technician view (the home page if
 * signed in, otherwise the login page) and open environment settings. Holding the environment
 * label for at least a second swaps it for the settings button, using the press time kept in a
 * field between the press and release handlers.
 */
using Microsoft.Extensions.DependencyInjection;
using IXVIRO.Mobile.Models;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Net.Http.Json;

using IXVIRO.Mobile.Modules.User.Pages;
using System.IO.Compression;
using System;
using Microsoft.Maui.ApplicationModel;
using System.Runtime.Versioning;
using CommunityToolkit.Maui.Storage;
using static IXVIRO.Mobile.Constants;
using IXVIRO.Mobile.Providers;
using MetroLog;
using MetroLog.Maui;
using static Microsoft.Maui.ApplicationModel.Permissions;
using IXVIRO.Mobile.Services;
using System.Runtime.CompilerServices;

namespace IXVIRO.Mobile
{
    public partial class MainPage : ContentPage
    {
        private readonly AuthStateProvider _authStateProvider;
        private readonly IAlertService _alertService;
        private readonly IEnvironmentService _envService;
        private readonly IRootNavigator _rootNavigator;
        private IRestService _restService;
        public string AppVersion { get; set; }
        
        /// <summary>
        /// Set by the press handler and read by the release handler to time how long the
        /// environment label was held.
        /// </summary>
        private DateTime _envPressStartUtc;
        string _appEnvironment;
        /// <summary>
        /// Bound to the page UI; the setter raises OnPropertyChanged so the label updates when
        /// OnAppearing reassigns it.
        /// </summary>
        public string AppEnvironment
        {
            get => _appEnvironment;
            set
            {
                _appEnvironment = value;
                OnPropertyChanged();
            }
        }

        public MainPage(
            IRestService restService,
            IAlertService alertService,
            AuthStateProvider authStateProvider,
            IEnvironmentService envService,
            IRootNavigator rootNavigator)
        {
            InitializeComponent();
            _restService = restService;
            _alertService = alertService;
            _authStateProvider = authStateProvider;
            _rootNavigator = rootNavigator;
            _envService = envService;
            AppVersion = AppInfo.Current.VersionString;
            AppEnvironment = _envService.CurrentEnvironment;
            // The page is its own binding source, so XAML bindings read AppVersion and
            // AppEnvironment from here.
            BindingContext = this;
           
        }

        /// <summary>
        /// Runs on every appearance, so the version check and permission check repeat whenever the
        /// user returns to this page.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // Refresh label each time the page appears
            AppEnvironment = _envService.CurrentEnvironment;

            string curVersion = AppInfo.Current.VersionString;
            
            bool forceUpdate = true;
            string newVersion = "";
            VersionInfo version = await _restService.GetMobileVersionAsync();
            // With no version info, the server version is set to the installed one and forcing is
            // turned off, so IsOlderVersion returns false and no update prompt appears.
            if(version != null)
            {
                newVersion = version.version;
                forceUpdate = version.forceUpdate;
            } else
            {
                newVersion = curVersion;
                forceUpdate = false;
            }
            string updateURL = "https://app-updates.example/android.html";

            if (IsOlderVersion(curVersion, newVersion))
            {
                // A forced update gives the user no choice: the alert has only OK, then the update
                // page opens and the process is ended, so the permission check below is never
                // reached.
                if (forceUpdate)
                {
                    await DisplayAlert("Update Required", "A new version of the app is available. Please download the latest version to continue using the app.", "OK");
                    await Launcher.OpenAsync(new Uri(updateURL));
                    CloseApp();
                    return;
                }
                else
                {
                    bool updateNow = await DisplayAlert("Update Available", "A new version of the app is available. Do you want to update now?", "Yes", "No");
                    // Declining an optional update falls through to the permission check as if no
                    // update existed.
                    if (updateNow)
                    {
                        await Launcher.OpenAsync(new Uri(updateURL));
                        CloseApp();
                        return;
                    }
                }
            }

            await CheckAllPermissions();
        }
        /// <summary>
        /// Both permissions must be granted: the three notice elements are hidden and the
        /// technician button is shown only then; any other result reverses that.
        /// </summary>
        async Task<bool> CheckAllPermissions()
        {
            PermissionStatus foregroundLocationStatus = await CheckPermission<Permissions.LocationAlways>();
            PermissionStatus cameraStatus = await CheckPermission<Permissions.Camera>();
            bool allPermissionsGranted = IsGranted(foregroundLocationStatus) && IsGranted(cameraStatus);
            if (allPermissionsGranted)
            {
                NeedPermissions1.IsVisible = false;
                NeedPermissions2.IsVisible = false;
                NeedPermissions3.IsVisible = false;
                TechnicianViewButton.IsVisible = true;
            }
            else
            {
                NeedPermissions1.IsVisible = true;
                NeedPermissions2.IsVisible = true;
                NeedPermissions3.IsVisible = true;
                TechnicianViewButton.IsVisible = false;

            }

            return allPermissionsGranted;
        }

        /// <summary>
        /// Requests the permission only when its current status is not Granted, so an already
        /// granted permission triggers no system prompt; returns the status after any request.
        /// </summary>
        async Task<PermissionStatus> CheckPermission<TPermission>() where TPermission : BasePermission, new()
        {
            PermissionStatus status = await Microsoft.Maui.ApplicationModel.Permissions.CheckStatusAsync<TPermission>();

            if (status != PermissionStatus.Granted)
            {
                status = await Microsoft.Maui.ApplicationModel.Permissions.RequestAsync<TPermission>();
            }

            return status;
        }

        static bool IsGranted(PermissionStatus status)
        {
            return status == PermissionStatus.Granted;
        }

        async void RequestPermissionsClicked(object sender, EventArgs e)
        {
            bool granted = await CheckAllPermissions();
            if (!granted)
            {
                // A second denial usually means the system will not prompt again, so the alert
                // sends the user to the device settings instead.
                _alertService.ShowAlert("Permission Required", "In order to use IXVIRO Technician you need to go to settings and enable location (always) and camera permissions.", "OK");
            }
        }

        async void TechServiceEventsClicked(object sender, EventArgs e)
        {
            await NavigateToTechWebAppAsync();
        }

        async void ShareLogClicked(object sender, EventArgs e)
        {

            SpinnerGrid.IsVisible = true;
            Spinner.IsRunning = true;
            string username = Preferences.Get("Username", "");
            string company = Preferences.Get("UserCompany", "");

            // Saved preferences are used first; the user is asked only when a value is missing or
            // blank.
            if (string.IsNullOrWhiteSpace(username))
            {
                username = await DisplayPromptAsync("What Is Your User Id?", "This is the Id you login with.", "OK", "Cancel");
            }

            if (string.IsNullOrWhiteSpace(company))
            {
                company = await DisplayActionSheet("What company are you with?", "Cancel", null, "IXVIRO", "STMP");
                // The action sheet returns the cancel button's text when dismissed, so it is
                // cleared here and later fails the non-blank check.
                if (company == "Cancel")
                {
                    company = "";
                }
            }

            LogController logController = new LogController();
            // The logs are compressed before the user details are validated, so this work happens
            // even when the upload is skipped.
            MemoryStream logFile = await logController.GetCompressedLogs();

            // Upload happens only with both a user id and a company; a cancelled prompt leaves the
            // id null or blank and falls into the error alert.
            if (!string.IsNullOrWhiteSpace(username) && !string.IsNullOrWhiteSpace(company))
            {
                bool success = (await _restService.UploadLogFileAsync(logFile, username, company)).IsSuccessStatusCode;
            }
            else
            {
                await DisplayAlert("User Information Error", "You must include a valid User Id and Company", "OK");
            }
            // Reached on both branches, so the spinner shown at the start is always hidden when
            // the handler completes normally.
            SpinnerGrid.IsVisible = false;
            Spinner.IsRunning = false;
        }

        async Task NavigateToTechWebAppAsync()
        {
            // The page comes from the app's service container so its constructor dependencies are
            // resolved there.
            TechnicianWebViewPage p = MauiProgram.Services.GetRequiredService<TechnicianWebViewPage>();
            Navigation.PushAsync(p);
        }
       

        /// <summary>
        /// Version compares component by component as numbers, e.g. "1.2" against "1.10" gives 2
        /// &lt; 10, so 1.2 counts as older; a string that is not a dotted number makes the
        /// constructor throw.
        /// </summary>
        bool IsOlderVersion(string curVersion, string newVersion)
        {
            Version curVer = new Version(curVersion);
            Version newVer = new Version(newVersion);
            return curVer < newVer;
        }
        /// <summary>
        /// Ends the app by killing its own Android process by id.
        /// </summary>
        void CloseApp()
        {
            int pid = Android.OS.Process.MyPid();
            Android.OS.Process.KillProcess(pid);
        }

        async void TechnicianViewClicked(object sender, EventArgs e)
        {
            // A missing identity counts as not signed in through the null check and the false
            // fallback.
            bool isAuthenticated = (await _authStateProvider.GetAuthenticationStateAsync()).User.Identity?.IsAuthenticated ?? false;
            if (isAuthenticated)
            {

                await _rootNavigator.ToTechnicianHomePageAsync();
            }
            else
            {
                LoginPage p = MauiProgram.Services.GetRequiredService<LoginPage>();
                Navigation.PushAsync(p);
            }
        }
        async void EnvironmentSettingsClicked(object sender, EventArgs e)
        {
            var page = new EnvironmentSettingsPage(
                MauiProgram.Services.GetRequiredService<IEnvironmentService>());

            await Navigation.PushAsync(page);
        }

        private void AppEnvironmentPressed(object? sender, EventArgs e)
        {
            _envPressStartUtc = DateTime.UtcNow;
        }

        private void AppEnvironmentReleased(object? sender, EventArgs e)
        {
            var elapsedMs = (DateTime.UtcNow - _envPressStartUtc).TotalMilliseconds;
            // Example: held for 1200 ms, the environment label is hidden and the settings button
            // is shown; a press of 800 ms changes nothing.
            if (elapsedMs >= 1000) // at least 1 second
            {
                AppEnvironmentButton.IsVisible = false;
                EnvironmentSettingsButton.IsVisible = true;
                
            }
        }

    }
}
