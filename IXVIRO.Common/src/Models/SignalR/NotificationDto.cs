using IXVIRO.Common.Enums;

namespace IXVIRO.Common.Models.SignalR
{
    public class NotificationDto
    {
        /// <summary>
        /// The operation is an enum, so it serializes according to that enum's settings.
        /// </summary>
        public NotificationOperationType Operation { get; set; } // "created", "updated", "deleted", "assignment", "unlock", etc.
        public string? EntityType { get; set; } // e.g., "Note", "ToDo", "UserAssignment"
        /// <summary>
        /// Data is typed as object, so serializers emit the runtime type's properties.
        /// </summary>
        public object? Data { get; set; } // This would typically be your entity (Note, ToDo, etc.)
        public DateTime Timestamp { get; set; }
    }
}
