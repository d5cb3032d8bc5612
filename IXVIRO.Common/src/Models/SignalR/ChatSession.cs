/*
 * A chat session tied to an optional entity, holding its messages. Created defaults to the UTC
 * time of construction, LastUpdated to null and Messages to an empty array.
 */
namespace IXVIRO.Common.Models.SignalR
{
    public class ChatSession
    {
        public Guid Id { get; set; }
        public Guid? EntityId { get; set; }
        public string? ChatType { get; set; }
        public DateTime Created { get; set; } = DateTime.UtcNow;
        public DateTime? LastUpdated { get; set; } = null;
        public string? Username { get; set; }
        public string? UserMessage { get; set; }
        public IEnumerable<ChatMessage> Messages { get; set; } = Array.Empty<ChatMessage>();
    }
}
