// Stand-in for the IXVIRO back end's database: the in-memory data, seeded at start from seed.json.
using System.Text.Json;
using IXVIRO.Common.Models.DTOs;

namespace IxviroApi;

public class CompanyRecord
{
    public Guid Id { get; set; }
    public int Number { get; set; }
    public string Code { get; set; } = "";
    public string Name { get; set; } = "";
}

public class RoleRecord
{
    public Guid Id { get; set; }
    public string Name { get; set; } = "";
}

public class UserRecord
{
    public Guid Id { get; set; }
    public string UserName { get; set; } = "";
    public string Password { get; set; } = "";
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public string EmployeeNumber { get; set; } = "";
    public long? Phone { get; set; }
    public List<string> Companies { get; set; } = new();
    public List<string> Roles { get; set; } = new();
    public string FullName => $"{FirstName} {LastName}";
}

public class SecretRecord
{
    public string Name { get; set; } = "";
    public string SecretString { get; set; } = "";
    public string VersionId { get; set; } = "";
}

/// <summary>
/// A service event: the technician's view of it (what the detail route returns) plus the fields
/// only the summary list shows.
/// </summary>
public class ServiceEventRecord : TechnicianServiceEventDto
{
    public string TechnicianNumber { get; set; } = "";
    public Guid? CustomerId { get; set; }
    public int? StoreNumber { get; set; }
    public string? ContactName { get; set; }
    public long? ContactPhone { get; set; }
    public string? DriverName { get; set; }
    public long? DriverPhone { get; set; }
    public string? LocationAddress { get; set; }
    public string? LocationTypeCode { get; set; }
    public string ServiceEventOriginationTypeCode { get; set; } = "CALL";
    public bool IsImportantCustomerNotes { get; set; }
    public byte PriorityLevel { get; set; }
    public DateTimeOffset? StatusUpdateDate { get; set; }
}

public class MobileVersion
{
    public string Version { get; set; } = "1.0.0";
    public bool ForceUpdate { get; set; }
}

public class SeedData
{
    public MobileVersion MobileVersion { get; set; } = new();
    public List<CompanyRecord> Companies { get; set; } = new();
    public List<RoleRecord> Roles { get; set; } = new();
    public List<UserRecord> Users { get; set; } = new();
    public Dictionary<string, string> StatusTypes { get; set; } = new();
    public List<AttachmentTypeDto> AttachmentTypes { get; set; } = new();
    public List<ProblemCauseDto> ProblemCauses { get; set; } = new();
    public List<ProblemWorkDto> ProblemWorks { get; set; } = new();
    public List<ProblemPartDispositionDto> ProblemPartDispositions { get; set; } = new();
    public List<ProblemDamageDto> ProblemDamages { get; set; } = new();
    public List<ProblemStatusPositionDto> ProblemPositions { get; set; } = new();
    public List<ServiceEventRecord> ServiceEvents { get; set; } = new();
    public List<SecretRecord> Secrets { get; set; } = new();
}

public record LegacyLocation(string EntityId, double Latitude, double Longitude, DateTimeOffset Received);
public record ErrorLogEntry(string? Message, DateTimeOffset Received);
public record RefreshGrant(Guid UserId, string CompanyCode, bool IsImpersonating, DateTimeOffset Expires);

