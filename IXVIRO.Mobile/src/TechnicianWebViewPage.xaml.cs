/*
 * Hosts the technician web app in a WebView inside a pull-to-refresh view and bridges it to native
 * features. On construction and on every pull-to-refresh it compares the installed version with
 * the server's; when a forced update is newer, it opens the download page and kills the process.
 * The navigation handlers share _isLoadingPage and _currentUrl. Leaving a login page saves the
 * typed username, company and password, the password going to secure storage; arriving at a login
 * page writes them back into the inputs. On work-order pages, hidden fields decide whether
 * location tracking starts or stops.
 */
using Android.OS;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using IXVIRO.Mobile.Models;
using IXVIRO.Mobile.Services;
using System.Text.Json;

namespace IXVIRO.Mobile;

public partial class TechnicianWebViewPage : ContentPage
{
    private readonly ILocationService _locationService;

    private bool _isLoadingPage = false;
    /// <summary>
    /// Mirrors the location service's own state; it changes only through the
    /// LocationMonitoringChanged event.
    /// </summary>
    private bool _monitoringLocationChanges = false;

    private IRestService _restService;
    private ILogger<TechnicianWebViewPage> _logger;

    private string _currentUrl = String.Empty;

    public TechnicianWebViewPage(ILocationService locationService, ILogger<TechnicianWebViewPage> logger, IRestService restService)
	{
		InitializeComponent();
		_locationService = locationService;
		_locationService.LocationMonitoringChanged += LocationService_MonitoringChanged;
		_logger = logger;
		_restService = restService;

        // Async void, so the page continues loading while the version check runs in the
        // background.
        CheckVersion();

		var command = new Microsoft.Maui.Controls.Command(() =>
		{
			// Pulls made before a source is set are ignored. IsRefreshing is cleared as soon as
			// Reload is issued, not when the page finishes loading.
			if(TechnicianWebView.Source != null)
			{
				_logger.LogInformation("Pull to refresh.");
                CheckVersion();
				TechnicianWebView.Reload();
				TechnicianRefreshView.IsRefreshing = false;
			}
		});
		TechnicianRefreshView.Command = command;		

		var url = "https://tech.fieldservice.example/technicians/getworkorders";
		TechnicianWebView.Source = url;
	}

	private async void InjectDeviceInfo()
	{
        // The object literal is spliced directly into the setDevice call as its argument.
        var deviceInfoJson = $@"{{ ""Model"": ""{DeviceInfo.Model}"", ""Manufacturer"": ""{DeviceInfo.Manufacturer}"", ""Name"": ""{DeviceInfo.Name}"", ""OSVersion"": ""{DeviceInfo.VersionString}"", ""Idiom"": ""{DeviceInfo.Idiom}"", ""Platform"": ""{DeviceInfo.Platform}"" }}";

		string result = "";

		result = (await TechnicianWebView.EvaluateJavaScriptAsync($"setDevice({deviceInfoJson})")).ToString();
        _logger.LogInformation("Device Info logged: {0}", result);
    }


    public async void CheckVersion()
    {
        var curVersion = AppInfo.Current.VersionString;
        // When the server returns nothing, the current version is used as the target and
        // forceUpdate is cleared, so no prompt appears.
        var forceUpdate = true;

        var versionRest = await _restService.GetMobileVersionAsync();

        var newVersion = "";

        if (versionRest != null)
        {
            newVersion = versionRest.version;
            forceUpdate = versionRest.forceUpdate;
        }
        else
        {
            newVersion = curVersion;
            forceUpdate = false;
        }

        var updateURL = "https://techmobile.fieldservice.example/android.html";

        // A newer version without forceUpdate causes no action at all.
        if (IsOlderVersion(curVersion, newVersion))
        {
            if (forceUpdate == true)
            {
                await DisplayAlert("Update Required", "A new version of the app is available. Please download the latest version to continue using the app.", "OK");
                await Launcher.OpenAsync(new Uri(updateURL));
                // Runs after the launcher call returns, so the browser is opened before the
                // process dies.
                CloseApp();
            }
        }
    }

