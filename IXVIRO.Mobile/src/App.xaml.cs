/*
 * Sets up the application root. The constructor keeps the injected navigator and auth provider,
 * takes the shell from the static service container, makes it MainPage and asks the navigator to
 * go to the main page. When the platform later creates the window, the same navigator is attached
 * to it.
 */
using Microsoft.Extensions.DependencyInjection;
using IXVIRO.Mobile.Modules.Technician.Pages;
using IXVIRO.Mobile.Modules.User.Pages;
using IXVIRO.Mobile.Providers;
using IXVIRO.Mobile.Services;

namespace IXVIRO.Mobile
{
    public partial class App : Application
    {
        private readonly AuthStateProvider _authStateProvider;
        private readonly IRootNavigator _rootNav;

        public App(IRootNavigator rootNav, AuthStateProvider authStateProvider)
        {
            InitializeComponent();
            
            _rootNav = rootNav;
            _authStateProvider = authStateProvider;
            
            SetMainPage();
        }

        private void SetMainPage()
        {
            // The shell comes from the static container in MauiProgram, not from constructor
            // injection.
            var appShell = MauiProgram.Services.GetRequiredService<AppShell>();
            MainPage = appShell;
            _rootNav.ToMainPageAsync();
        }

        protected override Window CreateWindow(IActivationState? activationState)
        {
            var window = base.CreateWindow(activationState);
            // The window is attached to the navigator before it is returned.
            _rootNav.Attach(window);
            return window;
        }
    }
}
