/*
 * Carries a problem update keyed by unit and status. UnitId and ProblemStatusId are non-nullable,
 * so an omitted value binds as Guid.Empty, while the other Guid? references stay null when not
 * sent.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
    public class ProblemPatchDto
    {
        public Guid UnitId { get; set; }
        public Guid ProblemStatusId { get; set; }
        public Guid? ProblemCauseId { get; set; }
        public Guid? ProblemWorkId { get; set; }
        public Guid? ProblemPartDispositionId { get; set; }
        public string? Size { get; set; }
        public string? Notes { get; set; }
        public Guid? ProblemPositionId { get; set; }
        public string? Ply { get; set; }
        public string? Valve { get; set; }
        public string? RemainingTreadDepth { get; set; }
        public string? DotOn { get; set; }
        public string? DotOff { get; set; }
        public string? Make { get; set; }
        public string? TreadPattern { get; set; }
        /// <summary>
        /// IsActive is a plain bool, so leaving it out sends false.
        /// </summary>
        public bool IsActive { get; set; }
    }
}
