using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// Partial update for a repair detail; a null field means leave the stored value as it is.
    /// </summary>
    public class RepairDetailPatchDto
    {
        // All fields are optional. Use nullable types so Patch can detect changes.
        public string? RollTime { get; set; }
        public string? TimeOfArrival { get; set; }

        public string? HoursBilled { get; set; }
        public string? Odometer { get; set; }
        public string? RoundTripMileage { get; set; }

        public string? LicenseState { get; set; }
        public int? VehicleYear { get; set; }
        public string? VehicleMake { get; set; }
        public string? VehicleModel { get; set; }
        public string? Vin { get; set; }

        public string? Parts { get; set; }
        public string? Note { get; set; }

        /// <summary>
        /// Nullable bool, so null means unchanged and false can still deactivate the detail.
        /// </summary>
        public bool? IsActive { get; set; }

        // intentionally DO NOT include ServiceEventId or audit/system fields
    }
}
