// Stand-in for AWS Secrets Manager: GetSecretValue over the AWS JSON 1.1 protocol, answering from the seed's secrets.
using System.Text.Json;

namespace IxviroApi;

public static class SecretsManager
{
    public static void MapSecretsManager(this WebApplication app)
    {
        // The AWS SDK posts to the endpoint's root with X-Amz-Target naming the operation.
        app.MapPost("/", async (HttpRequest req, Store store, IConfiguration config) =>
        {
            var target = req.Headers["X-Amz-Target"].ToString();
            if (target != "secretsmanager.GetSecretValue")
                return Error(400, "UnknownOperationException", $"Operation '{target}' is not supported.");

            // Only SecretId and VersionStage are read; AWS would also honor VersionId.
            string? secretId, stage;
            try
            {
                using var doc = await JsonDocument.ParseAsync(req.Body);
                secretId = doc.RootElement.TryGetProperty("SecretId", out var id) ? id.GetString() : null;
                stage = doc.RootElement.TryGetProperty("VersionStage", out var st) ? st.GetString() : null;
            }
            catch (Exception ex) when (ex is JsonException or InvalidOperationException)
            {
                return Error(400, "SerializationException", "The request body is not valid JSON.");
            }
            if (string.IsNullOrEmpty(secretId))
                return Error(400, "InvalidParameterException", "SecretId is required.");

            var region = config["IxviroApi:AwsRegion"] ?? "us-east-2";
            SecretRecord? secret;
            lock (store.Lock)
                secret = store.Data.Secrets.FirstOrDefault(s => s.Name == secretId || Arn(region, s.Name) == secretId);
            // Any stage but AWSCURRENT gives ResourceNotFoundException here, while AWS also serves
            // AWSPREVIOUS and custom labels.
            if (secret is null || (stage is not null && stage != "AWSCURRENT"))
                return Error(400, "ResourceNotFoundException", "Secrets Manager can't find the specified secret.");

            return Results.Text(JsonSerializer.Serialize(new Dictionary<string, object>
            {
                ["ARN"] = Arn(region, secret.Name),
                ["Name"] = secret.Name,
                ["SecretString"] = secret.SecretString,
                ["VersionId"] = secret.VersionId,
                ["VersionStages"] = new[] { "AWSCURRENT" },
                ["CreatedDate"] = 1735689600.0,
            }), "application/x-amz-json-1.1");
        });
    }

    /// <summary>
    /// AWS appends six random characters to a secret's ARN; this one has none.
    /// </summary>
    private static string Arn(string region, string name) => $"arn:aws:secretsmanager:{region}:000000000000:secret:{name}";

    /// <summary>The error shape of the AWS JSON protocol.</summary>
    private static IResult Error(int status, string type, string message) =>
        Results.Text(JsonSerializer.Serialize(new Dictionary<string, string> { ["__type"] = type, ["message"] = message }),
            "application/x-amz-json-1.1", statusCode: status);
}
