/*
 * Flattens one user's customer division grant together with its customer and customer account. The
 * division and the account each carry their own active flag, so either may be inactive on its own,
 * and the account number is nullable. UserProfileDto lists these as Divisions.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
    public class UserCustomerDivisionDto
    {
        public Guid Id { get; set; }
        public Guid UserId { get; set; }
        public int CompanyNumber { get; set; }

        public Guid CustomerDivisionId { get; set; }
        public string CustomerDivisionName { get; set; } = null!;
        public string CustomerDivisionCode { get; set; } = null!;
        public bool CustomerDivisionIsActive { get; set; }

        public Guid CustomerId { get; set; }
        public string CustomerName { get; set; } = null!;

        public Guid CustomerAccountId { get; set; }
        public string CustomerAccountName { get; set; } = null!;
        public long? CustomerAccountNumber { get; set; }
        public bool CustomerAccountIsActive { get; set; }
    }
}
