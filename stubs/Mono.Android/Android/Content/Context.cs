// Stand-in for Mono.Android's Android.Content.Context: the app's handle on system services (GetSystemService("location") gives the LocationManager).
namespace Android.Content;

/// <summary>Access to the application environment and its system services.</summary>
public abstract class Context : Java.Lang.Object
{
    /// <summary>
    /// The system service of that name: "location" gives the process's one LocationManager; any
    /// other name gives null, as Android does for a service it does not have.
    /// </summary>
    public virtual Java.Lang.Object? GetSystemService(string name) => name switch
    {
        "location" => Android.Locations.LocationManager.Instance,
        _ => null,
    };
}
