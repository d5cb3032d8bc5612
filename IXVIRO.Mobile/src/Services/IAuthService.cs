/*
 * Declares login, impersonation, logout and profile lookup; login and impersonation report success
 * as a bool, and the profile read takes a refresh flag that defaults to false.
 */
using IXVIRO.Common.Models.DTOs;
using System.Threading;
using System.Threading.Tasks;

namespace IXVIRO.Mobile.Services;

public interface IAuthService
{
    Task<UserProfileDto?> GetUserProfileAsync(bool refresh = false);

    Task<bool> LoginAsync(string username, string password, CancellationToken ct = default);

    Task<bool> ImpersonateUserAsync(string username, string? companyCode = null, CancellationToken ct = default);

    Task LogoutAsync();
}
