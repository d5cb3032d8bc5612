/*
 * Stores the access and refresh tokens in secure storage and renews them through the API's refresh
 * endpoint. TryRefreshAsync reads both stored tokens and posts them with a named HTTP client. On
 * success it writes the new access token and, when one is returned, the new refresh token. Any
 * failed or unreadable refresh, other than one the caller cancelled, removes both tokens so they
 * are not reused.
 */
using IHttpClientFactory = System.Net.Http.IHttpClientFactory;
using Microsoft.Maui.Storage;
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Common.Models.Request;
using IXVIRO.Common.Models.Result;
using System.Text.Json;
using System.Net.Http.Json;


namespace IXVIRO.Mobile.Services
{
    public class TokenService : ITokenService
    {
        private readonly IHttpClientFactory _httpClientFactory;

        public TokenService(IHttpClientFactory httpClientFactory)
        {
            _httpClientFactory = httpClientFactory;
        }
        public async Task<string?> GetAccessTokenAsync()
        {
            return await SecureStorage.GetAsync("access_token");
        }

        public async Task SetAccessTokenAsync(string value)
        {
            await SecureStorage.SetAsync("access_token", value);
        }


        public async Task<string?> GetRefreshTokenAsync()
        {
            return await SecureStorage.GetAsync("refresh_token");
        }

        public async Task SetRefreshTokenAsync(string value)
        {
            await SecureStorage.SetAsync("refresh_token", value);
        }

        /// <summary>
        /// Removes only the two token keys; ClearSecureStorage below also removes every other key,
        /// such as the cached user profile.
        /// </summary>
        public void RemoveTokens()
        {
            SecureStorage.Remove("access_token");
            SecureStorage.Remove("refresh_token");
        }

        public void ClearSecureStorage()
        {
            SecureStorage.RemoveAll();
        }

        public async Task<bool> TryRefreshAsync(CancellationToken ct)
        {
            // Read existing tokens
            var refresh = await GetRefreshTokenAsync();
            // Without a refresh token there is nothing to send, so false is returned and the
            // stored tokens are kept.
            if (string.IsNullOrWhiteSpace(refresh)) return false;

            var access = await GetAccessTokenAsync(); // optional, may be null if expired
            // A missing access token is sent as an empty string, not null.
            var payload = new { AccessToken = access ?? string.Empty, RefreshToken = refresh };

            // The request path is relative, so the "AuthRefresh" client must be configured with a
            // base address.
            var client = _httpClientFactory.CreateClient("AuthRefresh");

            try
            {
                using var resp = await client.PostAsJsonAsync("api/v1/Auth/RefreshToken", payload, ct)
                                             .ConfigureAwait(false);

                // Any non-success status, such as 401, clears both tokens.
                if (!resp.IsSuccessStatusCode)
                {
                    RemoveTokens();
                    return false;
                }

                // Be tolerant to either camelCase or PascalCase keys and optional "data" wrapper
                await using var stream = await resp.Content.ReadAsStreamAsync(ct).ConfigureAwait(false);
                var doc = await JsonDocument.ParseAsync(stream, cancellationToken: ct).ConfigureAwait(false);

                // Root may be the object itself or an envelope: { success, data: { ... } }
                var root = doc.RootElement;
                JsonElement json;
                // For {"success":true,"data":{"accessToken":"a"}}, json becomes the data object;
                // for {"accessToken":"a"} it stays the root. A root that is not an object makes
                // TryGetProperty throw, and the final catch turns that into removed tokens.
                if (root.TryGetProperty("data", out var dataEl))
                    json = dataEl;
                else
                    json = root;

                // Accept both camelCase and PascalCase
                string? newAccess = GetString(json, "accessToken", "AccessToken");
                string? newRefresh = GetString(json, "refreshToken", "RefreshToken");

                // A null data value or a non-string token reads as null here and clears the
                // tokens.
                if (string.IsNullOrWhiteSpace(newAccess))
                {
                    RemoveTokens();
                    return false;
                }

                await SetAccessTokenAsync(newAccess);
                // When the server omits the refresh token, the stored one is kept and sent again
                // next time.
                if (!string.IsNullOrWhiteSpace(newRefresh))
                    await SetRefreshTokenAsync(newRefresh);

                return true;
            }
            catch (OperationCanceledException) when (ct.IsCancellationRequested)
            {
                // Cancellation by the caller returns false but leaves the tokens in place.
                return false;
            }
            catch
            {
                RemoveTokens();
                return false;
            }
        }

        /// <summary>
        /// Tries the first name, then the second. A property that exists but is not a string is
        /// skipped, and a non-object element yields null.
        /// </summary>
        private static string? GetString(JsonElement el, string name1, string name2)
        {
            if (el.ValueKind != JsonValueKind.Object) return null;

            if (el.TryGetProperty(name1, out var v1) && v1.ValueKind == JsonValueKind.String)
                return v1.GetString();

            if (el.TryGetProperty(name2, out var v2) && v2.ValueKind == JsonValueKind.String)
                return v2.GetString();

            return null;
        }


    }
}
