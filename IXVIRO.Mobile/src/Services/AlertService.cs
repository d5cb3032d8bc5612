/*
 * Shows alerts, yes/no confirmations and text prompts on whichever page is currently displayed.
 * Each dialog comes in two forms. The awaitable form runs the MAUI dialog call on the main thread.
 * The fire-and-forget form schedules the awaitable one on the main thread and passes its result to
 * a callback. When no page can be found, the awaitable forms return at once with a neutral result
 * and show nothing.
 */
using Microsoft.Maui.Controls;
using Application = Microsoft.Maui.Controls.Application;

namespace IXVIRO.Mobile.Services
{
    class AlertService : IAlertService
    {
        /// <summary>
        /// Takes the page of the first window that has one and falls back to the application's
        /// MainPage. Any exception while looking becomes null, so callers only need a null check.
        /// </summary>
        private static Page? GetActivePage()
        {
            try
            {
                var page =
                    Application.Current?.Windows?
                        .FirstOrDefault(w => w?.Page != null)?.Page ??
                    Application.Current?.MainPage;

                return page;
            }
            catch
            {
                return null;
            }
        }

        public Task ShowAlertAsync(string title, string message, string cancel = "OK")
        {
            var page = GetActivePage();
            // With no page there is nothing to show on, so the alert completes immediately and the
            // caller is not told.
            if (page is null)
                return Task.CompletedTask;

            return MainThread.InvokeOnMainThreadAsync(() =>
                page.DisplayAlert(title, message, cancel));
        }

        public Task<bool> ShowConfirmationAsync(string title, string message,
                                                string accept = "Yes", string cancel = "No")
        {
            var page = GetActivePage();
            // No page means no answer, so false is returned, the same value as pressing cancel.
            if (page is null)
                return Task.FromResult(false);

            return MainThread.InvokeOnMainThreadAsync(() =>
                page.DisplayAlert(title, message, accept, cancel));
        }

        /// <summary>
        /// Resolves to the entered text, or null when the user cancels or no page exists; a
        /// maxLength of -1 leaves the entry unlimited.
        /// </summary>
        public Task<string?> ShowInputDialog(string title, string message,
                                             string? defaultValue = null,
                                             string accept = "OK", string cancel = "Cancel",
                                             string? placeholder = null, int maxLength = -1,
                                             Keyboard? keyboard = null)
        {
            var page = GetActivePage();
            if (page is null)
                return Task.FromResult<string?>(null);

            return MainThread.InvokeOnMainThreadAsync(() =>
                page.DisplayPromptAsync(title, message, accept, cancel, placeholder, maxLength, keyboard, defaultValue));
        }




        public void ShowAlert(string title, string message, string cancel = "OK")
        {
            // Returns to the caller at once; the dialog is shown later, from the main thread.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await ShowAlertAsync(title, message, cancel).ConfigureAwait(false);
            });
        }

        public void ShowConfirmation(string title, string message, Action<bool> callback, string accept = "Yes", string cancel = "No")
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // Because of ConfigureAwait(false), the callback below is not guaranteed to run on
                // the main thread, so callbacks that touch UI must dispatch for themselves.
                bool result = await ShowConfirmationAsync(title, message, accept, cancel).ConfigureAwait(false);
                // Exceptions thrown by the callback are swallowed so they do not escape the
                // scheduled lambda.
                try
                {
                    callback?.Invoke(result);
                }
                catch
                {
                    // ignore
                }
            });
        }

        public void ShowInputDialog(string title, string message, Action<string?> callback, string? defaultValue = null,
                                    string accept = "OK", string cancel = "Cancel",
                                    string? placeholder = null, int maxLength = -1, Keyboard? keyboard = null)
        {
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                // Calls the awaitable overload of the same name, which returns the text instead of
                // taking a callback; the callback receives null on cancel or when no page exists.
                string? result = await ShowInputDialog(title, message, defaultValue, accept, cancel, placeholder, maxLength, keyboard).ConfigureAwait(false);
                try
                {
                    callback?.Invoke(result);
                }
                catch
                {
                    // ignore
                }
            });
        }
    }
}
