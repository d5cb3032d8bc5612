/*
 * Pairs a refresh token string with the moment it expires.
 */
using System;
namespace IXVIRO.Common.Models.DTOs;

public class RefreshTokenDto
{
    public string Token { get; set; } = default!;
    public DateTime Expiry { get; set; }
}
