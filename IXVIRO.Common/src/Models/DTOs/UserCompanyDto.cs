/*
 * Links a user to a company, naming it by Guid and by number, with an optional name and code; a
 * new instance starts active.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
    public class UserCompanyDto
    {
        public Guid      Id            { get; set; }
        public Guid      UserId        { get; set; }
        public Guid      CompanyId     { get; set; }
        public int       CompanyNumber { get; set; }
        public string?   CompanyName   { get; set; }
        public string?   CompanyCode   { get; set; }
        public bool      IsActive      { get; set; } = true;
        /// <summary>
        /// Audit values stay null until set.
        /// </summary>
        public Guid?     UpdateUserId  { get; set; }
        public DateTimeOffset? UpdateDate { get; set; }
    }
}
