// Stand-in for the IXVIRO back end's field-service API: service events, technician details, problems and attachments.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using IXVIRO.Common.Models.DTOs;
using Microsoft.AspNetCore.StaticFiles;
using static IxviroApi.IxviroApiServer;

namespace IxviroApi;

public static class EventRoutes
{
    public static void MapEventRoutes(this WebApplication app)
    {
        var api = app.MapGroup("/api/v1").RequireUser();

        api.MapGet("/ServiceEvent/ServiceEventSummaryList", (string technicianNumber, string companyCode, Store store) =>
        {
            lock (store.Lock)
                return Ok(store.Data.ServiceEvents
                    .Where(e => e.TechnicianNumber == technicianNumber
                                && string.Equals(e.CompanyCode, companyCode, StringComparison.OrdinalIgnoreCase))
                    .OrderBy(e => e.ScheduledDateTime)
                    .Select(store.Summary).ToList());
        });

        api.MapGet("/Technician/TechnicianEventDetail", (Guid serviceEventId, Store store) =>
        {
            lock (store.Lock)
                return store.FindEvent(serviceEventId) is { } e
                    ? Ok(Copy<TechnicianServiceEventDto>(e))
                    : Fail<TechnicianServiceEventDto>($"Service event {serviceEventId} not found.");
        });

        api.MapPut("/ServiceEvent/ServiceEventStatusUpdate", (Guid serviceEventId, string serviceEventStatusTypeCode, HttpContext ctx, Store store) =>
        {
            lock (store.Lock)
            {
                if (store.FindEvent(serviceEventId) is not { } e)
                    return Fail<bool>($"Service event {serviceEventId} not found.");
                if (!store.Data.StatusTypes.TryGetValue(serviceEventStatusTypeCode, out var name))
                    return Fail<bool>($"Unknown status code '{serviceEventStatusTypeCode}'.");
                e.StatusTypeCode = serviceEventStatusTypeCode;
                e.StatusTypeName = name;
                e.StatusUpdateDate = e.UpdateDate = DateTimeOffset.UtcNow;
                e.UpdateUserId = ctx.User.UserId();
                return Ok(true);
            }
        });

        api.MapPost("/ServiceEvent/ServiceEventSignature", (SignatureCreateDto dto, HttpRequest req, Store store) =>
        {
            byte[] bytes;
            try { bytes = Convert.FromBase64String(dto.FileBase64 ?? ""); }
            catch (FormatException) { return Fail<SignatureDto>("FileBase64 is not valid base64."); }
            if (bytes.Length == 0)
                return Fail<SignatureDto>("The signature image is empty.");
            lock (store.Lock)
            {
                if (store.FindEvent(dto.ServiceEventId) is not { } e)
                    return Fail<SignatureDto>($"Service event {dto.ServiceEventId} not found.");
                var file = store.SaveFile(bytes, bytes is [0x89, 0x50, 0x4E, 0x47, ..] ? ".png" : bytes is [0xFF, 0xD8, ..] ? ".jpg" : ".bin");
                var url = $"{req.BaseUrl()}/files/{file}";
                var signature = new SignatureDto
                {
                    Id = Guid.NewGuid(), FileName = file, Url = url, PrintedName = dto.PrintedName, DateSigned = DateTimeOffset.UtcNow
                };
                e.Signature = signature;
                AddAttachment(e, new AttachmentDto { Id = Guid.NewGuid(), TypeCode = "SIGN", Url = url, ThumbnailUrl = url, CreateDate = signature.DateSigned });
                return Ok(signature);
            }
        });

        api.MapGet("/Attachment/AttachmentTypeList", (Store store) => { lock (store.Lock) return Ok(store.Data.AttachmentTypes.ToList()); });

        // Multipart form of PhotoUploadService.UploadAttachmentAsync: ServiceEventId, AttachmentTypeId,
        // IsApproved, FileName, ThumbnailFileName and the files File and ThumbnailFile.
        api.MapPost("/Attachment", async (HttpRequest req, Store store) =>
        {
            if (!req.HasFormContentType)
                return Fail<AttachmentDto>("Expected a multipart form.");
            var form = await req.ReadFormAsync();
            if (!Guid.TryParse(form["ServiceEventId"], out var eventId) || !Guid.TryParse(form["AttachmentTypeId"], out var typeId))
                return Fail<AttachmentDto>("ServiceEventId and AttachmentTypeId are required.");
            var file = form.Files.GetFile("File");
            if (file is null || file.Length == 0)
                return Fail<AttachmentDto>("No file in the form field 'File'.");
            var thumb = form.Files.GetFile("ThumbnailFile");
            var fileBytes = await ReadAll(file);
            var thumbBytes = thumb is null ? null : await ReadAll(thumb);

            lock (store.Lock)
            {
                if (store.FindEvent(eventId) is not { } e)
                    return Fail<AttachmentDto>($"Service event {eventId} not found.");
                if (store.Data.AttachmentTypes.FirstOrDefault(t => t.Id == typeId) is not { } type)
                    return Fail<AttachmentDto>($"Attachment type {typeId} not found.");
                var url = $"{req.BaseUrl()}/files/{store.SaveFile(fileBytes, form["FileName"].FirstOrDefault() ?? file.FileName)}";
                var thumbUrl = thumbBytes is null ? url
                    : $"{req.BaseUrl()}/files/{store.SaveFile(thumbBytes, form["ThumbnailFileName"].FirstOrDefault() ?? thumb!.FileName)}";
                var attachment = new AttachmentDto
                {
                    Id = Guid.NewGuid(), TypeCode = type.Code, Url = url, ThumbnailUrl = thumbUrl, CreateDate = DateTimeOffset.UtcNow
                };
                AddAttachment(e, attachment);
                return Ok(attachment);
            }
        });

        api.MapGet("/Problem/ProblemCauseList", (Store store) => { lock (store.Lock) return Ok(store.Data.ProblemCauses.ToList()); });
        api.MapGet("/Problem/ProblemWorkList", (Store store) => { lock (store.Lock) return Ok(store.Data.ProblemWorks.ToList()); });
        api.MapGet("/Problem/ProblemPartDispositionList", (Store store) => { lock (store.Lock) return Ok(store.Data.ProblemPartDispositions.ToList()); });
        api.MapGet("/Problem/ProblemDamageList", (Store store) => { lock (store.Lock) return Ok(store.Data.ProblemDamages.ToList()); });

        // Each filter applies only when given; positions without a unit type or customer fit any.
        api.MapGet("/Problem/ProblemPositionList", (string? problemTypeCode, string? unitTypeCode, Guid? customerId, Store store) =>
        {
            lock (store.Lock)
                return Ok(store.Data.ProblemPositions
                    .Where(p => string.IsNullOrEmpty(problemTypeCode) || string.Equals(p.ProblemStatusCode, problemTypeCode, StringComparison.OrdinalIgnoreCase))
                    .Where(p => string.IsNullOrEmpty(unitTypeCode) || p.UnitTypeCode is null || string.Equals(p.UnitTypeCode, unitTypeCode, StringComparison.OrdinalIgnoreCase))
                    .Where(p => customerId is null || p.CustomerId is null || p.CustomerId == customerId)
                    .OrderBy(p => p.Sort).ToList());
        });

        api.MapPost("/Technician/CreateRepairDetail", (RepairDetailDto dto, HttpContext ctx, Store store) =>
        {
            lock (store.Lock)
            {
                if (store.FindEvent(dto.ServiceEventId) is not { } e)
                    return Fail<RepairDetailDto>($"Service event {dto.ServiceEventId} not found.");
                dto.Id = e.RepairDetail?.Id ?? Guid.NewGuid();
                Stamp(dto, ctx);
                e.RepairDetail = dto;
                return Ok(dto);
            }
        });

        api.MapPut("/Technician/UpdateRepairDetail", (RepairDetailDto dto, HttpContext ctx, Store store) =>
        {
            lock (store.Lock)
            {
                var e = store.Data.ServiceEvents.FirstOrDefault(x => x.RepairDetail is { } r && (r.Id == dto.Id || x.ServiceEventId == dto.ServiceEventId && dto.Id == Guid.Empty));
                if (e is null)
                    return Fail<bool>("Repair detail not found.");
                dto.Id = e.RepairDetail!.Id;
                dto.ServiceEventId = e.ServiceEventId;
                Stamp(dto, ctx);
                e.RepairDetail = dto;
                return Ok(true);
            }
        });

        api.MapPost("/Technician/CreateProblemTechnicianDetail", (ProblemTechnicianDetailDto dto, HttpContext ctx, Store store) =>
        {
            lock (store.Lock)
            {
                if (store.FindEventOfProblem(dto.ProblemId) is not { } e)
                    return Fail<ProblemTechnicianDetailDto>($"Problem {dto.ProblemId} not found.");
                var existing = e.ProblemTechnicianDetail?.FirstOrDefault(d => d.ProblemId == dto.ProblemId);
                dto.Id = existing?.Id ?? Guid.NewGuid();
                dto.UpdateDate = DateTimeOffset.UtcNow;
                dto.UpdateUserId = ctx.User.UserId();
                e.ProblemTechnicianDetail = (e.ProblemTechnicianDetail ?? []).Where(d => d.ProblemId != dto.ProblemId).Append(dto).ToList();
                return Ok(dto);
            }
        });

        api.MapPut("/Technician/UpdateProblemTechnicianDetail", (ProblemTechnicianDetailDto dto, HttpContext ctx, Store store) =>
        {
            lock (store.Lock)
            {
                var e = store.FindEventOfProblem(dto.ProblemId);
                var existing = e?.ProblemTechnicianDetail?.FirstOrDefault(d => d.ProblemId == dto.ProblemId);
                if (e is null || existing is null)
                    return Fail<bool>($"No technician detail for problem {dto.ProblemId}.");
                dto.Id = existing.Id;
                dto.UpdateDate = DateTimeOffset.UtcNow;
                dto.UpdateUserId = ctx.User.UserId();
                e.ProblemTechnicianDetail = e.ProblemTechnicianDetail!.Select(d => d.ProblemId == dto.ProblemId ? dto : d).ToList();
                return Ok(true);
            }
        });

        api.MapPatch("/Problem", async (Guid id, HttpRequest req, HttpContext ctx, Store store) =>
        {
            JsonArray? ops;
            try { ops = (await JsonNode.ParseAsync(req.Body)) as JsonArray; }
            catch (JsonException) { ops = null; }
            if (ops is null)
                return Fail<bool>("The body must be a JSON Patch document (an array of operations).");
            lock (store.Lock)
            {
                if (store.FindEventOfProblem(id) is not { } e)
                    return Fail<bool>($"Problem {id} not found.");
                var original = e.Problems!.First(p => p.Id == id);
                var patched = Copy(original);
                var error = ProblemPatch.Apply(patched, ops, store);
                if (error is not null)
                    return Fail<bool>(error);
                patched.UpdateDate = DateTimeOffset.UtcNow;
                patched.UpdateUserId = ctx.User.UserId();
                e.Problems = e.Problems!.Select(p => p.Id == id ? patched : p).ToList();
                return Ok(true);
            }
        });

        // Uploaded photos and signatures, served back by the URL given in their AttachmentDto.
        app.MapGet("/files/{name}", (string name, Store store) =>
        {
            var path = Path.Combine(store.FilesFolder, Path.GetFileName(name));
            if (!File.Exists(path))
                return Results.NotFound();
            if (!new FileExtensionContentTypeProvider().TryGetContentType(path, out var type))
                type = "application/octet-stream";
            return Results.File(path, type);
        });
    }

