/*
 * Holds the repair details attached to one service event: timing, vehicle facts, parts and notes.
 * Times, hours, odometer and mileage are kept as free text with no numeric checks, while
 * VehicleYear is an int? that stays null when unknown.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
    public class RepairDetailDto
    {
        public Guid Id { get; set; }
        public Guid ServiceEventId { get; set; }   // FK to ServiceEvent

        // Vehicle / Time
        public string? RollTime { get; set; }
        public string? TimeOfArrival { get; set; }
        public string? HoursBilled { get; set; }
        public string? Odometer { get; set; }
        public string? RoundTripMileage { get; set; }

        // Vehicle Attributes
        public string? LicenseState { get; set; }
        public int? VehicleYear { get; set; }
        public string? VehicleMake { get; set; }
        public string? VehicleModel { get; set; }
        public string? Vin { get; set; }

        // Notes and Ancillary
        public string? Parts { get; set; }
        public string? Note { get; set; }

        // Control Info
        public bool IsActive { get; set; } = true;

        /// <summary>
        /// Null until an update is recorded; a new instance starts active because of the IsActive
        /// initializer.
        /// </summary>
        public Guid? UpdateUserId { get; set; }
        public DateTimeOffset? UpdateDate { get; set; }
    }
}
