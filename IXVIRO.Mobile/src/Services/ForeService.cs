/*
 * Android foreground service that keeps a persistent notification up while location is tracked. It
 * supports no binding. On each start command it builds a notification on the app's channel, with
 * text taken from the "inputExtra" extra and a tap action that opens MainActivity, then promotes
 * itself to the foreground.
 */
using Android.App;
using Android.Content;
using AndroidX.Core.App;
using NotificationCompat = AndroidX.Core.App.NotificationCompat;

namespace IXVIRO.Mobile.Services;

[Service(ForegroundServiceType = Android.Content.PM.ForegroundService.TypeLocation)]
internal class ForeService : Service
{
    public override Android.OS.IBinder? OnBind(Intent? intent)
    {
        return null;
    }

    public override StartCommandResult OnStartCommand(Intent? intent, [Android.Runtime.GeneratedEnum] StartCommandFlags flags, int startId)
    {
        // Assumes the service was started with an intent carrying the text; NotSticky means the
        // system does not restart it with a null intent.
        var text = intent!.GetStringExtra("inputExtra");
        var notificationIntent = new Intent(this, typeof(MainActivity));
        var pendingIntent = PendingIntent.GetActivity(this, 0, notificationIntent, PendingIntentFlags.Immutable);

        var notification = new NotificationCompat.Builder(this, MainApplication.ChannelId)
            .SetContentTitle("IXVIRO Technician Location")
            .SetContentText(text)
            .SetSmallIcon(Resource.Drawable.ixviro_ico_android)
            .SetContentIntent(pendingIntent)
            .Build();

        // The overload with a location service type is used only above API 33; at 33 and below the
        // untyped call is made.
        if (Android.OS.Build.VERSION.SdkInt > Android.OS.BuildVersionCodes.Tiramisu)
        {
            // Notification id 1 is reused on every start, so repeated starts update the same
            // notification.
            StartForeground(1, notification, Android.Content.PM.ForegroundService.TypeLocation);
        }
        else
        {
            StartForeground(1, notification);
        }
        return StartCommandResult.NotSticky;
    }
}
