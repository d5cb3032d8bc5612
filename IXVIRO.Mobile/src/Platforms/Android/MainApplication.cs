using Android.App;

namespace IXVIRO.Mobile;

/// <summary>
/// The Android application object. When it starts it creates the notification channel of the
/// location service, since Android 8 and later refuse a foreground notification on a channel that
/// was never created.
/// </summary>
public class MainApplication : Android.App.Application
{
    /// <summary>The notification channel ForeService posts its foreground notification to.</summary>
    public const string ChannelId = "ixviro_location";

    public override void OnCreate()
    {
        base.OnCreate();

        var channel = new NotificationChannel(ChannelId, "Location Tracking", NotificationImportance.Low);
        ((NotificationManager)GetSystemService(NotificationService)!).CreateNotificationChannel(channel);
    }
}
