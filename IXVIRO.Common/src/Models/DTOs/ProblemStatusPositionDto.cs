/*
 * Describes one position entry flattened together with its related records: each relation appears
 * as a nullable Guid followed by that record's code and name, so a reader needs no further lookup.
 * The mapped-to group repeats this pattern with an extra value, and UpdateUserId with UpdateDate
 * record the last change.
 */
using System;

namespace IXVIRO.Common.Models.DTOs
{
    public class ProblemStatusPositionDto
    {
        public Guid Id { get; set; }

        public string? Code { get; set; }
        public string? Name { get; set; }
        public string? Value { get; set; }

        // flags / metadata
        public bool IsVisible { get; set; }
        public bool IsActive { get; set; }
        public Guid UpdateUserId { get; set; }
        public DateTimeOffset UpdateDate { get; set; }
        /// <summary>
        /// Nullable, so null stays distinct from an explicit false.
        /// </summary>
        public bool? IsExclusiveToUnitType { get; set; }

        // related standard problem code type
        public Guid? StandardProblemCodeTypeId { get; set; }
        public string? StandardProblemCodeTypeCode { get; set; }
        public string? StandardProblemCodeTypeName { get; set; }

        // related problem status
        public Guid? ProblemStatusId { get; set; }
        public string? ProblemStatusCode { get; set; }
        public string? ProblemStatusName { get; set; }

        // related unit type
        public Guid? UnitTypeId { get; set; }
        public string? UnitTypeCode { get; set; }
        public string? UnitTypeName { get; set; }

        // related customer
        public Guid? CustomerId { get; set; }
        public string? CustomerName { get; set; }

        // mapped-to (raw)
        public Guid? MappedToId { get; set; }
        public string? MappedToCode { get; set; }
        public string? MappedToName { get; set; }
        public string? MappedToValue { get; set; }

        // position sort order
        public int Sort { get; set; }
    }
}
