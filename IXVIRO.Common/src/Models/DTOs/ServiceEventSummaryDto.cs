/*
 * Flat summary of one service event, combining company, store, contact, customer, driver,
 * technician, status, location and audit names into a single row. Phone numbers and the customer
 * number are long? values, so they hold digits only, with no separators or leading zeros.
 * Non-nullable strings are initialized with null!, so they hold null until whoever builds the
 * summary sets them.
 */
using System;

namespace IXVIRO.Common.Models.DTOs
{
    public class ServiceEventSummaryDto
    {
        public Guid ServiceEventId { get; set; }
        public long ServiceEventNumber { get; set; }
        public int CompanyNumber { get; set; }
        public string CompanyCode { get; set; } = null!;
        /// <summary>
        /// StoreNumber is nullable while CompanyNumber is not, so a summary can lack a store but
        /// not a company number.
        /// </summary>
        public int? StoreNumber { get; set; }
        public string? ContactName { get; set; }
        public long? ContactPhone { get; set; }
        public string? CustomerName { get; set; }
        public long? CustomerNumber { get; set; }
        public string CreateDataSourceCode { get; set; } = null!;
        public string StatusCode { get; set; } = null!;
        public string StatusName { get; set; } = null!;
        public DateTimeOffset? StatusUpdateDate { get; set; }
        public string UnitNumber { get; set; } = null!;
        public string? DriverName { get; set; }
        public long? DriverPhone { get; set; }
        public DateTimeOffset CreateDate { get; set; }
        public DateTimeOffset UpdateDate { get; set; }
        public string? CreateUser { get; set; }
        public string? UpdateUser { get; set; }
        public long? InvoiceNumber { get; set; }
        public string? TechnicianName { get; set; }
        public long? TechnicianPhone { get; set; }
        public Guid? StoreId { get; set; }
        public string ServiceEventStatusTypeCode { get; set; } = null!;
        public string ServiceEventOriginationTypeCode { get; set; } = null!;
        public DateTimeOffset? CheckOnDateTime { get; set; }
        /// <summary>
        /// Both flags start false when not set.
        /// </summary>
        public bool IsImportantCustomerNotes { get; set; } = false;
        public bool IsPriorityMessage { get; set; } = false;
        /// <summary>
        /// PriorityLevel is a byte, so it ranges from 0 to 255 and starts at 0.
        /// </summary>
        public byte PriorityLevel { get; set; } = 0;
        public Guid? CustomerId { get; set; }
        public Guid? TechnicianId { get; set; }
        public bool IsVoid { get; set; }
        public string? VoidReason { get; set; }
        public DateTimeOffset? EstimatedTimeArrival { get; set; }
        public DateTimeOffset? ScheduledDateTime { get; set; }
        public string? LocationTypeCode { get; set; }
        public string? LocationAddress { get; set; }
        public string? DeliveryReceiptNumber { get; set; }
    }
}
