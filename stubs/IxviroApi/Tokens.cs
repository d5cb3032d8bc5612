// Stand-in for the IXVIRO back end's token service: issues and checks the JWT access tokens and refresh tokens.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using IXVIRO.Common.Models.Result;
using Microsoft.IdentityModel.Tokens;

namespace IxviroApi;

public class Tokens(Store store, IConfiguration config)
{
    private readonly SymmetricSecurityKey _key = new(Encoding.UTF8.GetBytes(config["IxviroApi:JwtKey"]!));
    private readonly TimeSpan _accessLife = TimeSpan.FromMinutes(config.GetValue("IxviroApi:AccessTokenMinutes", 15.0));
    private readonly TimeSpan _refreshLife = TimeSpan.FromDays(config.GetValue("IxviroApi:RefreshTokenDays", 7.0));

    /// <summary>New access and refresh tokens for the user in the company. Call under the store's lock.</summary>
    public TokenResult Issue(UserRecord user, string companyCode, bool impersonating)
    {
        var claims = new List<Claim>
        {
            new(JwtRegisteredClaimNames.Sub, user.Id.ToString()),
            new("UserName", user.UserName),
            new("EmployeeNumber", user.EmployeeNumber),
            new("Name", user.FullName),
            new("CompanyCode", companyCode),
            new("IsImpersonating", impersonating ? "true" : "false"),
        };
        foreach (var role in user.Roles)
        {
            claims.Add(new Claim(ClaimTypes.Role, role));
            claims.Add(new Claim("role", role));
        }

        var handler = new JwtSecurityTokenHandler();
        handler.OutboundClaimTypeMap.Clear(); // keep the claim types exactly as written above
        var now = DateTime.UtcNow;
        var jwt = new JwtSecurityToken(
            issuer: "ixviro-stand-in",
            claims: claims,
            notBefore: now,
            expires: now + _accessLife,
            signingCredentials: new SigningCredentials(_key, SecurityAlgorithms.HmacSha256));

        var refresh = Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
        store.RefreshTokens[refresh] = new RefreshGrant(user.Id, companyCode, impersonating, DateTimeOffset.UtcNow + _refreshLife);
        return new TokenResult { AccessToken = handler.WriteToken(jwt), RefreshToken = refresh };
    }

    /// <summary>The bearer token's user when its signature and expiry are good, else null.</summary>
    public ClaimsPrincipal? Validate(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            return null;
        try
        {
            var handler = new JwtSecurityTokenHandler { MapInboundClaims = false };
            return handler.ValidateToken(header["Bearer ".Length..].Trim(), new TokenValidationParameters
            {
                IssuerSigningKey = _key,
                ValidIssuer = "ixviro-stand-in",
                ValidateAudience = false,
                ClockSkew = TimeSpan.Zero,
                RoleClaimType = "role",
                NameClaimType = "UserName",
            }, out _);
        }
        catch (Exception ex) when (ex is SecurityTokenException or ArgumentException)
        {
            return null;
        }
    }
}
