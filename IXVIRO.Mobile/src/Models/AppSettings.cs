namespace IXVIRO.Mobile.Models;

/// <summary>
/// The "AppSettings" section of appsettings.json: the API environments by name and the one used
/// until the user picks another.
/// </summary>
public class AppSettings
{
    public string DefaultEnvironment { get; set; } = string.Empty;

    public Dictionary<string, string> ApiEnvironments { get; set; } = new();
}
