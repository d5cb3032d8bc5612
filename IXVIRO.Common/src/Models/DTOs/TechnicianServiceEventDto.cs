/*
 * Shapes one service event as a technician sees it: the event's own fields plus nested customer
 * profile, preferences, location, repair detail, signature, unit, attachments, problems and
 * per-problem details. The customer profile bundles its preference items and account notes.
 * Enumerations that start as Array.Empty can be looped over without a null check when nothing
 * assigns them, while Attachments, Problems and ProblemTechnicianDetail have no initializer and
 * can be null. ProblemTechnicianDetailDto rows point back to a problem through ProblemId.
 */
using IXVIRO.Common.Models.DTOs.ServiceEvent;
using System;
using System.Collections.Generic;

namespace IXVIRO.Common.Models.DTOs
{
    public class ProblemTechnicianDetailDto
    {
        public Guid Id { get; set; }
        public Guid ProblemId { get; set; }
        public Guid? ProblemPositionId { get; set; }
        public string? Size { get; set; }
        public string? Make { get; set; }
        public string? Note { get; set; }
        public string? TreadPattern { get; set; }
        /// <summary>
        /// The cause is carried as a type code string, not a Guid.
        /// </summary>
        public string? ProblemTechCauseTypeCode { get; set; }

        public DateTimeOffset UpdateDate { get; set; }
        public Guid UpdateUserId { get; set; }
    }

    public class TechnicianCustomerPreferenceItemDto
    {
        public string? CustomerPreferenceTypeName { get; set; }
        public string? CustProfilePrefTypeCategoryTypeName { get; set; }
        public string? DefaultValue { get; set; }
    }

    public class TechnicianCustomerProfileDto
    {
        public long? CustomerNumber { get; set; }
        public string? Name { get; set; }
        public string? MemoText { get; set; }
        /// <summary>
        /// Array.Empty gives a shared zero-length array; an explicit JSON null or assignment still
        /// replaces it with null.
        /// </summary>
        public IEnumerable<TechnicianCustomerPreferenceItemDto> ProfilePreferences { get; set; } = Array.Empty<TechnicianCustomerPreferenceItemDto>();
        public IEnumerable<TechnicianNoteItemDto> Notes { get; set; } = Array.Empty<TechnicianNoteItemDto>();
    }

    public class TechnicianMemoLineItemDto
    {
        public int LineNumber { get; set; }
        public string? MessageText { get; set; }
    }

    public class TechnicianNoteItemDto
    {
        public string? Note { get; set; }
        public string? CustomerAccountNoteTypeCode { get; set; }
    }

    public class TechnicianServiceEventDto
    {
        public Guid ServiceEventId { get; set; }
        public string? CreateDataSourceCode { get; set; }
        public string? StatusTypeName { get; set; }
        public string? StatusTypeCode { get; set; }
        public string? CompanyCode { get; set; }
        public bool IsActive { get; set; }
        public DateTimeOffset UpdateDate { get; set; }
        public Guid UpdateUserId { get; set; }
        public DateTimeOffset CreateDate { get; set; }
        public Guid CreateUserId { get; set; }
        /// <summary>
        /// EstimatedTimeArrival and ScheduledDateTime are non-nullable, so an unset time appears as
        /// default(DateTimeOffset), not null.
        /// </summary>
        public DateTimeOffset EstimatedTimeArrival { get; set; }
        public DateTimeOffset ScheduledDateTime { get; set; }
        public long ServiceEventNumber { get; set; }
        /// <summary>
        /// InvoiceNumber is a non-nullable long, so a missing invoice reads as 0.
        /// </summary>
        public long InvoiceNumber { get; set; }

        // Nested objects
        public TechnicianCustomerProfileDto? CustomerProfile { get; set; }
        /// <summary>
        /// Fully qualified name of the preference type declared in the nested ServiceEvent
        /// namespace.
        /// </summary>
        public IEnumerable<IXVIRO.Common.Models.DTOs.ServiceEvent.ServiceEventPreferenceDto> ServiceEventPreferences { get; set; } = Array.Empty<IXVIRO.Common.Models.DTOs.ServiceEvent.ServiceEventPreferenceDto>();
        public LocationDto? Location { get; set; }
        public RepairDetailDto? RepairDetail { get; set; }
        public SignatureDto? Signature { get; set; }
        public UnitDto? Unit { get; set; }
        public IEnumerable<AttachmentDto>? Attachments { get; set; }
        public IEnumerable<ProblemDto>? Problems { get; set; }

        // per-problem technician details rolled up
        public IEnumerable<ProblemTechnicianDetailDto>? ProblemTechnicianDetail { get; set; }
    }
    public class UnitDto
    {
        public Guid Id { get; set; }
        public string UnitNumber { get; set; } = null!;
        public bool IsActive { get; set; }
        /// <summary>
        /// UnitTypeId is optional, while UnitTypeCode and UnitTypeName are declared non-nullable.
        /// </summary>
        public Guid? UnitTypeId { get; set; }
        public string UnitTypeCode { get; set; } = null!;
        public string UnitTypeName { get; set; } = null!;
    }
}
