// Stand-in for Mono.Android's Android.Content.Intent: an explicit intent naming the component (activity or service) to start, with its string extras.
namespace Android.Content;

/// <summary>A description of an operation to perform: here, an explicit intent for one component.</summary>
public class Intent : Java.Lang.Object
{
    private readonly Dictionary<string, string?> _extras = new();

    /// <summary>An intent for the component <paramref name="type"/> of the package of <paramref name="packageContext"/>.</summary>
    public Intent(Context packageContext, Type type)
    {
        ArgumentNullException.ThrowIfNull(packageContext);
        ComponentType = type ?? throw new ArgumentNullException(nameof(type));
    }

    internal Type ComponentType { get; }

    /// <summary>Adds a string extra under <paramref name="name"/>, replacing an earlier one of that name.</summary>
    public Intent PutExtra(string name, string? value)
    {
        _extras[name] = value;
        return this;
    }

    /// <summary>The string extra of that name, or null when the intent carries none.</summary>
    public string? GetStringExtra(string? name) => name is not null && _extras.TryGetValue(name, out var value) ? value : null;
}
