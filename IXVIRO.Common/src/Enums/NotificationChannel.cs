namespace IXVIRO.Common.Enums;

/// <summary>
/// Represents the channel through which a notification is delivered.
/// </summary>
public enum NotificationChannel
{
    /// <summary>
    /// Notification sent via email.
    /// </summary>
    Email = 0,

    /// <summary>
    /// Notification sent via SMS.
    /// </summary>
    Sms = 1,

    /// <summary>
    /// Notification sent in real time via SignalR.
    /// </summary>
    SignalR = 2,

    /// <summary>
    /// Notification sent through Redis pub/sub messaging.
    /// </summary>
    Redis = 3
}