    private static void AddAttachment(ServiceEventRecord e, AttachmentDto a) =>
        e.Attachments = (e.Attachments ?? []).Append(a).ToList();

    private static void Stamp(RepairDetailDto dto, HttpContext ctx)
    {
        dto.UpdateDate = DateTimeOffset.UtcNow;
        dto.UpdateUserId = ctx.User.UserId();
    }

    private static async Task<byte[]> ReadAll(IFormFile file)
    {
        using var ms = new MemoryStream();
        await file.CopyToAsync(ms);
        return ms.ToArray();
    }
}

/// <summary>
/// Applies a JSON Patch document's "replace", "add" and "remove" operations on top-level paths to
/// a stored problem. Paths may name a ProblemDto property (/PartDispositionId) or the matching
/// ProblemPatchDto one (/ProblemPartDispositionId); a changed lookup id refreshes its name and code.
/// </summary>
public static class ProblemPatch
{
    private static readonly Dictionary<string, string> PatchNames = new(StringComparer.OrdinalIgnoreCase)
    {
        ["ProblemCauseId"] = nameof(ProblemDto.CauseId),
        ["ProblemWorkId"] = nameof(ProblemDto.WorkId),
        ["ProblemPartDispositionId"] = nameof(ProblemDto.PartDispositionId),
        ["ProblemPositionId"] = nameof(ProblemDto.PositionId),
        ["ProblemStatusId"] = nameof(ProblemDto.StatusId),
    };

