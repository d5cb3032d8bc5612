/*
 * Tracks which named API environment the app talks to. The list of environments and the default
 * come from app settings, and the chosen name is kept across launches in Preferences.
 */
using Microsoft.Extensions.Options;
using Microsoft.Maui.Storage;
using IXVIRO.Mobile.Models;

namespace IXVIRO.Mobile.Services
{
    public class EnvironmentService : IEnvironmentService
    {
        private const string EnvKey = "CurrentEnvironment";
        private readonly AppSettings _settings;

        public EnvironmentService(IOptions<AppSettings> options)
        {
            _settings = options.Value;

            // Default to the one in appsettings.json, then override from Preferences:
            var saved = Preferences.Get(EnvKey, _settings.DefaultEnvironment);

            // guard against invalid values
            if (!_settings.ApiEnvironments.ContainsKey(saved))
                saved = _settings.DefaultEnvironment;

            // By now the name is a configured key or the default; for example, a stored name that
            // has since been removed from settings gives the default.
            CurrentEnvironment = saved;
        }

        public string CurrentEnvironment { get; private set; }

        /// <summary>
        /// Returns the Base URL name that wee need to make calls to the REST API.
        /// </summary>
        ///
        public string BaseApiUrl
        {
            get
            {
                // Falls back to the default environment's URL; if the default itself is not
                // configured, the dictionary indexer throws KeyNotFoundException.
                return _settings.ApiEnvironments.TryGetValue(CurrentEnvironment, out var url)
                ? url
                : _settings.ApiEnvironments[_settings.DefaultEnvironment];
            }
        }

        public IReadOnlyDictionary<string, string> AllEnvironments
            => _settings.ApiEnvironments;

        public Task SetEnvironmentAsync(string name)
        {
            // Unknown names throw before anything changes, so this method only stores configured
            // names.
            if (!_settings.ApiEnvironments.ContainsKey(name))
                throw new ArgumentException($"Unknown environment: {name}", nameof(name));

            CurrentEnvironment = name;
            Preferences.Set(EnvKey, name);

            // The work is synchronous, and an already completed task is returned.
            return Task.CompletedTask;
        }
    }



}
