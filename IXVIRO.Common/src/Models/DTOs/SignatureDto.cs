/*
 * Describes a stored signature: file name, URL, the signer's printed name and when it was signed.
 */
using System;

namespace IXVIRO.Common.Models.DTOs
{
    public class SignatureDto
    {
        public Guid Id { get; set; }
        public string FileName { get; set; } = null!;
        public string Url { get; set; } = null!;
        public string PrintedName { get; set; } = null!;
        public DateTimeOffset DateSigned { get; set; }
    }
}
