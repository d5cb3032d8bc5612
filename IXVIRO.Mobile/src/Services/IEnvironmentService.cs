/*
 * Exposes the current environment name, its API base URL and all environments as a string-keyed
 * map, with an async switch by name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IXVIRO.Mobile.Services;

public interface IEnvironmentService
{
    string CurrentEnvironment { get; }

    string BaseApiUrl { get; }

    IReadOnlyDictionary<string, string> AllEnvironments { get; }

    Task SetEnvironmentAsync(string name);
}
