/*
 * Signs a user in, with credentials or by impersonation through the API. On success it caches the
 * returned user profile as JSON in secure storage and hands both tokens to the token service.
 * Later profile reads use that cached JSON unless a refresh is requested or nothing is cached, in
 * which case the API is queried. Logging out wipes all of secure storage through the token
 * service, which removes the cached profile as well as the tokens.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Storage;
using IXVIRO.Common.Extensions;
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Common.Models.DTOs.Response;
using IXVIRO.Common.Models.Request;
using IXVIRO.Mobile.Interfaces;
using CommonResult = IXVIRO.Common.Models.Result.AuthResult;


namespace IXVIRO.Mobile.Services
{
    public sealed class AuthService : IAuthService
    {
        private readonly IIxviroApi _api;
        private readonly ILogger<AuthService> _logger;
        private readonly ITokenService _tokenService;

        public AuthService(IIxviroApi api, ILogger<AuthService> logger, ITokenService tokenService)
        {
            _api = api;
            _logger = logger;
            _tokenService = tokenService;
        }

        public async Task<bool> LoginAsync(string username, string password, CancellationToken ct = default)
        {
            LoginRequest request = new() { Username = username, Password = password };
            var res = await _api.LoginAsync(request);

            // A failed call or an empty payload leaves storage untouched and reports false;
            // nothing is thrown.
            if (!res.Success || res.Data is null)
                return false;


            UserProfileDto u = res.Data.UserProfile;
            // If the user has no companies, log an error.
            if (u.Companies is null || u.Companies.Count < 1)
            {
                // Missing companies are only logged; the login still succeeds and the profile is
                // stored.
                _logger.LogError("User {Username} has no associated companies.", username);
            }
            // Store user profile
            await SecureStorage.SetAsync("user_profile", u.ToJsonString());

            // Both tokens come from the same response and replace whatever was stored before.
            await _tokenService.SetAccessTokenAsync(res.Data.Tokens.AccessToken);
            await _tokenService.SetRefreshTokenAsync(res.Data.Tokens.RefreshToken);

            return true;
        }

        public async Task<bool> ImpersonateUserAsync(string username, string? companyCode = null, CancellationToken ct = default)
        {
            var res = await _api.ImpersonateUserAsync(username, companyCode);

            // Same result handling as LoginAsync: the impersonated user's profile and tokens
            // replace the current ones, so later calls act as that user.
            if (!res.Success || res.Data is null)
                return false;


            UserProfileDto u = res.Data.UserProfile;
            // If the user has no companies, log an error.
            if (u.Companies is null || u.Companies.Count < 1)
            {
                _logger.LogError("User {Username} has no associated companies.", username);
            }

            // Store user profile
            await SecureStorage.SetAsync("user_profile", u.ToJsonString());

            await _tokenService.SetAccessTokenAsync(res.Data.Tokens.AccessToken);
            await _tokenService.SetRefreshTokenAsync(res.Data.Tokens.RefreshToken);

            return true;
        }

        public async Task<UserProfileDto?> GetUserProfileAsync(bool refresh = false)
        {
            // Retrieve the user profile from secure storage
            var secureUserHasValue = await SecureStorage.GetAsync("user_profile");
            // If a refresh is requested or no user profile exists, get fresh profile
            if (refresh || secureUserHasValue is null)
            {
                // Get the profile from the API
                IxviroApiResponse<UserProfileDto> response = await _api.GetUserProfileAsync();

                // The fresh profile is returned without being written back, so the cached JSON
                // stays as it was; an unsuccessful response yields null.
                return response.Success ? response.Data : null;
            }
            else // return the secure storage version (cached)
            {
                // Deserialises the JSON that the login and impersonation methods stored.
                var user = secureUserHasValue.FromJsonString<UserProfileDto>();
                return user;
            }
        }

        public async Task LogoutAsync()
        {
            // RemoveAll clears every secure-storage key, not just the tokens, so the next
            // GetUserProfileAsync call goes to the API.
            _tokenService.ClearSecureStorage();
            await Task.CompletedTask;
        }
    }
}
