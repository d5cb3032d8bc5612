using System.Text.Json.Serialization;
using IXVIRO.Common.Enums;

namespace IXVIRO.Common.Models;

/// <summary>
/// Represents a standard JSON Patch operation (RFC 6902).
/// </summary>
/// <typeparam name="T">The type of value being patched (for "add" or "replace").</typeparam>
public class PatchOperation<T>
{
    /// <summary>
    /// Patch operation type (like "add", "replace", "remove", "move", "copy", "test").
    /// </summary>
    public PatchOperationType OperationType { get; set; }

    /// <summary>
    /// JSON Pointer path to the target field (example: "/serviceTypeId" or "/description").
    /// </summary>
    public string? Path { get; set; }

    /// <summary>
    /// Used by the converter
    /// </summary>
    [JsonIgnore]
    public string Op => OperationType.ToString().ToLower();

    /// <summary>
    /// Value to apply for "add" or "replace" operations.
    /// </summary>
    public T? Value { get; set; }

    /// <summary>
    /// Used for "move" and "copy" operations.
    /// </summary>
    public string? From { get; set; }
}
