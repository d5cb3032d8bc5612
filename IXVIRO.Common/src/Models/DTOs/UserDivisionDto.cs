/*
 * Like UserCustomerDivisionDto but without the customer fields, and with the division name,
 * division code and account name declared nullable; the account number may also be null.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
    public class UserDivisionDto
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }

        public int CompanyNumber { get; set; }

        public Guid CustomerDivisionId { get; set; }
        public string? CustomerDivisionName { get; set; } = null!;
        public string? CustomerDivisionCode { get; set; } = null!;
        /// <summary>
        /// Division and account active flags are kept separately.
        /// </summary>
        public bool CustomerDivisionIsActive { get; set; }

        public Guid CustomerAccountId { get; set; }
        public string? CustomerAccountName { get; set; } = null!;
        public long? CustomerAccountNumber { get; set; }
        public bool CustomerAccountIsActive { get; set; }
    }
}
