/*
 * Starts each test by pointing the AWS SDK at the fixture's Secrets Manager endpoint through
 * environment variables, then resolving ISecretsManagerService from a container built with
 * AddCommonServices. xUnit creates a new instance for every test, so the constructor and Dispose
 * run around each one and put back the saved variables. The tests cover reads by name, extraction
 * of a single JSON property, error cases, and the config type's validation and deserialization.
 */
using Amazon.SecretsManager.Model;
using IXVIRO.Common.Configuration;
using IXVIRO.Common.Extensions;
using IXVIRO.Common.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace IXVIRO.Tests;

/// <summary>
/// SecretsManagerService and SecretManagerSecretConfig against the stand-in's Secrets Manager
/// (seed.json's secrets). The AWS SDK is pointed at it through environment variables, which are
/// process-wide: the old values are put back after each test.
/// </summary>
public sealed class SecretsManagerServiceTests : IClassFixture<ApiFixture>, IDisposable
{
    private const string JsonSecret = "ixviro/mobile/config";   // {"ApiKey":"YOUR_API_KEY",...,"RetryCount":3}
    private const string PlainSecret = "ixviro/mobile/plain";   // plain-text-secret-value

    private readonly ISecretsManagerService _service;
    /// <summary>
    /// The values the variables had before the test; null means a variable was unset.
    /// </summary>
    private readonly Dictionary<string, string?> _saved;

    private sealed class MobileSecret : SecretManagerSecretConfig { }
    private sealed class MobileSettings { public string? ApiKey { get; set; } }

    public SecretsManagerServiceTests(ApiFixture api)
    {
        // Setting AWS_SESSION_TOKEN to null removes it from the process, so a session token
        // already in the environment is not combined with these keys.
        var vars = new Dictionary<string, string?>
        {
            ["AWS_ENDPOINT_URL_SECRETS_MANAGER"] = api.BaseUrl.TrimEnd('/'),
            ["AWS_ACCESS_KEY_ID"] = "stand-in", ["AWS_SECRET_ACCESS_KEY"] = "stand-in", ["AWS_SESSION_TOKEN"] = null,
        };
        // The old values are read before any variable is set.
        _saved = vars.Keys.ToDictionary(k => k, Environment.GetEnvironmentVariable);
        foreach (var (k, v) in vars) Environment.SetEnvironmentVariable(k, v);

        // The container is built only after the variables are in place.
        var services = new ServiceCollection();
        services.AddCommonServices();
        _service = services.BuildServiceProvider().GetRequiredService<ISecretsManagerService>();
    }

    public void Dispose()
    {
        // Restores every variable, removing again any that were unset before.
        foreach (var (k, v) in _saved) Environment.SetEnvironmentVariable(k, v);
    }

    [Fact]
    public async Task GetSecretAsync_by_name_returns_the_secret_string()
        => Assert.Equal("plain-text-secret-value", await _service.GetSecretAsync(PlainSecret));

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
        // An empty name is rejected with ArgumentException, while an unknown name surfaces the
        // SDK's ResourceNotFoundException.
        await Assert.ThrowsAsync<ArgumentException>(() => _service.GetSecretAsync(""));
        await Assert.ThrowsAsync<ResourceNotFoundException>(() => _service.GetSecretAsync("ixviro/no-such-secret"));
    }

    [Fact]
    public void Blank_settings_are_rejected_before_any_request()
    {
        // A whitespace-only Region counts as missing.
        var cfg = new MobileSecret { SecretName = JsonSecret, Region = " " };
        Assert.False(cfg.IsSecretManagerSecretConfig());
        Assert.True(new MobileSecret { SecretName = JsonSecret, Region = "us-east-2" }.IsSecretManagerSecretConfig());
        // Both ValidateCredentials and GetSecret fail with ArgumentNullException naming Region.
        Assert.Equal("Region", Assert.Throws<ArgumentNullException>(cfg.ValidateCredentials).ParamName);
        Assert.Equal("Region", Assert.Throws<ArgumentNullException>(() => cfg.GetSecret()).ParamName);

        // The generic overload wraps the same failure in a plain Exception with a fixed message
        // and keeps the original as the inner exception.
        var wrapped = Assert.Throws<Exception>(() => cfg.GetSecret<MobileSettings>());
        Assert.Equal("Json Deserialization Failed", wrapped.Message);
        Assert.IsType<ArgumentNullException>(wrapped.InnerException);
        // The extension returns null for a null config instead of throwing.
        Assert.Null(((ISecretManagerSecretConfig)null!).GetSecret());
    }

    [Fact]
    public void GetSecret_fetches_from_secrets_manager_and_deserializes()
        => Assert.Equal("YOUR_API_KEY", new MobileSecret { SecretName = JsonSecret, Region = "us-east-2" }.GetSecret<MobileSettings>().ApiKey);
}
