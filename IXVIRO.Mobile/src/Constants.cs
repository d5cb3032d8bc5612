/*
 * Compile-time settings: the Constants class holds the remote service URLs, the API key, the
 * location endpoint path and an update interval in seconds, and the Routes class holds the page
 * route names.
 */
namespace IXVIRO.Mobile;

internal static class Constants
{
    public const string ApiUrl = "https://api.tireservice.example/prod/v2";

    public const string ApiKey = "YOUR_API_KEY";

    public const string DispatchUrl = "https://dispatch.tireservice.example";

    public const string IOSURL = "https://techmobile.tireservice.example/index.html";

    public const string AndroidURL = "https://techmobile.tireservice.example/android.html";

    /// <summary>
    /// This is a relative path with no leading slash, so it is joined to a base address rather than
    /// used on its own.
    /// </summary>
    public const string LocationEndPoint = "api/GPSLocation";

    public const int LocationUpdateSeconds = 30;
}

public static class Routes
{
    public const string Main = "MainPage";

    public const string Login = "LoginPage";

    public const string TechnicianHome = "TechnicianHomePage";

    public const string TechnicianEvents = "TechnicianEventsPage";

    public const string TechnicianWebView = "TechnicianWebViewPage";

    /// <summary>
    /// nameof yields the string BlazorHost, so renaming this constant also changes the route value.
    /// </summary>
    public const string BlazorHost = nameof(BlazorHost);
}
