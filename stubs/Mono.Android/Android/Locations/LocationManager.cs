// Stand-in for Mono.Android's Android.Locations.LocationManager: keeps the registered location listeners; fixes come from the phone stand-in through DeliverFix.
namespace Android.Locations;

/// <summary>
/// The system location service (Context.GetSystemService("location")). There is no GPS here: the
/// phone stand-in calls <see cref="DeliverFix"/> with each position, which goes to every listener
/// registered for the "gps" provider.
/// </summary>
public sealed class LocationManager : Java.Lang.Object
{
    private const string GpsProvider = "gps";

    private static readonly object s_gate = new();

    // Listener -> provider it asked for. A listener registered again replaces its earlier request,
    // as on Android.
    private static readonly Dictionary<ILocationListener, string> s_listeners = new(ReferenceEqualityComparer.Instance);

    private LocationManager()
    {
    }

    /// <summary>The process's one location service.</summary>
    internal static LocationManager Instance { get; } = new();

    /// <summary>
    /// Registers <paramref name="listener"/> for fixes of <paramref name="provider"/>. The minimum
    /// time and distance are hints on Android; here each delivered fix is passed on.
    /// </summary>
    public void RequestLocationUpdates(string provider, long minTimeMs, float minDistanceM, ILocationListener listener)
    {
        ArgumentNullException.ThrowIfNull(provider);
        ArgumentNullException.ThrowIfNull(listener);
        if (minTimeMs < 0)
        {
            throw new ArgumentException("minTimeMs must not be negative.", nameof(minTimeMs));
        }
        if (minDistanceM < 0)
        {
            throw new ArgumentException("minDistanceM must not be negative.", nameof(minDistanceM));
        }

        lock (s_gate)
        {
            s_listeners[listener] = provider;
        }
    }

    /// <summary>Removes every registration of <paramref name="listener"/>; it gets no more fixes.</summary>
    public void RemoveUpdates(ILocationListener listener)
    {
        ArgumentNullException.ThrowIfNull(listener);
        lock (s_gate)
        {
            s_listeners.Remove(listener);
        }
    }

    /// <summary>
    /// Seam for the phone stand-in: delivers a "gps" fix at the given position to every listener
    /// registered for "gps", on the caller's thread, and returns how many listeners got it.
    /// </summary>
    public static int DeliverFix(double latitude, double longitude)
    {
        if (!double.IsFinite(latitude) || latitude < -90 || latitude > 90)
        {
            throw new ArgumentOutOfRangeException(nameof(latitude), latitude, "Latitude must be within -90..90.");
        }
        if (!double.IsFinite(longitude) || longitude < -180 || longitude > 180)
        {
            throw new ArgumentOutOfRangeException(nameof(longitude), longitude, "Longitude must be within -180..180.");
        }

        ILocationListener[] targets;
        lock (s_gate)
        {
            targets = s_listeners.Where(kv => kv.Value == GpsProvider).Select(kv => kv.Key).ToArray();
        }

        foreach (var listener in targets)
        {
            // Each listener gets its own Location, as each Android callback does.
            listener.OnLocationChanged(new Location(GpsProvider)
            {
                Latitude = latitude,
                Longitude = longitude,
            });
        }
        return targets.Length;
    }
}
