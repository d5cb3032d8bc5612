// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served here): only the members this app calls.
namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>A component to mount at a CSS selector of the host page, with its parameters.</summary>
public class RootComponent
{
    public string? Selector { get; set; }

    public Type? ComponentType { get; set; }

    public IDictionary<string, object?>? Parameters { get; set; }
}
