using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// Each list replaces the whole current set, so an empty list removes every grant of that kind.
    /// </summary>
    public class UserProfileUpdateDto : UserProfileBaseDto
    {
        /// <summary>Exactly the companies to associate right now.</summary>
        public List<int> CompanyList { get; set; } = new();

        /// <summary>Exactly the division IDs to associate.</summary>
        public List<Guid> DivisionList { get; set; } = new();

        /// <summary>Exactly the role IDs to grant.</summary>
        public List<Guid> RoleList { get; set; } = new();

        /// <summary>Exactly the store IDs to grant.</summary>
        public List<Guid> StoreList { get; set; } = new();

        /// <summary>Exactly the store‐group IDs to grant.</summary>
        public List<Guid> StoreGroupList { get; set; } = new();
        public List<UserProfilePreferenceDto> Preferences { get; set; } = new();
    }
}
