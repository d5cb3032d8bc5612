/*
 * One chat message, made up of its sender, its text and its timestamp.
 */
namespace IXVIRO.Common.Models.SignalR
{
    public class ChatMessage
    {
        public string? Sender { get; set; }
        public string? Message { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
