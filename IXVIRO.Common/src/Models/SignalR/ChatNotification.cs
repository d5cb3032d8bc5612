namespace IXVIRO.Common.Models.SignalR
{
    /*
     * 
     * This is our entry point for our SignalR functionality. At times there is a need to manipulate our data without a direct client
     * request to our server. In these times we can construct an instance and let SignalR send it to everyone.
     * 
     */
    public class ChatNotification
    {
        /// <summary>
        /// A notification sent to all clients without any client request.
        /// </summary>
        public string? Notification { get; set; }
        /// <summary>
        /// SessionId and EntityId are both optional.
        /// </summary>
        public Guid? SessionId { get; set; }
        public Guid? EntityId { get; set; }
        public string? ChatType { get; set; }
        public string? Username { get; set; }
        public string? UserMessage { get; set; }
    }
}
