// Stand-in for Mono.Android's Android.Content.Context: the app's handle on system services ("location" gives the LocationManager, "notification" the NotificationManager) and on its services (start one in the foreground, stop it).
using Android.App;

namespace Android.Content;

/// <summary>Access to the application environment and its system services.</summary>
public abstract class Context : Java.Lang.Object
{
    /// <summary>The name of the notification system service.</summary>
    public const string NotificationService = "notification";

    // The process's running services, one instance per service class, as on Android.
    private static readonly Dictionary<Type, Service> s_services = new();
    private static int s_startId;

    /// <summary>
    /// The system service of that name: "location" gives the process's one LocationManager,
    /// "notification" its one NotificationManager; any other name gives null, as Android does for
    /// a service it does not have.
    /// </summary>
    public virtual Java.Lang.Object? GetSystemService(string name) => name switch
    {
        "location" => Android.Locations.LocationManager.Instance,
        NotificationService => NotificationManager.Instance,
        _ => null,
    };

    /// <summary>
    /// Starts the service that <paramref name="intent"/> names, creating it if it is not running,
    /// and hands it the intent through OnStartCommand; the service is to go to the foreground.
    /// </summary>
    public void StartForegroundService(Intent intent)
    {
        Service? service;
        lock (s_services)
        {
            if (!s_services.TryGetValue(intent.ComponentType, out service))
            {
                s_services[intent.ComponentType] = service = (Service)Activator.CreateInstance(intent.ComponentType)!;
            }
        }
        service.OnStartCommand(intent, 0, Interlocked.Increment(ref s_startId));
    }

    /// <summary>Stops the service that <paramref name="intent"/> names; false when it was not running.</summary>
    public bool StopService(Intent intent)
    {
        Service? service;
        lock (s_services)
        {
            if (!s_services.Remove(intent.ComponentType, out service))
            {
                return false;
            }
        }
        service.Destroy();
        return true;
    }
}
