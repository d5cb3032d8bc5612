// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served here): only the members this app calls.
// No renderer: the view keeps the host page and the root components the page gives it.
using System.Collections.ObjectModel;

namespace Microsoft.AspNetCore.Components.WebView.Maui;

/// <summary>A view that would host Blazor components in a web view.</summary>
public class BlazorWebView : View
{
    public static readonly BindableProperty HostPageProperty = BindableProperty.Create(
        nameof(HostPage), typeof(string), typeof(BlazorWebView));

    /// <summary>Path of the HTML page that hosts the components, e.g. "wwwroot/index.html".</summary>
    public string? HostPage
    {
        get => (string?)GetValue(HostPageProperty);
        set => SetValue(HostPageProperty, value);
    }

    /// <summary>The components mounted into the host page.</summary>
    public ObservableCollection<RootComponent> RootComponents { get; } = new();
}
