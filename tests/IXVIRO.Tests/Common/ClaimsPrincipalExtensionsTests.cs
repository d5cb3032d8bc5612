/*
 * Checks that GetClaimValue finds a claim by type and converts its text to the requested type,
 * falling back to a default when the claim is missing or will not convert.
 */
using System.Security.Claims;
using IXVIRO.Common.Extensions;
using Xunit;

namespace IXVIRO.Tests.Common;

public class ClaimsPrincipalExtensionsTests
{
    /// <summary>
    /// The "jwt" authentication type makes the identity authenticated.
    /// </summary>
    static ClaimsPrincipal User(params Claim[] claims) => new(new ClaimsIdentity(claims, "jwt"));

    [Fact]
    public void GetClaimValue_converts_or_falls_back_to_default()
    {
        // Two "Level" claims are included to show which one wins.
        var user = User(new Claim("EmployeeNumber", "E-17"), new Claim("Level", "42"), new Claim("Level", "7"),
            new Claim("IsImpersonating", "True"), new Claim("Bad", "abc"));

        Assert.Equal("E-17", user.GetClaimValue<string>("EmployeeNumber"));
        Assert.Equal(42, user.GetClaimValue<int>("Level"));           // first claim of the type
        Assert.Equal(42, user.GetClaimValue<int?>("Level"));
        // The text "True" converts to a bool.
        Assert.True(user.GetClaimValue<bool>("IsImpersonating", false));
        Assert.Equal(5, user.GetClaimValue("Missing", 5));
        Assert.Equal(5, user.GetClaimValue("Bad", 5));                 // does not convert
        Assert.Null(user.GetClaimValue<string>("Missing"));
    }
}
