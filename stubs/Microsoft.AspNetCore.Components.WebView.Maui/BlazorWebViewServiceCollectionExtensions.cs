// Stand-in for Microsoft.AspNetCore.Components.WebView.Maui (not served here): only the members this app calls.
namespace Microsoft.Extensions.DependencyInjection;

public static class BlazorWebViewServiceCollectionExtensions
{
    /// <summary>
    /// Registers what BlazorWebView needs. The stand-in renders nothing, so it needs no
    /// services; the call keeps the app's registration as it is.
    /// </summary>
    public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
    {
        ArgumentNullException.ThrowIfNull(services);
        return services;
    }
}
