/*
 * Reads and writes access and refresh tokens asynchronously, clears them synchronously, and
 * attempts a cancellable refresh that reports success as a bool.
 */
using System.Threading;
using System.Threading.Tasks;

namespace IXVIRO.Mobile.Services;

public interface ITokenService
{
    Task<string?> GetAccessTokenAsync();

    Task<string?> GetRefreshTokenAsync();

    Task SetAccessTokenAsync(string value);

    Task SetRefreshTokenAsync(string value);

    void RemoveTokens();

    void ClearSecureStorage();

    Task<bool> TryRefreshAsync(CancellationToken ct);
}
