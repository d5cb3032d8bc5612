using System;

namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// Payload the API (or WASM client) POSTs to upload a new signature
    /// </summary>
    public class SignatureCreateDto
    {
        /// <summary>
        /// The GUID of the parent ServiceEvent
        /// </summary>
        public Guid ServiceEventId { get; set; }

        /// <summary>
        /// The human-readable SE# (e.g. 202508030007)
        /// </summary>
        public long ServiceEventNumber { get; set; }

        /// <summary>
        /// Base64-encoded PNG/JPEG of the drawn signature
        /// </summary>
        public string FileBase64 { get; set; } = null!;

        /// <summary>
        /// Printed name exactly as typed by the user
        /// </summary>
        public string PrintedName { get; set; } = null!;
    }
}
