namespace IXVIRO.Common.SignalR
{
    /// <summary>
    /// The Chat Type is used to relate chats to each other 
    /// </summary>
    public static class ChatTypeEnum
    {
        /// <summary>
        /// Values are numbered from 0 in declaration order; reordering changes any persisted
        /// numbers.
        /// </summary>
        public enum ChatType
        {
            Dispatcher,
            Store,
            ServiceDesk
        }
    }
}