    public async void TechnicianWebView_Navigating(object sender, WebNavigatingEventArgs e)
	{
		var url = e.Url.ToLower();
		_logger.LogInformation("Begin Navigating to: {0}", url);


        // While the Navigated handler is still working on the previous page, every new navigation
        // is cancelled outright.
        if (_isLoadingPage)
		{
			_logger.LogInformation("Webview is Navigating.  Return from navigating.");
            e.Cancel = true;
            return;
		}

		try
		{
			// _currentUrl is the last page that loaded successfully, so this branch runs when
			// leaving the login page, typically on submit, and reads the inputs before that page
			// unloads.
			if(_currentUrl.Contains("login"))
			{
				_logger.LogInformation("Getting preference input values from login javascript.");

				// get username, password and company values from login page inputs.  This is minimum required to login automatically.
				string userEmail = await TechnicianWebView.EvaluateJavaScriptAsync("document.getElementById('Input_UserName').value");
				string pwd = await TechnicianWebView.EvaluateJavaScriptAsync("document.getElementById('Input_Password').value");
				string company = await TechnicianWebView.EvaluateJavaScriptAsync("document.getElementById('Input_Company').value");
                if (!String.IsNullOrWhiteSpace(userEmail) || !String.IsNullOrWhiteSpace(pwd) || !String.IsNullOrWhiteSpace(company))
                {
					_logger.LogInformation("There are user preference values.  User: {0}  Company: {1}", userEmail, company);
                }
                else
                {
                    _logger.LogInformation("User preference values do NOT exist.");
                }
                if (!String.IsNullOrWhiteSpace(userEmail))
                {
					Preferences.Set("Username", userEmail);
				}
                if (!String.IsNullOrWhiteSpace(pwd))
                {
                    await SecureStorage.SetAsync("UserPassword", pwd);
                    // Drops any older plain-preference copy so the password lives only in secure
                    // storage.
                    Preferences.Remove("UserPassword");
                }
                if (!String.IsNullOrWhiteSpace(company))
                {
					Preferences.Set("UserCompany", company);
				}
			}
		}
		catch(Exception ex)
		{
			_logger.LogError("Error in TechnicianWebView_Navigated: {0}", ex.Message);
		}
	}

    private bool IsOlderVersion(string curVersion, string newVersion)
    {
        // Version needs two to four numeric parts. An undefined part counts as -1, so with "1.4"
        // installed and "1.4.0" on the server, 1.4 < 1.4.0 and the app counts as older.
        var vOld = new Version(curVersion);
        var vNew = new Version(newVersion);

        if (vOld < vNew)
        {
            return true;
        }

        return false;
    }

    private async Task<string> GetSavedPasswordAsync()
    {
        // Secure storage is checked first. A password found only in preferences is copied into
        // secure storage and then removed from preferences. The result is an empty string when
        // neither store has one.
        var pwd = await SecureStorage.GetAsync("UserPassword") ?? String.Empty;
        if (pwd == String.Empty && Preferences.ContainsKey("UserPassword"))
        {
            pwd = Preferences.Get("UserPassword", "");
            if (pwd != String.Empty)
            {
                await SecureStorage.SetAsync("UserPassword", pwd);
            }
            Preferences.Remove("UserPassword");
        }
        return pwd;
    }

    private void CloseApp()
    {
        // Ends the process immediately, without going through the app lifecycle.
        Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
    }

