/*
 * Pairs a message, empty by default, with an optional service event summary.
 */
using IXVIRO.Common.Models.DTOs;

namespace IXVIRO.Common.Models.Result;

public class ServiceEventPatchResult
{
    public string Message { get; set; } = string.Empty;
    public ServiceEventSummaryDto? ServiceEventSummary { get; set; }
}
