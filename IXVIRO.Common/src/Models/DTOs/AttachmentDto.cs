using System;

namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// A file attached to a service event (photo or signature), with its type code and URLs.
    /// </summary>
    public class AttachmentDto
    {
        public Guid Id { get; set; }
        public string? TypeCode { get; set; }
        public string? Url { get; set; }
        public string? ThumbnailUrl { get; set; }
        public DateTimeOffset CreateDate { get; set; }
    }
}
