// Stand-in for the IXVIRO back end's Auth API: login, impersonation, user profile and token refresh.
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Common.Models.Request;
using IXVIRO.Common.Models.Result;
using static IxviroApi.IxviroApiServer;

namespace IxviroApi;

public static class AuthRoutes
{
    public static void MapAuthRoutes(this WebApplication app)
    {
        var auth = app.MapGroup("/api/v1/Auth");
        var secured = app.MapGroup("/api/v1/Auth").RequireUser();

        auth.MapPost("/Login", (LoginRequest req, Store store, Tokens tokens) =>
        {
            lock (store.Lock)
            {
                var user = store.FindUser(req.Username);
                if (user is null || user.Password != req.Password)
                    return Fail<AuthResult>("Invalid user name or password.");
                return SignIn(store, tokens, user, req.CompanyCode, impersonating: false);
            }
        });

        secured.MapPost("/Impersonate", (string username, string? companyCode, HttpContext ctx, Store store, Tokens tokens) =>
        {
            if (!ctx.User.IsInRole("SuperAdmin"))
                return Results.Json(Fail<AuthResult>("Only a SuperAdmin may impersonate."), statusCode: StatusCodes.Status403Forbidden);
            lock (store.Lock)
            {
                var user = store.FindUser(username);
                if (user is null)
                    return Results.Ok(Fail<AuthResult>($"User '{username}' not found."));
                return Results.Ok(SignIn(store, tokens, user, companyCode, impersonating: true));
            }
        });

        secured.MapGet("/GetUserProfile", (HttpContext ctx, Store store) =>
        {
            lock (store.Lock)
            {
                var user = store.FindUser(ctx.User.UserId());
                return user is null ? Fail<UserProfileDto>("User not found.") : Ok(store.Profile(user));
            }
        });

        // An unknown or expired refresh token is answered with 401; a used one is spent.
        auth.MapPost("/RefreshToken", (RefreshTokenRequest req, Store store, Tokens tokens) =>
        {
            lock (store.Lock)
            {
                if (req.RefreshToken is null || !store.RefreshTokens.Remove(req.RefreshToken, out var grant)
                    || grant.Expires < DateTimeOffset.UtcNow || store.FindUser(grant.UserId) is not { } user)
                    return Results.Json(Fail<TokenResult>("Invalid refresh token."), statusCode: StatusCodes.Status401Unauthorized);
                return Results.Ok(Ok(tokens.Issue(user, grant.CompanyCode, grant.IsImpersonating)));
            }
        });
    }

    /// <summary>
    /// Tokens for the user in the requested company (must be one of theirs) or in their first company.
    /// </summary>
    private static IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<AuthResult> SignIn(
        Store store, Tokens tokens, UserRecord user, string? companyCode, bool impersonating)
    {
        var company = string.IsNullOrWhiteSpace(companyCode)
            ? user.Companies.FirstOrDefault()
            : user.Companies.FirstOrDefault(c => c.Equals(companyCode, StringComparison.OrdinalIgnoreCase));
        if (company is null)
            return Fail<AuthResult>($"User '{user.UserName}' has no access to company '{companyCode}'.");
        return Ok(new AuthResult
        {
            UserProfile = store.Profile(user),
            Tokens = tokens.Issue(user, company, impersonating),
            Message = impersonating ? $"Impersonating {user.UserName}." : "Login successful."
        });
    }
}
