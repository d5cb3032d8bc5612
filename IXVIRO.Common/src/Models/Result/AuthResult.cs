/*
 * Authentication outcome holding a profile that starts empty, optional tokens and a message.
 */
using IXVIRO.Common.Models.DTOs;

namespace IXVIRO.Common.Models.Result;

public class AuthResult
{
    public UserProfileDto UserProfile { get; set; } = new UserProfileDto();
    public TokenResult? Tokens { get; set; }
    public string? Message { get; set; }
}