/// <summary>
/// Everything the stand-in knows. Callers take <see cref="Lock"/> around reads and writes.
/// </summary>
public class Store
{
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);

    public object Lock { get; } = new();
    public SeedData Data { get; }
    public string DataFolder { get; }
    public string FilesFolder => Path.Combine(DataFolder, "files");
    public string LogsFolder => Path.Combine(DataFolder, "logs");

    public List<LegacyLocation> LegacyLocations { get; } = new();
    public List<ErrorLogEntry> ErrorLogs { get; } = new();
    public Dictionary<string, RefreshGrant> RefreshTokens { get; } = new();
    public Dictionary<string, (Guid UserId, string CompanyCode)> PortalSessions { get; } = new();

    public Store(string seedFile, string dataFolder)
    {
        Data = JsonSerializer.Deserialize<SeedData>(File.ReadAllText(seedFile), Json)
               ?? throw new InvalidOperationException($"Empty seed file {seedFile}");
        DataFolder = dataFolder;
        Directory.CreateDirectory(FilesFolder);
        Directory.CreateDirectory(LogsFolder);
    }

    public UserRecord? FindUser(string? userName) =>
        Data.Users.FirstOrDefault(u => string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase));

    public UserRecord? FindUser(Guid id) => Data.Users.FirstOrDefault(u => u.Id == id);

    public CompanyRecord? FindCompany(string? code) =>
        Data.Companies.FirstOrDefault(c => string.Equals(c.Code, code, StringComparison.OrdinalIgnoreCase));

    public ServiceEventRecord? FindEvent(Guid id) => Data.ServiceEvents.FirstOrDefault(e => e.ServiceEventId == id);

    public ServiceEventRecord? FindEventOfProblem(Guid problemId) =>
        Data.ServiceEvents.FirstOrDefault(e => e.Problems?.Any(p => p.Id == problemId) == true);

    public UserProfileDto Profile(UserRecord u) => new()
    {
        Companies = u.Companies.Select(FindCompany).OfType<CompanyRecord>().Select(c => new UserCompanyDto
        {
            Id = Guid.NewGuid(), UserId = u.Id, CompanyId = c.Id, CompanyNumber = c.Number,
            CompanyName = c.Name, CompanyCode = c.Code, IsActive = true
        }).ToList(),
        Roles = u.Roles.Select(r => new UserRoleDto
        {
            UserId = u.Id,
            Name = r,
            Id = Data.Roles.FirstOrDefault(x => x.Name == r)?.Id ?? Guid.Empty
        }).ToList()
    };

    public ServiceEventSummaryDto Summary(ServiceEventRecord e)
    {
        var tech = Data.Users.FirstOrDefault(u => u.EmployeeNumber == e.TechnicianNumber);
        return new ServiceEventSummaryDto
        {
            ServiceEventId = e.ServiceEventId,
            ServiceEventNumber = e.ServiceEventNumber,
            CompanyNumber = FindCompany(e.CompanyCode)?.Number ?? 0,
            CompanyCode = e.CompanyCode ?? "",
            StoreNumber = e.StoreNumber,
            ContactName = e.ContactName,
            ContactPhone = e.ContactPhone,
            CustomerName = e.CustomerProfile?.Name,
            CustomerNumber = e.CustomerProfile?.CustomerNumber,
            CustomerId = e.CustomerId,
            CreateDataSourceCode = e.CreateDataSourceCode ?? "",
            StatusCode = e.StatusTypeCode ?? "",
            StatusName = e.StatusTypeName ?? "",
            ServiceEventStatusTypeCode = e.StatusTypeCode ?? "",
            StatusUpdateDate = e.StatusUpdateDate,
            UnitNumber = e.Unit?.UnitNumber ?? "",
            DriverName = e.DriverName,
            DriverPhone = e.DriverPhone,
            CreateDate = e.CreateDate,
            UpdateDate = e.UpdateDate,
            InvoiceNumber = e.InvoiceNumber == 0 ? null : e.InvoiceNumber,
            TechnicianName = tech?.FullName,
            TechnicianPhone = tech?.Phone,
            TechnicianId = tech?.Id,
            ServiceEventOriginationTypeCode = e.ServiceEventOriginationTypeCode,
            IsImportantCustomerNotes = e.IsImportantCustomerNotes,
            PriorityLevel = e.PriorityLevel,
            IsVoid = !e.IsActive,
            EstimatedTimeArrival = e.EstimatedTimeArrival,
            ScheduledDateTime = e.ScheduledDateTime,
            LocationTypeCode = e.LocationTypeCode,
            LocationAddress = e.LocationAddress
        };
    }

    /// <summary>Saves bytes under the data folder and returns the stored file's name.</summary>
    public string SaveFile(byte[] bytes, string? originalName)
    {
        var ext = Path.GetExtension(originalName ?? "");
        if (ext.Length > 10 || ext.Any(ch => !char.IsLetterOrDigit(ch) && ch != '.')) ext = "";
        var name = Guid.NewGuid().ToString("N") + ext.ToLowerInvariant();
        File.WriteAllBytes(Path.Combine(FilesFolder, name), bytes);
        return name;
    }
}
