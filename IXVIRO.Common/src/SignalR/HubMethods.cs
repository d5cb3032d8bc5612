namespace IXVIRO.Common.SignalR
{
    /// <summary>
    /// Defines constants representing the names of methods invoked on SignalR clients or the server.
    /// </summary>
    /// <remarks>Use these constants to ensure consistency when invoking or subscribing to SignalR hub methods.
    /// Using the constants helps prevent errors caused by typos in method names and makes code easier to
    /// maintain.</remarks>
    public static class HubMethods
    {
        /// <summary>
        /// Client and server subscribe by these exact strings; changing one silently breaks that
        /// message on whichever side is not redeployed.
        /// </summary>
        public const string UserJoinedGroup = "UserJoinedGroup";
        public const string UserLeftGroup = "UserLeftGroup";
        public const string UserConnected = "UserConnected";
        public const string UserDisconnected = "UserDisconnected";
        /// <summary>
        /// NewChatMessage, ReceivedMessage and ReceivedChatMessage are distinct method names, and a
        /// handler registered for one never receives the others.
        /// </summary>
        public const string NewChatMessage = "NewChatMessage";
        public const string ReceivedMessage = "ReceivedMessage";
        public const string ReceivedChatMessage = "ReceivedChatMessage";
    }
}
