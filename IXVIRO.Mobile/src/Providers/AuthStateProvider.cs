/*
 * Builds the Blazor authentication state from a stored JWT access token. A missing, unparseable or
 * expired token yields an anonymous principal. Otherwise, role names from a user profile cached as
 * JSON in secure storage are merged into the token's claims. GetAuthenticationStateAsync tries
 * this once; if the user is still unauthenticated, it asks the token service to refresh and builds
 * the principal once more. Each call updates the IsAuthenticated flag and raises the state-changed
 * notification.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Maui.Storage;
using IXVIRO.Common.Extensions;
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Mobile.Services;

namespace IXVIRO.Mobile.Providers;

public class AuthStateProvider : AuthenticationStateProvider
{
    private readonly ITokenService _tokenService;
    private readonly JwtSecurityTokenHandler _tokenHandler = new();
    private bool _isAuthenticated;

    public bool IsAuthenticated => _isAuthenticated;

    public AuthStateProvider(ITokenService tokenService)
    {
        _tokenService = tokenService;
    }

    public override async Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        var user = await BuildClaimsPrincipalAsync();
        var state = new AuthenticationState(user);

        // Provisional value; it is recomputed after any refresh attempt below.
        _isAuthenticated = user.Identity?.IsAuthenticated ?? false;

        if (!_isAuthenticated)
        {
            // Stays anonymous when the refresh fails, so callers get an empty identity rather than
            // the rejected one.
            user = new ClaimsPrincipal(new ClaimsIdentity());
            if (await _tokenService.TryRefreshAsync(default))
            {
                // Rebuilding reads the tokens again, which picks up whatever the successful
                // refresh stored.
                user = await BuildClaimsPrincipalAsync();
            }

            state = new AuthenticationState(user);
        }

        _isAuthenticated = user.Identity?.IsAuthenticated ?? false;

        NotifyAuthenticationStateChanged(Task.FromResult(state));
        return state;
    }

    private async Task<ClaimsPrincipal> BuildClaimsPrincipalAsync()
    {
        var token = await _tokenService.GetAccessTokenAsync();
        var refreshToken = await _tokenService.GetRefreshTokenAsync();

        // An identity built without an authentication type reports IsAuthenticated as false, so
        // each early return below means signed out.
        if (string.IsNullOrWhiteSpace(token))
            return new ClaimsPrincipal(new ClaimsIdentity());

        JwtSecurityToken jwtToken;
        try
        {
            jwtToken = _tokenHandler.ReadJwtToken(token);
        }
        catch
        {
            return new ClaimsPrincipal(new ClaimsIdentity());
        }

        // ValidTo is in UTC; a token whose expiry has passed is rejected with no grace period,
        // which sends the caller into the refresh path.
        if (jwtToken.ValidTo < DateTime.UtcNow)
            return new ClaimsPrincipal(new ClaimsIdentity());

        var claims = jwtToken.Claims.ToList();
        var profileJson = await SecureStorage.GetAsync("user_profile");

        if (!string.IsNullOrWhiteSpace(profileJson))
        {
            var profile = profileJson.FromJsonString<UserProfileDto>();
            foreach (var role in profile.Roles)
            {
                // Roles already carried by the token are not added a second time.
                if (!claims.Any(c => c.Type == ClaimTypes.Role && c.Value == role.Name))
                {
                    claims.Add(new Claim(ClaimTypes.Role, role.Name));
                }
            }
        }

        // The non-empty authentication type "jwt" is what makes this identity count as
        // authenticated.
        return new ClaimsPrincipal(new ClaimsIdentity(claims, "jwt"));
    }
}
