/*
 * Covers app start through to log out: the permission gate, the version check, sign in and token
 * storage, home and impersonation, refresh of an expired token, and the hidden environment picker.
 * SecureStorage.Default is one store for the whole process, which is why sequential collection
 * runs matter. The one test that changes the shared store data puts it back in a finally block.
 */
using Xunit;
using System.IdentityModel.Tokens.Jwt;
using IXVIRO.Mobile.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Storage;

namespace IXVIRO.Tests.App;

/// <summary>Start, permission gate, version check, log in, home, log out, environment.</summary>
[Collection("Phone")]
public sealed class StartTests(LocalApiFixture api)
{
    [Fact]
    public void Start_shows_the_main_page_and_the_technician_button_once_permissions_are_granted()
    {
        var phone = api.Start();

        var screen = phone.Execute("show");

        Assert.Contains("== MainPage", screen);
        // The trailing newline makes the match fail if the button line carries a "(hidden)"
        // suffix.
        Assert.Contains("button TechnicianViewButton: My Service Events\n", screen + "\n");
        // With permissions granted, the request button is present but hidden.
        Assert.Contains("NeedPermissions3: Request Permissions (hidden)", screen);
    }

    [Fact]
    public void Denied_permissions_keep_the_button_hidden_and_the_request_button_explains()
    {
        var phone = api.Start(deny: true);

        Assert.Contains("TechnicianViewButton: My Service Events (hidden)", phone.Execute("show"));
        Assert.Contains("[alert] Permission Required", phone.Execute("tap Request Permissions"));
        phone.Execute("OK");

        // After granting, a second tap on Request Permissions must reveal the technician button.
        phone.Execute("grant");
        phone.Execute("tap Request Permissions");
        Assert.DoesNotContain("My Service Events (hidden)", phone.Execute("show"));
    }

    [Fact]
    public void An_optional_update_asks_and_a_forced_one_opens_the_update_page_and_ends_the_app()
    {
        // An older app version raises the optional update alert at start. Since(0) reads the whole
        // log, and its last entry must be that alert.
        var phone = api.Start(appVersion: "0.9.0");
        Assert.Contains("[alert] Update Available", phone.Log.Since(0).Last());
        phone.Execute("No");
        Assert.False(phone.Exited);
        Assert.Contains("My Service Events", phone.Execute("show"));
        // The version check runs again at sign in.
        Assert.Contains("[alert] Update Available", phone.LogIn("jsmith", "Tech123!"));
        phone.Execute("No");
        Assert.Contains("label: John Smith", phone.Execute("show"));

        // ForceUpdate lives in the fixture data that all tests share. The finally block resets it
        // so that later tests see the optional path again.
        api.Store.Data.MobileVersion.ForceUpdate = true;
        try
        {
            phone = api.Start(appVersion: "0.9.0");
            Assert.Contains("[alert] Update Required", phone.Log.Since(0).Last());
            var closing = phone.Execute("OK");
            // Confirming a forced update opens the update page and ends the app.
            Assert.Contains("[phone] opened https://app-updates.example/android.html", closing);
            Assert.True(phone.Exited);
        }
        finally
        {
            api.Store.Data.MobileVersion.ForceUpdate = false;
        }
    }

    [Fact]
    public async Task Log_in_refuses_a_wrong_password_and_stores_tokens_and_profile_for_the_right_one()
    {
        var phone = api.Start();

        Assert.Contains("[alert] Sign In Failed", phone.LogIn("jsmith", "wrong"));
        phone.Execute("OK");
        // A refused sign in must store no access token.
        Assert.Null(await SecureStorage.Default.GetAsync("access_token"));

        // Only the password is retyped; the user name from the failed attempt is kept.
        phone.Execute("type PasswordEntry Tech123!");
        phone.Execute("tap Sign In");

        Assert.Contains("== Technician Home", phone.Execute("show"));
        Assert.NotNull(await SecureStorage.Default.GetAsync("refresh_token"));
        Assert.Contains("\"Tech\"", await SecureStorage.Default.GetAsync("user_profile"));
    }

    [Fact]
    public void Home_shows_the_token_user_and_a_super_admin_can_impersonate()
    {
        var phone = api.Start();
        phone.LogIn("admin", "Admin789!");
        var home = phone.Execute("show");
        // The admin's number is shown, along with an Impersonate button that is not hidden.
        Assert.Contains("label: #9001", home);
        Assert.Contains("button: Impersonate\n", home + "\n");

        // Impersonation first asks for a user and then for a company. The success message arrives
        // only after the company answer.
        phone.Execute("tap Impersonate");
        phone.Execute("jsmith");
        Assert.Contains("Impersonation of jsmith successful", phone.Execute("IXVIRO"));
        phone.Execute("OK");

        home = phone.Execute("show");
        Assert.Contains("label: John Smith", home);
        Assert.Contains("label: #1001", home);
        Assert.Contains("label: Impersonating\n", home + "\n");
    }

    [Fact]
    public async Task Log_out_clears_storage_and_shows_the_main_page_again()
    {
        var phone = api.Start();
        phone.LogIn("jsmith", "Tech123!");

        phone.Execute("tap Log Out");

        Assert.Null(await SecureStorage.Default.GetAsync("access_token"));
        Assert.Null(await SecureStorage.Default.GetAsync("user_profile"));
        Assert.Contains("== MainPage", phone.Execute("show"));
        // The tap's output and the following show are joined, so the sign in page is found
        // whichever of the two reports it.
        Assert.Contains("== Sign In", phone.Execute("tap My Service Events") + phone.Execute("show"));
    }

    [Fact]
    public async Task An_expired_access_token_is_refreshed_before_the_home_page_opens()
    {
        var phone = api.Start();
        phone.LogIn("jsmith", "Tech123!");
        // A token without signing credentials that expired an hour ago. It stands in for a stale
        // token in SecureStorage.
        var expired = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
            claims: [new("Name", "John Smith")], notBefore: DateTime.UtcNow.AddHours(-2), expires: DateTime.UtcNow.AddHours(-1)));
        await SecureStorage.Default.SetAsync("access_token", expired);

        // A restart with the same data folder keeps the stored session. Opening home must then
        // refresh the token first.
        phone = api.Start(dataFolder: phone.DataFolder);
        phone.Execute("tap My Service Events");

        var fresh = await SecureStorage.Default.GetAsync("access_token");
        Assert.NotEqual(expired, fresh);
        // The new token must have a later expiry than now.
        Assert.True(new JwtSecurityTokenHandler().ReadJwtToken(fresh).ValidTo > DateTime.UtcNow);
        Assert.Contains("== Technician Home", phone.Execute("show"));
    }

    [Fact]
    public void Holding_the_environment_label_opens_the_settings_and_the_base_url_follows_the_pick()
    {
        var phone = api.Start();
        // This resolved instance is read again after the pick, so the change must be visible on
        // the same object.
        var environment = phone.App.Services.GetRequiredService<IEnvironmentService>();
        Assert.Equal(api.BaseUrl, environment.BaseApiUrl);

        // A 1100 ms hold on the environment label is what reveals the settings button.
        phone.Execute("hold AppEnvironmentButton 1100");
        phone.Execute("tap EnvironmentSettingsButton");
        var alert = phone.Execute("pick \"API Environment\" Production");

        Assert.Contains("[alert] Environment changed: Now using: Production", alert);
        Assert.Equal("https://api.tireservice.example/prod/v2/", environment.BaseApiUrl);
    }
}
