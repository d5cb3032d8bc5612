// Stand-in for Mono.Android's Android.App.Service, ServiceAttribute, StartCommandResult and StartCommandFlags: the base of the app's foreground location service.
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace Android.App;

/// <summary>A component that runs without a screen; the app's ForeService derives from it.</summary>
public abstract class Service : Context
{
    private Notification? _foregroundNotification;

    /// <summary>The channel a client binds to; null when binding is not allowed.</summary>
    public abstract IBinder? OnBind(Intent? intent);

    /// <summary>Called each time the service is started; Android's default asks to be restarted (START_STICKY).</summary>
    public virtual StartCommandResult OnStartCommand(Intent? intent, [GeneratedEnum] StartCommandFlags flags, int startId)
        => (StartCommandResult)1;

    /// <summary>Makes the service a foreground service showing <paramref name="notification"/> under <paramref name="id"/>.</summary>
    public void StartForeground(int id, Notification notification)
        => StartForeground(id, notification, 0);

    /// <summary>
    /// Makes the service a foreground service of the given type showing
    /// <paramref name="notification"/> under <paramref name="id"/>. As on Android 8 and later, a
    /// notification on a channel that was never created is refused.
    /// </summary>
    public void StartForeground(int id, Notification notification, [GeneratedEnum] ForegroundService foregroundServiceType)
    {
        if (id == 0)
        {
            // Android rejects id 0 for a foreground notification.
            throw new ArgumentException("The notification id must not be 0.", nameof(id));
        }
        ArgumentNullException.ThrowIfNull(notification);
        NotificationManager.Instance.Show(notification);
        _foregroundNotification = notification;
    }

    /// <summary>The service is stopped: its foreground notification goes away.</summary>
    internal void Destroy()
    {
        if (_foregroundNotification is { } notification)
        {
            _foregroundNotification = null;
            NotificationManager.Instance.Remove(notification);
        }
    }
}

/// <summary>Declares a class as a service in the manifest.</summary>
[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
public sealed class ServiceAttribute : Attribute
{
    /// <summary>The foreground service types the service may run as.</summary>
    public ForegroundService ForegroundServiceType { get; set; }
}

/// <summary>What the system does if it kills a started service (Android's START_* values).</summary>
public enum StartCommandResult
{
    /// <summary>Do not recreate the service after it was killed.</summary>
    NotSticky = 2,
}

/// <summary>Flags passed to Service.OnStartCommand (Android's START_FLAG_* values).</summary>
[Flags]
public enum StartCommandFlags
{
}
