namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// Lookup row for a problem's damage.
    /// </summary>
    public class ProblemDamageDto
    {
        public string Name { get; set; } = null!;
        public string? Code { get; set; }
    }
}
