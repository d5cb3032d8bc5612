using System;

namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// Lookup row for a kind of attachment, such as OSPIC, RPPIC or SIGN.
    /// </summary>
    public class AttachmentTypeDto
    {
        public Guid Id { get; set; }
        public string Code { get; set; } = null!;
        public string Name { get; set; } = null!;
    }
}
