// Stand-in for Mono.Android's Android.App.Notification: what NotificationCompat.Builder built (channel, title, text).
namespace Android.App;

/// <summary>A notification shown in the status bar; here a holder of what the builder set.</summary>
public sealed class Notification : Java.Lang.Object
{
    internal Notification(string channelId, string? contentTitle, string? contentText)
    {
        ChannelId = channelId;
        ContentTitle = contentTitle;
        ContentText = contentText;
    }

    internal string ChannelId { get; }

    /// <summary>The first line of the notification.</summary>
    public string? ContentTitle { get; }

    /// <summary>The second line of the notification.</summary>
    public string? ContentText { get; }
}
