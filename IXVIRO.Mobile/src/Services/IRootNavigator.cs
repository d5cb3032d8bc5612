/*
 * Declares root navigation: Attach takes a Window, and each of the four To...Async methods moves
 * to one named page.
 */
using Microsoft.Maui.Controls;
using System.Threading.Tasks;

namespace IXVIRO.Mobile.Services;

public interface IRootNavigator
{
    void Attach(Window window);

    Task ToLoginAsync();

    Task ToMainPageAsync();

    Task ToTechnicianEventsPageAsync();

    Task ToTechnicianHomePageAsync();
}
