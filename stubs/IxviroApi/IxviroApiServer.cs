// Stand-in for the IXVIRO back end (REST API, token refresh, web portal pages) and AWS Secrets Manager: host set-up, shared by Program.cs and the tests.
using System.Security.Claims;
using System.Text.Json;
using IXVIRO.Common.Models.DTOs.Response;

namespace IxviroApi;

public static class IxviroApiServer
{
    /// <summary>
    /// Builds the stand-in from its appsettings.json (next to the assembly) and the arguments
    /// (--urls, --IxviroApi:DataFolder, --IxviroApi:SeedFile, ...).
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var contentRoot = Path.GetDirectoryName(typeof(IxviroApiServer).Assembly.Location)!;
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = contentRoot });
        var config = builder.Configuration;

        var dataFolder = config["IxviroApi:DataFolder"];
        if (string.IsNullOrWhiteSpace(dataFolder))
            dataFolder = Path.Combine(Path.GetTempPath(), "ixviro-api-data");
        var seedFile = config["IxviroApi:SeedFile"] ?? "seed.json";
        if (!File.Exists(seedFile))
            seedFile = Path.Combine(contentRoot, seedFile);

        builder.Services.AddSingleton(new Store(seedFile, Path.GetFullPath(dataFolder)));
        builder.Services.AddSingleton<Tokens>();

        var app = builder.Build();
        app.MapAuthRoutes();
        app.MapEventRoutes();
        app.MapLegacyRoutes();
        app.MapSecretsManager();
        app.MapPortalPages();
        return app;
    }

    /// <summary>Builds and starts the stand-in on the URL, keeping its files in dataFolder.</summary>
    public static WebApplication Start(string url, string dataFolder)
    {
        var app = Build(["--urls", url, "--IxviroApi:DataFolder", dataFolder]);
        app.StartAsync().GetAwaiter().GetResult();
        return app;
    }

    /// <summary>Routes under this group answer 401 unless the bearer token is valid.</summary>
    public static RouteGroupBuilder RequireUser(this RouteGroupBuilder group) =>
        group.AddEndpointFilter(async (ctx, next) =>
        {
            var user = ctx.HttpContext.RequestServices.GetRequiredService<Tokens>().Validate(ctx.HttpContext.Request);
            if (user is null)
                return Results.Unauthorized();
            ctx.HttpContext.User = user;
            return await next(ctx);
        });

    public static Guid UserId(this ClaimsPrincipal user) =>
        Guid.TryParse(user.FindFirst("sub")?.Value, out var id) ? id : Guid.Empty;

    public static string BaseUrl(this HttpRequest req) => $"{req.Scheme}://{req.Host}";

    public static IxviroApiResponse<T> Ok<T>(T data) => new() { Success = true, Data = data };

    public static IxviroApiResponse<T> Fail<T>(string message) => new() { Success = false, Message = message };

    /// <summary>A detached copy, so a response is not serialized while another request changes the original.</summary>
    public static T Copy<T>(T value) =>
        JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(value, Store.Json), Store.Json)!;
}
