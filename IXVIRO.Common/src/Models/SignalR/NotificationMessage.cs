/*
 * Generic notification envelope with recipients, channels, a subject and a typed body; the
 * operation defaults to Notify and both lists start empty rather than null.
 */
using IXVIRO.Common.Enums;

namespace IXVIRO.Common.Models.SignalR;

public class NotificationMessage<T>
{
    public NotificationOperationType Operation { get; set; } = NotificationOperationType.Notify; // 'unlock' | 'notify'

    public List<string> To { get; set; } = [];

    public List<NotificationChannel> Channels { get; set; } = [];

    public string? Subject { get; set; }

    public T? Body { get; set; }
    
}
