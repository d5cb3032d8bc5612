using Amazon.SecretsManager.Model;
using IXVIRO.Common.Configuration;
using IXVIRO.Common.Services;
using System.Text.Json;
using Xunit;

namespace IXVIRO.Tests;

/// <summary>
/// SecretsManagerService against the stand-in's Secrets Manager (seed.json's secrets). The AWS SDK
/// is pointed at it through environment variables, which are process-wide: hence the shared,
/// non-parallel "AwsEnvironment" collection, and the old values are put back after each test.
/// </summary>
[Collection("AwsEnvironment")]
public sealed class SecretsManagerServiceTests : IClassFixture<ApiFixture>, IDisposable
{
    private const string JsonSecret = "ixviro/mobile/config";   // {"ApiKey":"YOUR_API_KEY",...,"RetryCount":3}
    private const string PlainSecret = "ixviro/mobile/plain";   // plain-text-secret-value

    private readonly SecretsManagerService _service = new();
    private readonly Dictionary<string, string?> _saved;

    private sealed class MobileSecret : SecretManagerSecretConfig { }

    public SecretsManagerServiceTests(ApiFixture api)
    {
        var vars = new Dictionary<string, string?>
        {
            ["AWS_ENDPOINT_URL_SECRETS_MANAGER"] = api.BaseUrl.TrimEnd('/'),
            ["AWS_ACCESS_KEY_ID"] = "stand-in", ["AWS_SECRET_ACCESS_KEY"] = "stand-in", ["AWS_SESSION_TOKEN"] = null,
        };
        _saved = vars.Keys.ToDictionary(k => k, Environment.GetEnvironmentVariable);
        foreach (var (k, v) in vars) Environment.SetEnvironmentVariable(k, v);
    }

    public void Dispose()
    {
        foreach (var (k, v) in _saved) Environment.SetEnvironmentVariable(k, v);
    }

    [Fact]
    public async Task GetSecretAsync_by_name_returns_the_secret_string()
        => Assert.Equal("plain-text-secret-value", await _service.GetSecretAsync(PlainSecret));

    [Fact]
    public async Task GetSecretAsync_by_config_returns_the_secret_string()
    {
        var json = await _service.GetSecretAsync(new MobileSecret { SecretName = JsonSecret, Region = "us-east-2" });
        Assert.Equal("YOUR_API_KEY", JsonDocument.Parse(json).RootElement.GetProperty("ApiKey").GetString());
    }

    [Fact]
    public async Task TryGetJsonPropAsync_reads_string_properties_only()
    {
        Assert.Equal("YOUR_API_KEY", await _service.TryGetJsonPropAsync(JsonSecret, "ApiKey", default));
        Assert.Null(await _service.TryGetJsonPropAsync(JsonSecret, "Missing", default));
        Assert.Null(await _service.TryGetJsonPropAsync(JsonSecret, "RetryCount", default)); // a number
        Assert.Null(await _service.TryGetJsonPropAsync(PlainSecret, "ApiKey", default));    // not JSON
    }

    [Fact]
    public async Task Empty_name_is_rejected_and_unknown_secret_is_not_found()
    {
        await Assert.ThrowsAsync<ArgumentException>(() => _service.GetSecretAsync(""));
        await Assert.ThrowsAsync<ResourceNotFoundException>(() => _service.GetSecretAsync("ixviro/no-such-secret"));
    }
}
