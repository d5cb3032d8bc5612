/*
 * Grants a user one store, carrying the store's Guid, name and number; new instances start active,
 * and audit fields stay null until set.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
	public class UserStoreDto
	{
		public Guid     Id          { get; set; }
		public Guid     UserId      { get; set; }
		
		public Guid     StoreId     { get; set; }
		public string?   StoreName   { get; set; }

		public int		StoreNumber	{ get; set; }


		public bool     IsActive    { get; set; } = true;
		public Guid?    UpdateUserId{ get; set; }
		public DateTimeOffset? UpdateDate { get; set; }
	}
}
