namespace IXVIRO.Common.Models
{
    public class CachedData
    {
        public string? Value { get; set; } // Serialized cached data
        /// <summary>
        /// Expiry is meant to be read as UTC.
        /// </summary>
        public DateTime Expiry { get; set; } // Expiration timestamp in UTC
    }
}
