/*
 * Signs a user in: the entered name and password go to IAuthService.LoginAsync, and a true result
 * hands control to IRootNavigator's technician home page.
 */
using IXVIRO.Mobile.Services;

namespace IXVIRO.Mobile.Modules.User.Pages;

public partial class LoginPage : ContentPage
{
    private readonly IAuthService _authService;
    private readonly IRootNavigator _rootNavigator;

    public LoginPage(IAuthService authService, IRootNavigator rootNavigator)
    {
        InitializeComponent();
        _authService = authService;
        _rootNavigator = rootNavigator;
    }

    /// <summary>
    /// A refused login, or one that can't reach the server, keeps the user on this page with an
    /// alert.
    /// </summary>
    async void SignInClicked(object sender, EventArgs e)
    {
        // The button stays disabled for the whole attempt so a second tap can't start another
        // login. The finally block turns it back on after success, refusal or an exception.
        SignInButton.IsEnabled = false;
        try
        {
            // An entry whose Text is null is sent as an empty string.
            if (await _authService.LoginAsync(UsernameEntry.Text ?? "", PasswordEntry.Text ?? ""))
            {
                await _rootNavigator.ToTechnicianHomePageAsync();
                return;
            }
            await DisplayAlert("Sign In Failed", "The user name or password is incorrect.", "OK");
        }
        catch (Exception ex)
        {
            await DisplayAlert("Sign In Failed", ex.Message, "OK");
        }
        finally
        {
            SignInButton.IsEnabled = true;
        }
    }
}
