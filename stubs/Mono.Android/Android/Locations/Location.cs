// Stand-in for Mono.Android's Android.Locations.Location: one geographic fix (latitude, longitude, bearing).
namespace Android.Locations;

/// <summary>A geographic position at one time, from one provider.</summary>
public class Location : Java.Lang.Object
{
    internal Location(string provider)
    {
        Provider = provider;
    }

    internal string Provider { get; }

    /// <summary>Latitude in degrees.</summary>
    public double Latitude { get; internal set; }

    /// <summary>Longitude in degrees.</summary>
    public double Longitude { get; internal set; }

    /// <summary>Bearing in degrees east of true north; 0 when the fix has none (as on Android).</summary>
    public float Bearing { get; internal set; }
}
