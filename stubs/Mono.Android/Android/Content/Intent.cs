// Stand-in for Mono.Android's Android.Content.Intent: an explicit intent naming the component (activity or service) to start.
namespace Android.Content;

/// <summary>A description of an operation to perform: here, an explicit intent for one component.</summary>
public class Intent : Java.Lang.Object
{
    /// <summary>An intent for the component <paramref name="type"/> of the package of <paramref name="packageContext"/>.</summary>
    public Intent(Context packageContext, Type type)
    {
        PackageContext = packageContext ?? throw new ArgumentNullException(nameof(packageContext));
        ComponentType = type ?? throw new ArgumentNullException(nameof(type));
    }

    internal Context PackageContext { get; }

    internal Type ComponentType { get; }

    /// <summary>
    /// The string extra of that name, or null when the intent carries none. Nothing in this program
    /// puts extras on an intent, so every intent made here carries none.
    /// </summary>
    public string? GetStringExtra(string? name) => null;
}
