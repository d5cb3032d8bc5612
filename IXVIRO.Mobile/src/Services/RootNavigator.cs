using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Extensions.DependencyInjection;
using IXVIRO.Mobile.Modules.User.Pages;
using IXVIRO.Mobile.Modules.Technician.Pages;
using System;
using MauiApplication = Microsoft.Maui.Controls.Application; 

namespace IXVIRO.Mobile.Services;

public sealed class RootNavigator : IRootNavigator
{
    private readonly IServiceProvider _sp;
    private Window? _window;

    public RootNavigator(IServiceProvider sp) => _sp = sp;

    /// <summary>Call from App CreateWindow(...) to give RootNavigator a handle.</summary>
    public void Attach(Window window) => _window = window;

    /// <summary>
    /// Each route uses Shell when a Shell is active. Otherwise it resolves the page from DI and
    /// makes it the window root inside a new NavigationPage, or as it is when it is a Shell.
    /// </summary>
    public Task ToLoginAsync()
    {
        // Prefer Shell navigation when the shell exists
        if (Shell.Current is not null)
            return Shell.Current.GoToAsync(nameof( LoginPage ));

        // Fallback: wrap in NavigationPage
        var page = _sp.GetRequiredService<LoginPage>();
        return NavigateToPage(page);
    }

    public Task ToMainPageAsync()
    {
        if (Shell.Current is not null)
            return Shell.Current.GoToAsync(nameof( MainPage ));

        // For MainPage outside Shell, the root becomes an AppShell.
        var page = _sp.GetService<AppShell>() ?? _sp.GetRequiredService<AppShell>();
        return NavigateToPage(page);
    }

    public Task ToTechnicianHomePageAsync()
    {
        if (Shell.Current is not null)
            return Shell.Current.GoToAsync(nameof( TechnicianHomePage ));

        var page = _sp.GetService<TechnicianHomePage>() ?? _sp.GetRequiredService<TechnicianHomePage>();
        return NavigateToPage(page);
    }

    public Task ToTechnicianEventsPageAsync()
    {
        if (Shell.Current is not null)
            return Shell.Current.GoToAsync(nameof( TechnicianEventsPage ));

        var page = _sp.GetRequiredService<TechnicianEventsPage>();
        return NavigateToPage(page);
    }

    /// <summary>
    /// Replaces the whole navigation stack, so there is no back navigation to earlier pages. It
    /// targets the attached window first, then the app's first window.
    /// </summary>
    private Task NavigateToPage(Page page)
    {
        return MainThread.InvokeOnMainThreadAsync(() =>
        {
            // If we know our window, switch it
            if (_window is not null)
            {
                // A shell is a root of its own and can't sit inside a navigation page.
                _window.Page = page is Shell ? page : new NavigationPage(page);
                return;
            }

            // Otherwise find the current window and set it
            if (MauiApplication.Current?.Windows is { Count: > 0 } ws &&
                ws.FirstOrDefault() is { } firstWindow)
            {
                firstWindow.Page = page is Shell ? page : new NavigationPage(page);
                return;
            }

            // Last resort: replace MainPage (legacy flows)
            var main = MauiProgram.Services.GetRequiredService<MainPage>();
            MauiApplication.Current!.MainPage = new NavigationPage(main);
        });
    }
}
