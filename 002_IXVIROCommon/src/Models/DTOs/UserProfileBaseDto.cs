using System;

namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// Fields shared by the read and update shapes of a user profile.
    /// </summary>
    public class UserProfileBaseDto
    {
        public Guid Id { get; set; }
        public string? UserName { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? EmployeeNumber { get; set; }
    }
}
