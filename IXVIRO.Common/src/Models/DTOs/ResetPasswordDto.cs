/*
 * Password reset request; all three fields are required, Username must be email-shaped and
 * NewPassword 8 to 100 characters, so 7 fails.
 */
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
    public class ResetPasswordDto
    {
        [Required]
        [EmailAddress]
        public string Username { get; set; } = null!;

        [Required]
        [StringLength(100, MinimumLength = 8)]
        public string NewPassword { get; set; } = null!;

        [Required]
        public string Token { get; set; } = null!; // Token sent via email
    }
}