    private static readonly HashSet<string> ReadOnly = new(StringComparer.OrdinalIgnoreCase)
        { nameof(ProblemDto.Id), nameof(ProblemDto.ServiceEventId) };

    /// <summary>Null on success, else what was wrong (the problem may then be half changed: pass a copy).</summary>
    public static string? Apply(ProblemDto problem, JsonArray ops, Store store)
    {
        foreach (var node in ops)
        {
            if (node is not JsonObject op)
                return "Each operation must be an object.";
            var kind = Get(op, "op")?.GetValue<string>()?.ToLowerInvariant();
            var path = Get(op, "path")?.GetValue<string>() ?? "";
            var name = path.TrimStart('/');
            if (name.Length == 0 || name.Contains('/'))
                return $"Unsupported path '{path}'.";
            if (PatchNames.TryGetValue(name, out var mapped))
                name = mapped;
            var prop = typeof(ProblemDto).GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (prop is null || ReadOnly.Contains(prop.Name))
                return $"Unknown or read-only path '{path}'.";

            object? value;
            switch (kind)
            {
                case "replace":
                case "add":
                    try { value = Get(op, "value")?.Deserialize(prop.PropertyType, Store.Json); }
                    catch (Exception ex) when (ex is JsonException or FormatException or InvalidOperationException)
                    { return $"Bad value for '{path}': {ex.Message}"; }
                    if (value is null && prop.PropertyType.IsValueType && Nullable.GetUnderlyingType(prop.PropertyType) is null)
                        return $"'{path}' cannot be null.";
                    break;
                case "remove":
                    value = prop.PropertyType.IsValueType && Nullable.GetUnderlyingType(prop.PropertyType) is null
                        ? Activator.CreateInstance(prop.PropertyType) : null;
                    break;
                default:
                    return $"Unsupported operation '{kind}'.";
            }
            prop.SetValue(problem, value);
        }

        return Describe(problem, store);
    }

