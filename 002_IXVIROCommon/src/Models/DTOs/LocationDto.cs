using System;

namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// Where a service event takes place; TypeName is what the technician sees.
    /// </summary>
    public class LocationDto
    {
        public Guid Id { get; set; }
        public string? Name { get; set; }
        public string? TypeCode { get; set; }
        public string? TypeName { get; set; }
    }
}
