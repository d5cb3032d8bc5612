/*
 * Adds to the profile update payload a Password of 3 to 256 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
    public class UserProfileCreateDto : UserProfileUpdateDto
    {
        [StringLength(256, MinimumLength = 3)]
        public string Password { get; set; } = null!;
    }
}
