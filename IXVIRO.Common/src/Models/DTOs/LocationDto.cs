namespace IXVIRO.Common.Models.DTOs
{
    /// <summary>
    /// Where a service event takes place; TypeName is what the technician sees.
    /// </summary>
    public class LocationDto
    {
        public string? TypeName { get; set; }
    }
}
