using IxviroApi;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace IXVIRO.Tests;

/// <summary>
/// Starts the back-end stand-in (stubs/IxviroApi) in process on a free loopback port, with its
/// own temporary data folder, and stops it on Dispose. Use as IClassFixture&lt;ApiFixture&gt; or
/// in a collection fixture. Each instance is seeded afresh from seed.json.
/// </summary>
public class ApiFixture : IDisposable
{
    private readonly WebApplication _app;

    /// <summary>The stand-in's address with a trailing slash, e.g. "http://127.0.0.1:41234/".</summary>
    public string BaseUrl { get; }

    /// <summary>Where the stand-in keeps uploaded files (files/) and log uploads (logs/).</summary>
    public string DataFolder { get; } = Path.Combine(Path.GetTempPath(), "ixviro-api-test-" + Guid.NewGuid().ToString("N"));

    // Port 0: Kestrel picks a free port, and app.Urls reports it once started.
    public ApiFixture() : this("http://127.0.0.1:0")
    {
    }

    protected ApiFixture(string url)
    {
        _app = IxviroApiServer.Start(url, DataFolder);
        BaseUrl = _app.Urls.Single().TrimEnd('/') + "/";
    }

    /// <summary>The stand-in's in-memory data.</summary>
    public Store Store => _app.Services.GetRequiredService<Store>();

    public void Dispose()
    {
        _app.StopAsync().GetAwaiter().GetResult();
        _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        try { Directory.Delete(DataFolder, recursive: true); } catch (IOException) { }
    }
}
