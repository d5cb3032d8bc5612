namespace IXVIRO.MobileRefitInternalGenerated;

/// <summary>
/// Marks the checked-in Refit implementation so the linker keeps it.
/// </summary>
[AttributeUsage(AttributeTargets.All)]
sealed class PreserveAttribute : Attribute
{
}
