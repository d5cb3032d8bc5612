/*
 * Forgot-password request whose Username must be present and email-shaped.
 */
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
	public class ForgotPasswordDto
	{
		[Required]
		[EmailAddress]
		public string Username { get; set; } = null!;
	}

	
}
