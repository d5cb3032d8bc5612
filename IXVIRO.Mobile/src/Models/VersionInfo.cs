namespace IXVIRO.Mobile.Models;

/// <summary>
/// The newest app version the back end offers, and whether installing it is required.
/// </summary>
public class VersionInfo
{
    public string version { get; set; } = string.Empty;

    public bool forceUpdate { get; set; }
}