    public async void TechnicianWebView_Navigated(object sender, WebNavigatedEventArgs e)
	{
		var url = e.Url.ToLower();

		// A blank address sends the WebView back to the login page instead of processing it.
		if (String.IsNullOrWhiteSpace(url))
		{
			_logger.LogInformation("Blank URL.  Navigating to LOGIN");
			TechnicianWebView.Source = "https://tech.fieldservice.example/identity/account/login";
			return;
		}


		// Set before any await so Navigating cancels other navigations until the flag is cleared
		// at the end.
		_isLoadingPage = true;

        try
		{
			if (e.Result == WebNavigationResult.Success)
			{
				_logger.LogInformation("Successfully Navigated to: {0}", url);
                // Recorded only on success and in lowercase; Navigating reads it to decide whether
                // the page being left was the login page.
                _currentUrl = url;

                if (url.Contains("technicians/getworkorders"))
                {
                    // Not awaited; the device info is sent in parallel with the status reads
                    // below.
                    InjectDeviceInfo();
                }

				// Checked before the login branch, so a URL containing both texts is handled as a
				// work-order page.
				if (url.Contains("technicians/getworkorders") ||
					url.Contains("technicians/updateworkorderstatus"))
				{
					// Read current status value from hidden html field on work order detail pages
					string result = await TechnicianWebView.EvaluateJavaScriptAsync("document.getElementById('currentStatus').value");

                    _logger.LogInformation("Technician Event Status: {0}", result);


                    // If technician event status is EN ROUTE start gps tracker
                    // If technician event status is any other status stop gps tracker
                    string trackLocationValue = await TechnicianWebView.EvaluateJavaScriptAsync("document.getElementById('TrackLocation').value");

                    var debugTest = "trackLocationValue: " + trackLocationValue + "    _monitoringLocationChanges: " + _monitoringLocationChanges.ToString();

                    _logger.LogInformation(debugTest);


					// Matches the exact strings "True" and "False". Any other value, such as a
					// missing field, leaves tracking as it is. The flag check prevents a second
					// Start while tracking is already running.
					if (trackLocationValue == "True" &&
						_monitoringLocationChanges == false)
					{
						string serviceEventId = await TechnicianWebView.EvaluateJavaScriptAsync("document.getElementById('EnRouteServiceEventId').value");
                        string techId = await TechnicianWebView.EvaluateJavaScriptAsync("document.getElementById('EnRouteTechnicianId').value");
                        _locationService.Start(serviceEventId, techId);
                    }
                    else if (trackLocationValue == "False" &&
						_monitoringLocationChanges == true)
					{
						_locationService.Stop();
					}
				}
				else if (url.Contains("login"))
				{
					_logger.LogInformation("Getting Login Information.");

					if(_monitoringLocationChanges)
					{
						_locationService.Stop();
						_logger.LogInformation("Stopped Tracking Location.");
					}

                    // Despite its name, this variable holds the saved username.
                    string serviceEventId = Preferences.Get("Username", "");
                    string pwd = await GetSavedPasswordAsync();
                    string company = Preferences.Get("UserCompany", "");

					_logger.LogInformation("Getting Preferences.  User: {0}  Company: {1}",serviceEventId, company);

					if (serviceEventId != String.Empty)
                    {
                        // JsonSerializer.Serialize turns each value into a quoted, escaped
                        // JavaScript string literal, so quotes inside the value don't break the
                        // assignment.
                        await TechnicianWebView.EvaluateJavaScriptAsync($"document.getElementById('Input_UserName').value = {JsonSerializer.Serialize(serviceEventId)}");
                    }
                    if (pwd != String.Empty)
                    {
						await TechnicianWebView.EvaluateJavaScriptAsync($"document.getElementById('Input_Password').value = {JsonSerializer.Serialize(pwd)}");
					}
                    if (company != String.Empty)
                    {
						await TechnicianWebView.EvaluateJavaScriptAsync($"document.getElementById('Input_Company').value = {JsonSerializer.Serialize(company)}");
					}

					_logger.LogInformation("Updated login input values.  User: {0}  Company: {1}", serviceEventId, company);
				}
                else if(url.Contains("updaterolltime"))
                {
                    _logger.LogInformation("Updating Repair Detail.");
                }

                else if (url.Contains("takephotos"))
                {
                    _logger.LogInformation("Navigated to takephotos - repair overview.");
                }
                else if (url.Contains("customersignature"))
                {
                    _logger.LogInformation("Updating Signature.");
                }
			}
			else
			{
				_logger.LogError("FAILED navigating to {0}.  Result: {1}", url, e.Result.ToString());
			}
		}
		catch(Exception ex)
		{
			_logger.LogError("Error in TechnicianWebView_Navigated: {0}", ex.Message);
		}

		// Cleared even after an exception, because the catch above swallows it.
		_isLoadingPage = false;

		_logger.LogInformation("Navigated to page.  Finished.");
    }


	private void LocationService_MonitoringChanged(object? sender, bool e)
	{
		_logger.LogInformation("_monitoringLocationChanges: {0}", e.ToString());
		// The event argument is the new monitoring state reported by the location service.
		_monitoringLocationChanges = e;
	}

}

/// <summary>
/// Carries the Authorize attribute; its Execute method has an empty body.
/// </summary>
[global::Microsoft.AspNetCore.Authorization.Authorize]
public class _Imports
{
    protected void Execute()
    {
    }
}
