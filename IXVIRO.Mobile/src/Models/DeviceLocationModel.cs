namespace IXVIRO.Mobile.Models;

/// <summary>
/// A fix from the device's location provider.
/// </summary>
public record DeviceLocationModel(double Latitude, double Longitude, double Bearing);