    private static JsonNode? Get(JsonObject o, string name) =>
        o.FirstOrDefault(kv => kv.Key.Equals(name, StringComparison.OrdinalIgnoreCase)).Value;

    /// <summary>
    /// Copies the names, codes and values of the problem's cause, work and position, and its
    /// disposition's name; an id that is in no lookup list is an error.
    /// </summary>
    private static string? Describe(ProblemDto p, Store store)
    {
        var cause = store.Data.ProblemCauses.FirstOrDefault(x => x.Id == p.CauseId);
        var work = store.Data.ProblemWorks.FirstOrDefault(x => x.Id == p.WorkId);
        var disposition = store.Data.ProblemPartDispositions.FirstOrDefault(x => x.Id == p.PartDispositionId);
        var position = store.Data.ProblemPositions.FirstOrDefault(x => x.Id == p.PositionId);
        if (p.CauseId is { } c && cause is null) return $"Unknown cause {c}.";
        if (p.WorkId is { } w && work is null) return $"Unknown work {w}.";
        if (p.PartDispositionId is { } d && disposition is null) return $"Unknown part disposition {d}.";
        if (p.PositionId is { } pos && pos != Guid.Empty && position is null) return $"Unknown position {pos}.";
        (p.CauseName, p.CauseCode, p.CauseValue) = (cause?.Name, cause?.Code, cause?.Value);
        (p.WorkName, p.WorkCode, p.WorkValue) = (work?.Name, work?.Code, work?.Value);
        p.PartDispositionName = disposition?.Name!;
        (p.PositionName, p.PositionCode, p.PositionValue) = (position?.Name, position?.Code, position?.Value);
        return null;
    }
}
