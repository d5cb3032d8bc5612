/*
 * Sets up the root Shell. It forces the light theme for the whole app and registers six route
 * names against page types, so Shell navigation by those strings can create the pages.
 */
using IXVIRO.Mobile.Modules.Technician.Pages;
using IXVIRO.Mobile.Modules.User.Pages;

namespace IXVIRO.Mobile
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();
            // The theme is set on Application.Current, so it covers every page and not only the
            // shell.
            Application.Current.UserAppTheme = AppTheme.Light;
            Routing.RegisterRoute("BlazorHost", typeof(BlazorHostPage));
            Routing.RegisterRoute("TechnicianEventsPage", typeof(TechnicianEventsPage));
            Routing.RegisterRoute("TechnicianWebViewPage", typeof(TechnicianWebViewPage));
            Routing.RegisterRoute("LoginPage", typeof(LoginPage));
            Routing.RegisterRoute("MainPage", typeof(MainPage));
            Routing.RegisterRoute("TechnicianHomePage", typeof(TechnicianHomePage));
        }
    }
}
