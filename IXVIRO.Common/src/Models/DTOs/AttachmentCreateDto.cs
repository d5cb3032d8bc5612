/*
 * Carries an uploaded file and an optional thumbnail, each with its own name, plus the owning
 * service event, attachment type and approval flag.
 */
using Microsoft.AspNetCore.Http;

namespace IXVIRO.Common.Models.DTOs {
    public class AttachmentCreateDto
    {
        public Guid ServiceEventId { get; set; }
        public IFormFile? File { get; set; }
        public string? FileName { get; set; }
        public IFormFile? ThumbnailFile { get; set; }
        public string? ThumbnailFileName { get; set; }
        public bool IsApproved { get; set; }
        public Guid AttachmentTypeId { get; set; }
    }
}
