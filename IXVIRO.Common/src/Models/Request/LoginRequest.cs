/*
 * Carries the username, password and company code submitted for login.
 */
namespace IXVIRO.Common.Models.Request;

public class LoginRequest
{
    public string? Username { get; set; }
    public string? Password { get; set; }
    public string? CompanyCode { get; set; }
}
