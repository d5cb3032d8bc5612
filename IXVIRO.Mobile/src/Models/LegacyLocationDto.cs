namespace IXVIRO.Mobile.Models;

/// <summary>
/// One GPS fix posted to the location endpoint, keyed by the service event it belongs to.
/// </summary>
public class LegacyLocationDto
{
    public string EntityId { get; set; } = string.Empty;

    public double Latitude { get; set; }

    public double Longitude { get; set; }
}
