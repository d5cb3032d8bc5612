/*
 * Data carrier for one selectable entry keyed by problem code type and unit type, with optional
 * status and customer links, a sort position, and visibility and active flags. Its strings start
 * null.
 */
namespace IXVIRO.Common.Models.DTOs
{
    public class ProblemCauseDto
    {
        public Guid Id { get; set; }
        public string StandardProblemCodeTypeCode { get; set; }
        public string UnitTypeCode { get; set; }
        public bool? IsExclusiveToUnitType { get; set; }

        public Guid? ProblemStatusId { get; set; }
        public Guid? CustomerId { get; set; }

        public string Name { get; set; }
        public string Code { get; set; }
        public string Value { get; set; }
        public int Sort { get; set; }
        public bool IsVisible { get; set; }
        public bool IsActive { get; set; }
    }
}
