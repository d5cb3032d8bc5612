using Xunit;
using IXVIRO.Tests;
using MauiHost;

namespace IXVIRO.Tests.App;

/// <summary>The back-end stand-in that the phones' "Local" environment points at.</summary>
public sealed class LocalApiFixture : ApiFixture;

/// <summary>
/// Tests that run the app in the phone stand-in. MAUI keeps the running app in statics, so they
/// run one at a time.
/// </summary>
[CollectionDefinition("Phone")]
public sealed class PhoneCollection : ICollectionFixture<LocalApiFixture>;

static class Phone
{
    public static PhoneHost Start(this LocalApiFixture api, string appVersion = "1.0.0", bool deny = false, string? dataFolder = null) =>
        PhoneHost.Start(new HostOptions
        {
            DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "ixviro-phone-" + Guid.NewGuid().ToString("N")),
            Environment = "Local",
            ApiUrl = api.BaseUrl,
            AppVersion = appVersion,
            DenyPermissions = deny,
            Hosts = { ["tech.fieldservice.example"] = api.BaseUrl },
            Echo = null
        });

    /// <summary>From the main page to the technician home page.</summary>
    public static string LogIn(this PhoneHost phone, string user, string password)
    {
        phone.Execute("tap My Service Events");
        phone.Execute($"type UsernameEntry {user}");
        phone.Execute($"type PasswordEntry {password}");
        return phone.Execute("tap Sign In");
    }
}
