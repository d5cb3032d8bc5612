/*
 * Grants a user a store group by Id; new instances start active and audit fields stay null until
 * filled.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
	public class UserStoreGroupDto
	{
		public Guid     Id           { get; set; }
		public Guid     UserId       { get; set; }
		public Guid     StoreGroupId { get; set; }
		public bool     IsActive     { get; set; } = true;
		public Guid?    UpdateUserId { get; set; }
		public DateTimeOffset? UpdateDate   { get; set; }
	}
}
