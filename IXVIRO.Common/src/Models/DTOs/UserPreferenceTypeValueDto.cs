using System;

namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// Represents one of the predefined preference values (e.g. “PAY_CODE”, “VENDOR_CODE”)
    /// along with its allowed Value.
    /// </summary>
    public class UserPreferenceTypeValueDto
    {
        /// <summary>Surrogate PK.</summary>
        public Guid Id { get; set; }

        /// <summary>Code of the UserPreferenceType (e.g. “PAY_CODE”).</summary>
        public string UserPreferenceTypeCode { get; set; } = null!;

        /// <summary>One of the allowed values for that preference type.</summary>
        public string Value { get; set; } = null!;

        /// <summary>Soft‐delete flag.</summary>
        public bool IsActive { get; set; } = true;

        /// <summary>Audit fields.</summary>
        public DateTimeOffset UpdateDate { get; set; } = DateTimeOffset.UtcNow;
        /// <summary>
        /// Defaults to a fixed user id, so rows built without an updater are attributed to that id.
        /// </summary>
        public Guid UpdateUserId { get; set; }
            = Guid.Parse("C248001E-C34B-47CD-BD21-49BE439802CD");
    }
}
