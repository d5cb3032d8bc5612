namespace IXVIRO.Common.Constants
{
    /// <summary>
    /// Constants for managing authorization roles and claims in the system.
    /// </summary>
    public static class Authorization
    {
        /// <summary>
        /// Role names compared as strings; renaming a value breaks every check that uses it.
        /// </summary>
        public const string Admin = "Admin";
        public const string StoreAdmin = "StoreAdmin";
        
        /// <summary>
        /// Enum representing the source of an API request.
        /// </summary>
        public enum ApiRequestSource
        {
            /// <summary>
            /// Members are numbered from 0 in order; inserting one shifts any stored numeric
            /// values.
            /// </summary>
            ConnectPortal,
            Dispatch
        }
    }
}
