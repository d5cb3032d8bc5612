// Stand-in for Mono.Android's Android.App.Notification: what NotificationCompat.Builder built (channel, title, text, small icon, content intent).
namespace Android.App;

/// <summary>A notification shown in the status bar; here a holder of what the builder set.</summary>
public sealed class Notification : Java.Lang.Object
{
    internal Notification(string channelId, string? contentTitle, string? contentText, int smallIcon, PendingIntent? contentIntent)
    {
        ChannelId = channelId;
        ContentTitle = contentTitle;
        ContentText = contentText;
        SmallIcon = smallIcon;
        ContentIntent = contentIntent;
    }

    internal string ChannelId { get; }

    internal string? ContentTitle { get; }

    internal string? ContentText { get; }

    internal int SmallIcon { get; }

    internal PendingIntent? ContentIntent { get; }
}
