/*
 * Describes one selectable problem work entry with name, code, value and sort position, optionally
 * tied to a problem status, a customer and a unit type code.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
    public class ProblemWorkDto
    {
        public Guid Id { get; set; }
        public string? StandardProblemCodeTypeCode { get; set; } = null!;
        public string? UnitTypeCode { get; set; } = null!;
        /// <summary>
        /// Nullable, so null stays distinct from an explicit false.
        /// </summary>
        public bool? IsExclusiveToUnitType { get; set; }
        public Guid? ProblemStatusId { get; set; } = null!;
        public Guid? CustomerId { get; set; } = null!;
        public string Name { get; set; } = null!;
        public string? Code { get; set; } = null!;
        public string? Value { get; set; }
        [Required]
        public int Sort { get; set; }
        public bool IsVisible { get; set; }
        public bool IsActive { get; set; }
    }
}
