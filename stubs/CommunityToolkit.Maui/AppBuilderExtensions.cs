// Stand-in for CommunityToolkit.Maui (not served here): only the members this app calls.
namespace CommunityToolkit.Maui;

/// <summary>Registration call of the toolkit on the MAUI app builder.</summary>
public static class AppBuilderExtensions
{
    /// <summary>
    /// Enables the toolkit for the app. The parts this app uses (converters, collection
    /// extensions) need no services or handlers, so nothing else is registered.
    /// </summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder)
    {
        ArgumentNullException.ThrowIfNull(builder);
        return builder;
    }
}
