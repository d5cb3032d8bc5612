// Stand-in for Mono.Android's Android.App.NotificationManager, NotificationChannel and NotificationImportance: the app's notification channels, and the notifications it shows, which the phone stand-in hears through Changed.
namespace Android.App;

/// <summary>The system notification service (Context.GetSystemService("notification")).</summary>
public sealed class NotificationManager : Java.Lang.Object
{
    private static readonly HashSet<string> s_channels = new();

    private NotificationManager()
    {
    }

    /// <summary>The process's one notification service.</summary>
    internal static NotificationManager Instance { get; } = new();

    /// <summary>
    /// Seam for the phone stand-in: told of each notification as it is shown (true) and as it
    /// goes away (false).
    /// </summary>
    public static Action<Notification, bool>? Changed { get; set; }

    /// <summary>Creates the channel, or leaves it as it is when it exists.</summary>
    public void CreateNotificationChannel(NotificationChannel channel)
    {
        lock (s_channels)
        {
            s_channels.Add(channel.Id);
        }
    }

    internal void Show(Notification notification)
    {
        lock (s_channels)
        {
            if (!s_channels.Contains(notification.ChannelId))
            {
                throw new InvalidOperationException($"Bad notification: no notification channel \"{notification.ChannelId}\" was created.");
            }
        }
        Changed?.Invoke(notification, true);
    }

    internal void Remove(Notification notification) => Changed?.Invoke(notification, false);
}

/// <summary>A channel the app's notifications are posted to (Android 8 and later).</summary>
public sealed class NotificationChannel : Java.Lang.Object
{
    /// <summary>A channel with an id, a name the user sees in the settings and an importance.</summary>
    public NotificationChannel(string id, string name, NotificationImportance importance)
    {
        Id = id;
    }

    internal string Id { get; }
}

/// <summary>How much a channel's notifications interrupt the user (Android's IMPORTANCE_* values).</summary>
public enum NotificationImportance
{
    /// <summary>Shown everywhere, without sound.</summary>
    Low = 2,
}
