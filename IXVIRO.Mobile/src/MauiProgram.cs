/*
 * Builds the app's MAUI host. It reads the embedded appsettings.json into configuration, binds its
 * AppSettings section, adds a file logger, and registers the services, two HTTP clients and the
 * pages. Both clients take their base address from IEnvironmentService, and only the API client
 * passes through BearerTokenHandler. The built provider is stored in the static Services, so
 * anything that reads Services before CreateMauiApp returns gets null.
 */
using CommunityToolkit.Maui;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using MetroLog.MicrosoftExtensions;
using IXVIRO.Mobile.Interfaces;
using IXVIRO.Mobile.Modules.Technician.Pages;
using IXVIRO.Mobile.Modules.Technician.Services;
using IXVIRO.Mobile.Modules.Technician.ViewModels;
using IXVIRO.Mobile.Modules.User.Pages;
using IXVIRO.Mobile.Models;
using IXVIRO.Mobile.Providers;
using IXVIRO.Mobile.Services;
using Refit;

namespace IXVIRO.Mobile;

public static class MauiProgram
{
    /// <summary>
    /// The app's container, for the pages and services that resolve from it directly.
    /// </summary>
    public static IServiceProvider Services { get; private set; } = null!;

    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit();

        // The name must match the embedded file's logical resource name. When there is no such
        // resource, GetManifestResourceStream returns null, which the ! only hides from the
        // compiler. The using disposes the stream when CreateMauiApp returns.
        using var settings = typeof(MauiProgram).Assembly.GetManifestResourceStream("IXVIRO.Mobile.appsettings.json")!;
        builder.Configuration.AddJsonStream(settings);
        builder.Services.Configure<AppSettings>(builder.Configuration.GetSection("AppSettings"));

        builder.Logging.AddStreamingFileLogger(options =>
        {
            // Keeps two days of log files.
            options.RetainDays = 2;
            options.FolderPath = Path.Combine(FileSystem.CacheDirectory, "MetroLogs");
        });

        builder.Services.AddMauiBlazorWebView();

        // Services
        builder.Services.AddSingleton<IEnvironmentService, EnvironmentService>();
        builder.Services.AddSingleton<ITokenService, TokenService>();
        builder.Services.AddSingleton<AuthStateProvider>();
        builder.Services.AddSingleton<IAuthService, AuthService>();
        builder.Services.AddSingleton<IRootNavigator, RootNavigator>();
        builder.Services.AddSingleton<IAlertService, AlertService>();
        builder.Services.AddSingleton<ILocationService, LocationService>();
        builder.Services.AddSingleton<IPhotoUploadService, PhotoUploadService>();
        builder.Services.AddSingleton<IRestService, RestService>();

        // The API client and the token refresh client both follow the selected environment.
        builder.Services.AddTransient<BearerTokenHandler>();
        // The checked-in client (Refit/Implementation), created over Refit's request builder.
        var generatedClient = Type.GetType("Refit.Implementation.Generated+IXVIROMobileInterfacesIIxviroApi")!;
        // The configure delegate runs each time the factory creates a client, so a client made
        // after an environment switch gets the new base URL. The typed client is built by
        // reflection through the generated type's (HttpClient, IRequestBuilder) constructor. If
        // Type.GetType found nothing, generatedClient is null and resolving IIxviroApi fails.
        builder.Services.AddHttpClient(nameof(IIxviroApi), (sp, c) => c.BaseAddress = new Uri(sp.GetRequiredService<IEnvironmentService>().BaseApiUrl))
            .AddHttpMessageHandler<BearerTokenHandler>()
            .AddTypedClient(client => (IIxviroApi)Activator.CreateInstance(generatedClient, client, RequestBuilder.ForType<IIxviroApi>())!);
        // This named client has no BearerTokenHandler, so its requests get no bearer header from
        // that handler.
        builder.Services.AddHttpClient("AuthRefresh", (sp, c) => c.BaseAddress = new Uri(sp.GetRequiredService<IEnvironmentService>().BaseApiUrl));

        // Pages and view models
        builder.Services.AddSingleton<AppShell>();
        // Transient pages are created anew on every resolution, so page state does not carry over.
        // AppShell, as a singleton, is one instance for the app's whole life.
        builder.Services.AddTransient<MainPage>();
        builder.Services.AddTransient<LoginPage>();
        builder.Services.AddTransient<TechnicianHomePage>();
        builder.Services.AddTransient<TechnicianHomeViewModel>();
        builder.Services.AddTransient<TechnicianEventsPage>();
        builder.Services.AddTransient<TechnicianWebViewPage>();

        var app = builder.Build();
        Services = app.Services;
        return app;
    }

    /// <summary>
    /// Sends the stored access token as the bearer on every API call.
    /// </summary>
    private sealed class BearerTokenHandler(ITokenService tokenService) : DelegatingHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // The token is read on every request rather than once, so a token stored later is used
            // from the next call on.
            var token = await tokenService.GetAccessTokenAsync();
            // With a null, empty or blank token the request goes out without an Authorization
            // header.
            if (!string.IsNullOrWhiteSpace(token))
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
