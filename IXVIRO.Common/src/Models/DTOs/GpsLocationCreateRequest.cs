/*
 * Carries coordinates for one entity; the role type code defaults to "SE" unless set.
 */
namespace IXVIRO.Common.Models.DTOs;

public class GpsLocationCreateRequest
{
    public Guid EntityId { get; set; }
    public string EntityRoleTypeCode { get; set; } = "SE";
    public double Latitude { get; set; }
    public double Longitude { get; set; }
    public string? DataSourceCode { get; set; }
}
