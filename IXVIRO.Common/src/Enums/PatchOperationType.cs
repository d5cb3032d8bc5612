namespace IXVIRO.Common.Enums;

/// <summary>
/// Represents the operations that can be performed on entities in a patch request.
/// </summary>
public enum PatchOperationType
{
    /// <summary>
    /// These mirror the JSON Patch operation names; order fixes their numeric values.
    /// </summary>
    Add,
    Remove,
    Replace,
    Move,
    Copy,
    Test
}
