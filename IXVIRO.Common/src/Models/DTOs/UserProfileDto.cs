using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// Read shape of a user profile: each list holds full joined rows. The update shape instead
    /// takes bare ids and replaces the whole set.
    /// </summary>
    public class UserProfileDto : UserProfileBaseDto
    {
        /// <summary>
        /// Companies this user is allowed to see (CompanyUser rows).
        /// </summary>
        public List<UserCompanyDto> Companies { get; set; } = new();

        /// <summary>
        /// Customer divisions granted to this user (UserDivision rows).
        /// </summary>
        public List<UserCustomerDivisionDto> Divisions { get; set; } = new();

        /// <summary>
        /// Roles assigned directly to this user (UserRole rows).
        /// </summary>
        public List<UserRoleDto> Roles { get; set; } = new();

        /// <summary>
        /// Stores explicitly granted to this user (UserStore rows).
        /// </summary>
        public List<UserStoreDto> Stores { get; set; } = new();

        /// <summary>
        /// Store‐groups explicitly granted to this user (UserStoreGroup rows).
        /// </summary>
        public List<UserStoreGroupDto> StoreGroups { get; set; } = new();
        /// <summary>
        /// Lists default to empty, so an unset list means no grants rather than null.
        /// </summary>
        public List<UserProfilePreferenceDto> Preferences { get; set; } = new();
    }
}
