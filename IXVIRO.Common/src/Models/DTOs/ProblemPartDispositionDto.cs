using System;

namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// Lookup row for a problem's part disposition.
    /// </summary>
    public class ProblemPartDispositionDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = null!;
    }
}
