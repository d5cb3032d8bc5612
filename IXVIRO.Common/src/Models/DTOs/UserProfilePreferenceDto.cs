/*
 * A user's chosen preference value, repeated with its type code and text; both profile payloads
 * list these.
 */
using System;

namespace IXVIRO.Common.Models.DTOs
{
    public class UserProfilePreferenceDto
    {   
        public Guid Id { get; set; }

        public Guid UserId { get; set; }
        public Guid UserPreferenceTypeValueId { get; set; }
        public string UserPreferenceTypeCode { get; set; } = null!;
        public string Value { get; set; } = null!;
    }
}
