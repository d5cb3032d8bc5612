// Stand-in for Xamarin.AndroidX.Core's AndroidX.Core.App.NotificationCompat.Builder: collects the notification's channel, title and text into an Android.App.Notification.
using Android.App;
using Android.Content;

namespace AndroidX.Core.App;

/// <summary>Helpers for building notifications.</summary>
public static class NotificationCompat
{
    /// <summary>Builds a notification for a channel.</summary>
    public class Builder : Java.Lang.Object
    {
        private readonly string _channelId;
        private string? _contentTitle;
        private string? _contentText;

        /// <summary>A builder for a notification posted to <paramref name="channelId"/>.</summary>
        public Builder(Context context, string channelId)
        {
            ArgumentNullException.ThrowIfNull(context);
            _channelId = channelId ?? throw new ArgumentNullException(nameof(channelId));
        }

        /// <summary>The first line of the notification.</summary>
        public Builder SetContentTitle(string? title)
        {
            _contentTitle = title;
            return this;
        }

        /// <summary>The second line of the notification.</summary>
        public Builder SetContentText(string? text)
        {
            _contentText = text;
            return this;
        }

        /// <summary>The drawable resource id of the status bar icon.</summary>
        public Builder SetSmallIcon(int icon)
        {
            return this;
        }

        /// <summary>The intent sent when the notification is tapped.</summary>
        public Builder SetContentIntent(PendingIntent? intent)
        {
            return this;
        }

        /// <summary>The notification with everything set so far.</summary>
        public Notification Build() => new(_channelId, _contentTitle, _contentText);
    }
}
