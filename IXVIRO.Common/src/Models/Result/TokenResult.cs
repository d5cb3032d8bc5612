/*
 * Holds an access token and refresh token pair, either possibly null.
 */
namespace IXVIRO.Common.Models.Result;

public class TokenResult
{
    public string? AccessToken { get; set; }
    public string? RefreshToken { get; set; }
}
