namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// Base of the read and update shapes of a user profile.
    /// </summary>
    public class UserProfileBaseDto
    {
    }
}
