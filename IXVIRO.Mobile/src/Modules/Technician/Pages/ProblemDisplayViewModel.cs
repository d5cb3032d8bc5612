/*
 * Copies a ProblemDto's position, problem-type and status names into read-only properties, along
 * with the problem's place in a list.
 */
using IXVIRO.Common.Models.DTOs;

namespace IXVIRO.Mobile.Modules.Technician.Pages;

public class ProblemDisplayViewModel
{
    public int Index { get; }
    public int Count { get; }
    public string PositionName { get; }
    public string PositionCode { get; }
    public string ProblemTypeName { get; }
    public string StatusName { get; }
    /// <summary>
    /// Index is shown as passed, so a caller passing 2 and 5 gets "Problem 2 of 5".
    /// </summary>
    public string ProblemDisplayLabel => $"Problem {Index} of {Count}";

    /// <summary>
    /// Values are read once here, so later changes to the DTO don't show.
    /// </summary>
    public ProblemDisplayViewModel(ProblemDto dto, int index, int count)
    {
        Index = index;
        Count = count;
        PositionName = dto.PositionName;
        PositionCode = dto.PositionCode;
        ProblemTypeName = dto.ProblemTypeName;
        StatusName = dto.StatusName;
    }
}
