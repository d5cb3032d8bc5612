using System.Net;
using System.Net.Sockets;
using System.Security.Claims;
using System.Text;
using IXVIRO.Common.Configuration;
using IXVIRO.Common.Extensions;
using Xunit;

namespace IXVIRO.Tests.Common;

public class ClaimsPrincipalExtensionsTests
{
    static ClaimsPrincipal User(params Claim[] claims) => new(new ClaimsIdentity(claims, "jwt"));

    [Fact]
    public void GetClaimValue_converts_or_falls_back_to_default_and_HasRole_reads_role_claims()
    {
        var user = User(new Claim("EmployeeNumber", "E-17"), new Claim("Level", "42"), new Claim("Level", "7"),
            new Claim("IsImpersonating", "True"), new Claim("Bad", "abc"), new Claim(ClaimTypes.Role, "SuperAdmin"));

        Assert.Equal("E-17", user.GetClaimValue<string>("EmployeeNumber"));
        Assert.Equal(42, user.GetClaimValue<int>("Level"));           // first claim of the type
        Assert.Equal(42, user.GetClaimValue<int?>("Level"));
        Assert.True(user.GetClaimValue<bool>("IsImpersonating", false));
        Assert.Equal(5, user.GetClaimValue("Missing", 5));
        Assert.Equal(5, user.GetClaimValue("Bad", 5));                 // does not convert
        Assert.Null(user.GetClaimValue<string>("Missing"));

        Assert.True(user.HasRole("SuperAdmin"));
        Assert.False(user.HasRole("Tech"));
    }

    [Fact]
    public void GetClaimValue_out_of_range_number_gives_default()
        => Assert.Equal(-1, User(new Claim("Level", "99999999999")).GetClaimValue("Level", -1));
}

[CollectionDefinition(nameof(AwsEnvironment), DisableParallelization = true)]
public class AwsEnvironment { }

[Collection(nameof(AwsEnvironment))]
public class SecretManagerSecretConfigTests
{
    class AppSecret : SecretManagerSecretConfig { }
    class DbSettings { public string? ConnectionString { get; set; } }

    [Fact]
    public void Blank_settings_are_rejected_before_any_request()
    {
        var cfg = new AppSecret { SecretName = "ixviro/db", Region = " " };
        Assert.False(cfg.IsSecretManagerSecretConfig());
        Assert.True(new AppSecret { SecretName = "ixviro/db", Region = "us-east-2" }.IsSecretManagerSecretConfig());
        Assert.Equal("Region", Assert.Throws<ArgumentNullException>(cfg.ValidateCredentials).ParamName);
        Assert.Equal("Region", Assert.Throws<ArgumentNullException>(() => cfg.GetSecret()).ParamName);

        var wrapped = Assert.Throws<Exception>(() => cfg.GetSecret<DbSettings>());
        Assert.Equal("Json Deserialization Failed", wrapped.Message);
        Assert.IsType<ArgumentNullException>(wrapped.InnerException);
        Assert.Null(((ISecretManagerSecretConfig)null!).GetSecret());
    }

    [Fact]
    public void GetSecret_fetches_from_secrets_manager_and_deserializes()
    {
        var port = FreePort();
        using var listener = new HttpListener();
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
        string? target = null, body = null;
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var ctx = await listener.GetContextAsync();
                target = ctx.Request.Headers["X-Amz-Target"];
                body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                var secret = "{\\\"connectionString\\\":\\\"Host=db\\\"}";
                var bytes = Encoding.UTF8.GetBytes($"{{\"ARN\":\"arn:aws:secretsmanager:us-east-2:1:secret:ixviro/db\",\"Name\":\"ixviro/db\",\"SecretString\":\"{secret}\",\"VersionStages\":[\"AWSCURRENT\"]}}");
                ctx.Response.ContentType = "application/x-amz-json-1.1";
                ctx.Response.OutputStream.Write(bytes);
                ctx.Response.Close();
            }
        });

        var vars = new Dictionary<string, string?>
        {
            ["AWS_ENDPOINT_URL_SECRETS_MANAGER"] = $"http://127.0.0.1:{port}",
            ["AWS_ACCESS_KEY_ID"] = "test", ["AWS_SECRET_ACCESS_KEY"] = "test", ["AWS_SESSION_TOKEN"] = null,
        };
        var saved = vars.Keys.ToDictionary(k => k, Environment.GetEnvironmentVariable);
        try
        {
            foreach (var (k, v) in vars) Environment.SetEnvironmentVariable(k, v);
            var settings = new AppSecret { SecretName = "ixviro/db", Region = "us-east-2" }.GetSecret<DbSettings>();
            Assert.Equal("Host=db", settings.ConnectionString);
            Assert.Equal("secretsmanager.GetSecretValue", target);
            Assert.Contains("\"SecretId\":\"ixviro/db\"", body);
            Assert.Contains("\"VersionStage\":\"AWSCURRENT\"", body);
        }
        finally
        {
            foreach (var (k, v) in saved) Environment.SetEnvironmentVariable(k, v);
            listener.Stop();
        }
    }

    static int FreePort()
    {
        using var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        return ((IPEndPoint)l.LocalEndpoint).Port;
    }
}
