/*
 * Imports the nested ServiceEvent namespace that this same file declares, where
 * ServiceEventPreferenceDto lives; TechnicianServiceEventDto refers to it by that full name. The
 * type joins one preference value on a service event with its type's Id, code and name, plus
 * creation and update audit fields.
 */
using IXVIRO.Common.Models.DTOs.ServiceEvent;
using System;

namespace IXVIRO.Common.Models.DTOs
{
    namespace ServiceEvent
    {
        /// <summary>
        /// Pref type value to embed in ServiceEventDto
        /// </summary>
        public class ServiceEventPreferenceDto
        {
            public Guid Id { get; set; }
            public Guid ServiceEventId { get; set; }

            public string PreferenceValue { get; set; } = null!;
            public string? Notes { get; set; }
            public bool IsActive { get; set; }
            /// <summary>
            /// IsDispatch is nullable, unlike IsInternal, so unset is distinct from false.
            /// </summary>
            public bool? IsDispatch { get; set; }
            public bool IsInternal { get; set; }
            public DateTimeOffset CreateDate { get; set; }
            public Guid CreateUserId { get; set; }
            public DateTimeOffset UpdateDate { get; set; }
            public Guid UpdateUserId { get; set; }

            public Guid PreferenceTypeId { get; set; }
            public string PreferenceCode { get; set; } = null!;
            public string? PreferenceTypeCode { get; set; }
            public string? PreferenceTypeName { get; set; }
        }
    }
}
