/*
 * Flat data carrier for one problem record tied to a service event and unit. It holds
 * measurements, audit fields, and the id, name, code and value of each related item: status with
 * its parent, cause, work, part disposition, position and standard problem code. It has no
 * behavior. Each related item's Guid is nullable so the link can be absent. The string properties
 * have no initializers, so they stay null until assigned.
 */
namespace IXVIRO.Common.Models.DTOs
{
    public class ProblemDto
    {
        public Guid Id { get; set; }
        public Guid ServiceEventId { get; set; }
        public string ServiceEventCreateDataSourceCode { get; set; }
        public Guid UnitId { get; set; }
        public string Size { get; set; }
        public string Ply { get; set; }
        public string Valve { get; set; }
        /// <summary>
        /// Size, ply, valve, tread depth and the DOT fields are plain strings, so no numeric format
        /// or unit is enforced here.
        /// </summary>
        public string RemainingTreadDepth { get; set; }
        public string DotOn { get; set; }
        public string DotOff { get; set; }
        public string Notes { get; set; }
        public int SortOrder { get; set; }
        /// <summary>
        /// Audit dates are DateTimeOffset, which keeps the offset, and the user ids are
        /// non-nullable, so an unset id reads as Guid.Empty.
        /// </summary>
        public DateTimeOffset UpdateDate { get; set; }
        public Guid UpdateUserId { get; set; }
        public DateTimeOffset CreateDate { get; set; }
        public Guid CreateUserId { get; set; }
        public string CreateUser { get; set; }
        public string UpdateUser { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// Metadata is an unstructured string; any format inside it is left to the code that reads
        /// or writes it.
        /// </summary>
        public string Metadata { get; set; }
        public string InternalId { get; set; }
        public string Make { get; set; }
        public string TreadPattern { get; set; }

        public Guid? ProblemTypeStatusId { get; set; }
        public string ProblemTypeName { get; set; }
        public string ProblemTypeCode { get; set; }

        public Guid? StatusId { get; set; }
        public Guid? StatusParentId { get; set; }
        public string ParentStatusName { get; set; }
        public string ParentStatusCode { get; set; }
        public string StatusName { get; set; }
        public string StatusCode { get; set; }
        public Guid? CauseId { get; set; }
        public string CauseName { get; set; }
        public string CauseCode { get; set; }
        public string CauseValue { get; set; }

        public Guid? WorkId { get; set; }
        public string WorkName { get; set; }
        public string WorkCode { get; set; }
        public string WorkValue { get; set; }

        public Guid? PartDispositionId { get; set; }
        public string PartDispositionName { get; set; }
        public string PartDispositionCode { get; set; }
        public string PartDispositionValue { get; set; }

        public Guid? PositionId { get; set; }
        public string PositionName { get; set; }
        public string PositionCode { get; set; }
        public string PositionValue { get; set; }


        public string StandardProblemCodeValue { get; set; }

        public string StandardProblemCodeTypeCode { get; set; }

        public Guid? StandardProblemCodeId { get; set; }

        public Guid? StandardProblemCodeTypeId { get; set; }
    }
}
