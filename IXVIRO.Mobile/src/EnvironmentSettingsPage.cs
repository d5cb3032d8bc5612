/*
 * Builds, in code, a page for switching the API environment. A picker lists the environment keys
 * and preselects the current one. Choosing an entry switches the service, shows the new base URL
 * and then pops the page.
 */
using System;
using Microsoft.Maui.Controls;
using IXVIRO.Mobile.Services;

namespace IXVIRO.Mobile
{
    public class EnvironmentSettingsPage : ContentPage
    {
        private readonly IEnvironmentService _envService;

        public EnvironmentSettingsPage(IEnvironmentService envService)
        {
            _envService = envService;

            var picker = new Picker { Title = "API Environment" };

            foreach (var key in _envService.AllEnvironments.Keys)
                picker.Items.Add(key);

            // This is set before the handler is attached, so the preselection doesn't start a
            // switch.
            picker.SelectedItem = _envService.CurrentEnvironment;

            picker.SelectedIndexChanged += async (s, e) =>
            {
                // SelectedItem is null when nothing is selected, so the pattern skips that case.
                if (picker.SelectedItem is string selected)
                {
                    await _envService.SetEnvironmentAsync(selected);
                    // BaseApiUrl is read after the switch has been awaited.
                    await DisplayAlert("Environment changed", $"Now using: {selected}\nBase URL: {_envService.BaseApiUrl}", "OK");
                    await Navigation.PopAsync();
                }
            };

            Content = new StackLayout
            {
                Padding = 20,
                Children = { picker }
            };
        }
    }
}
