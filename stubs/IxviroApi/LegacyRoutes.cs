// Stand-in for the IXVIRO back end's plain routes the app's RestService calls: GPS fixes (x-api-key), error log, log file upload, mobile version.
namespace IxviroApi;

public static class LegacyRoutes
{
    public record LocationBody(string? EntityId, double Latitude, double Longitude);
    public record ErrorBody(string? Message);

    public static void MapLegacyRoutes(this WebApplication app)
    {
        app.MapPost("/api/GPSLocation", (LocationBody body, HttpRequest req, Store store, IConfiguration config) =>
        {
            if (req.Headers["x-api-key"].ToString() != config["IxviroApi:ApiKey"])
                return Results.Unauthorized();
            if (string.IsNullOrWhiteSpace(body.EntityId))
                return Results.BadRequest(new { message = "EntityId is required." });
            lock (store.Lock)
                store.LegacyLocations.Add(new LegacyLocation(body.EntityId, body.Latitude, body.Longitude, DateTimeOffset.UtcNow));
            return Results.Ok();
        });

        app.MapPost("/api/ErrorLog", (ErrorBody body, Store store) =>
        {
            lock (store.Lock)
                store.ErrorLogs.Add(new ErrorLogEntry(body.Message, DateTimeOffset.UtcNow));
            return Results.Ok();
        });

        // Multipart: file (the zipped logs), username, company. Kept under the data folder's logs/.
        app.MapPost("/api/LogFile", async (HttpRequest req, Store store) =>
        {
            if (!req.HasFormContentType)
                return Results.BadRequest(new { message = "Expected a multipart form." });
            var form = await req.ReadFormAsync();
            var file = form.Files.GetFile("file");
            if (file is null || file.Length == 0)
                return Results.BadRequest(new { message = "No file in the form field 'file'." });
            static string Safe(string? s) => new((s ?? "unknown").Select(c => char.IsLetterOrDigit(c) || c is '-' or '_' or '.' or '@' ? c : '_').ToArray());
            var name = $"{Safe(form["company"])}_{Safe(form["username"])}_{DateTime.UtcNow:yyyyMMdd_HHmmss_fff}.zip";
            await using (var output = File.Create(Path.Combine(store.LogsFolder, name)))
                await file.CopyToAsync(output);
            return Results.Ok(new { fileName = name });
        });

        app.MapGet("/api/MobileVersion", (Store store) =>
        {
            lock (store.Lock)
                return Results.Json(new { version = store.Data.MobileVersion.Version, forceUpdate = store.Data.MobileVersion.ForceUpdate });
        });
    }
}
