/*
 * Ties a UserId to a role Id with an optional Name.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace IXVIRO.Common.Models.DTOs
{
	public class UserRoleDto
	{
		public Guid UserId { get; set; }

		public Guid Id { get; set; }

		public string? Name { get; set; }

	}
}
