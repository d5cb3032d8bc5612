/*
 * Outcome flag with an optional message; Success stays true unless explicitly set false.
 */
namespace IXVIRO.Common.Models;

public class ServiceResult
{
    public bool Success { get; set; } = true;
    
    public string? Message { get; set; }
}
