/*
 * Email plus confirmation code, both required; the code must hold 6 to 20 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
	public class UserConfirmRegistrationDto
	{
		[Required]
		public string Email { get; set; } = null!;

		[Required]
		[StringLength(20, MinimumLength = 6)]
		public string ConfirmationCode { get; set; } = null!;
	}

	
}
