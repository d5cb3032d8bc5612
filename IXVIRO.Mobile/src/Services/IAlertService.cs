/*
 * Declares user dialogs in two forms: awaitable methods that return the choice or the typed text,
 * and void methods that hand the answer to a callback instead.
 */
using Microsoft.Maui;
using System.Threading.Tasks;

namespace IXVIRO.Mobile.Services;

public interface IAlertService
{
    Task ShowAlertAsync(string title, string message, string cancel = "OK");
    Task<bool> ShowConfirmationAsync(string title, string message, string accept = "Yes", string cancel = "No");
    Task<string> ShowInputDialog(string title, string message, string defaultValue = null, string accept = "OK", string cancel = "Cancel", string placeholder = null, int maxLength = -1, Keyboard keyboard = null);
    void ShowAlert(string title, string message, string cancel = "OK");
    /// <summary>
    /// The void overloads give callers no task to await, so any follow-up work belongs in the
    /// callback.
    /// </summary>
    void ShowConfirmation(string title, string message, Action<bool> callback, string accept = "Yes", string cancel = "No");
    void ShowInputDialog(string title, string message, Action<string> callback, string defaultValue = null, string accept = "OK", string cancel = "Cancel", string placeholder = null, int maxLength = -1, Keyboard keyboard = null);
}
