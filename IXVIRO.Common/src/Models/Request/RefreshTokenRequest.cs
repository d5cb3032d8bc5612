/*
 * Carries the current access token and refresh token for renewal.
 */
namespace IXVIRO.Common.Models.Request;

public class RefreshTokenRequest
{
    public string? AccessToken { get; set; }
    public string? RefreshToken { get; set; }

}
