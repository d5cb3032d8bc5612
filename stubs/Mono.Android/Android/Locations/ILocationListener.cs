// Stand-in for Mono.Android's Android.Locations.ILocationListener and Availability: the callbacks LocationManager makes to a registered listener.
namespace Android.Locations;

/// <summary>Receives location fixes and provider changes from the LocationManager.</summary>
public interface ILocationListener
{
    /// <summary>A new fix.</summary>
    void OnLocationChanged(Location location);

    /// <summary>The provider was turned off.</summary>
    void OnProviderDisabled(string provider);

    /// <summary>The provider was turned on.</summary>
    void OnProviderEnabled(string provider);

    /// <summary>The provider's status changed (no longer called by Android 10 and later).</summary>
    void OnStatusChanged(string provider, Availability status, Android.OS.Bundle extras);
}

/// <summary>Status of a location provider (Android's LocationProvider constants); the app names no value.</summary>
public enum Availability
{
}
