// Stand-in for Mono.Android's Android.Content.PM.ForegroundService: the foreground service types a service declares and passes to StartForeground.
namespace Android.Content.PM;

/// <summary>Foreground service types (Android's ServiceInfo.FOREGROUND_SERVICE_TYPE_* values).</summary>
[Flags]
public enum ForegroundService
{
    /// <summary>The service uses the device location.</summary>
    TypeLocation = 8,
}
