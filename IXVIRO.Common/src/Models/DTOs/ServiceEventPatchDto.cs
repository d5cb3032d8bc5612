/*
 * Carries a service event update, keyed by ServiceEventId and the status type code. Nullable
 * members let a caller leave a reference, time or number unset, whereas the non-nullable Guid,
 * int, bool and DateTimeOffset members bind to their type defaults when omitted.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
    public class ServiceEventPatchDto
    {
        public Guid ServiceEventId { get; set; }
        public string ServiceEventStatusTypeCode { get; set; } = null!;
        /// <summary>
        /// Nullable, so a patch can leave the void state unset instead of forcing false.
        /// </summary>
        public bool? IsVoid { get; set; }
        public string? VoidReason { get; set; }
        public string? PoNumber { get; set; }
        public int CompanyNumber { get; set; }
        public Guid? ContactId { get; set; }
        public Guid? LocationId { get; set; }        
        public Guid? TechnicianId { get; set; }
        public Guid? UnitId { get; set; }
        public Guid? DriverId { get; set; }
        public Guid? SalesPersonId { get; set; }
        public Guid? ServiceCenterId { get; set; }
        public Guid? StoreId { get; set; }
        public Guid? SignatureId { get; set; }
        public Guid? CustomerId { get; set; }
        public DateTimeOffset? EstimatedTimeArrival { get; set; }
        public DateTimeOffset? CheckOnDateTime { get; set; }
        public string? DeliveryReceiptNumber { get; set; }
        /// <summary>
        /// Invoice numbers are long?, allowing values beyond the int range.
        /// </summary>
        public long? InvoiceNumber { get; set; }
        public string? PaymentReferenceNumber { get; set; }
        public string? ExternalReferenceNumber { get; set; } = null!;
        public string? DataSourceCode { get; set; }
        public Guid UpdateUserId { get; set; }
        public DateTimeOffset UpdateDate { get; set; }
        public DateTimeOffset CreateDate { get; set; }
        public DateTimeOffset? ScheduledDateTime { get; set; }
        public DateTimeOffset? LastStatusChangeDate { get; set; }
        public bool IsAfterHours { get; set; }

        // returned from the procedure:
        public string? AssociatedContainer { get; set; }
        public string? Metadata { get; set; }
    }

}
