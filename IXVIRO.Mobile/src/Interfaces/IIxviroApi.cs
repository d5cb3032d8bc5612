/*
 * Declares the remote IXVIRO HTTP API as a Refit interface; Refit builds the client from these
 * attributes, so each verb and route string must match the server. It covers login, impersonation,
 * token refresh and user profile, attachments, GPS records, service events with status and
 * signatures, repair and technician details, and problem lookup lists. On GET calls, parameters
 * that are not part of the route are sent as query-string values.
 */
using Refit;
using IXVIRO.Common.Models;
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Common.Models.DTOs.Response;
using IXVIRO.Common.Models.Request;
using IXVIRO.Common.Models.Result;
using System.Net.Http;
using System.Threading.Tasks;

namespace IXVIRO.Mobile.Interfaces;

public interface IIxviroApi
{
    #region Auth

    /// <summary>
    /// Every response except the config list is wrapped in IxviroApiResponse, so callers unwrap
    /// the payload before use.
    /// </summary>
    [Post("/api/v1/Auth/Login")]
    Task<IxviroApiResponse<AuthResult>> LoginAsync([Body] LoginRequest req);

    #endregion

    /// <summary>
    /// Both the task result and the wrapper inside it are nullable, so callers check for null
    /// before unwrapping.
    /// </summary>
    [Get("/api/v1/Attachment/AttachmentTypeList")]
    Task<IxviroApiResponse<IEnumerable<AttachmentTypeDto>>?> AttachmentTypeListAsync();

    [Post("/api/v1/Attachment")]
    Task<IxviroApiResponse<AttachmentDto>> AttachmentCreateAsync(MultipartFormDataContent entity);

    [Post("/api/v1/Auth/Impersonate")]
    Task<IxviroApiResponse<AuthResult>> ImpersonateUserAsync(string username, string companyCode);

    [Get("/api/v1/Auth/GetUserProfile")]
    Task<IxviroApiResponse<UserProfileDto>> GetUserProfileAsync();

    /// <summary>
    /// Takes both current tokens in the body and returns a TokenResult rather than a full
    /// AuthResult.
    /// </summary>
    [Post("/api/v1/Auth/RefreshToken")]
    Task<IxviroApiResponse<TokenResult>> RefreshTokenAsync([Body] RefreshTokenRequest tokens);

    /// <summary>
    /// This endpoint returns a bare, nullable list rather than a IxviroApiResponse wrapper.
    /// </summary>
    [Get("/api/v1/Admin/AppAreaConfig")]
    Task<IEnumerable<ConfigDto>?> GetConfigAsync(string code);

    #region GPS

    [Post("/api/v1/Gps")]
    Task<IxviroApiResponse<bool>> CreateGpsRecordAsync([Body] GpsLocationCreateRequest dto);

    #endregion

    #region Service Event

    /// <summary>
    /// technicianNumber and companyCode are sent as query values, and the response holds summaries
    /// rather than full event detail.
    /// </summary>
    [Get("/api/v1/ServiceEvent/ServiceEventSummaryList")]
    Task<IxviroApiResponse<IEnumerable<ServiceEventSummaryDto>>> GetServiceEventSummaryListAsync(string technicianNumber, string companyCode);

    /// <summary>
    /// Full detail for one event comes from the Technician route, not from the ServiceEvent route
    /// its neighbours use.
    /// </summary>
    [Get("/api/v1/Technician/TechnicianEventDetail")]
    Task<IxviroApiResponse<TechnicianServiceEventDto>> ServiceEventAsync(Guid serviceEventid);

    [Put("/api/v1/ServiceEvent/ServiceEventStatusUpdate")]
    Task<IxviroApiResponse<bool>> ServiceEventStatusUpdateAsync(Guid serviceEventId, string serviceEventStatusTypeCode);

    [Post("/api/v1/ServiceEvent/ServiceEventSignature")]
    Task<IxviroApiResponse<SignatureDto>> ServiceEventSignatureAsync([Body] SignatureCreateDto dto);

    [Get("/api/v1/Problem/ProblemCauseList")]
    Task<IxviroApiResponse<IEnumerable<ProblemCauseDto>>> ProblemCauseListAsync();

    [Get("/api/v1/Problem/ProblemWorkList")]
    Task<IxviroApiResponse<IEnumerable<ProblemWorkDto>>> ProblemWorkListAsync();

    [Get("/api/v1/Problem/ProblemPartDispositionList")]
    Task<IxviroApiResponse<IEnumerable<ProblemPartDispositionDto>>> ProblemPartDispositionListAsync();

    [Get("/api/v1/Problem/ProblemDamageList")]
    Task<IxviroApiResponse<IEnumerable<ProblemDamageDto>>> ProblemDamageListAsync();

    /// <summary>
    /// customerId defaults to null, so callers can ask for positions without naming a customer.
    /// </summary>
    [Get("/api/v1/problem/ProblemPositionList")]
    Task<IxviroApiResponse<IEnumerable<ProblemStatusPositionDto>>> ProblemPositionListAsync(string problemTypeCode, string unitTypeCode, Guid? customerId = null);

    /// <summary>
    /// The create calls return the stored DTO, while the matching update calls return only a
    /// success flag.
    /// </summary>
    [Post("/api/v1/Technician/CreateRepairDetail")]
    Task<IxviroApiResponse<RepairDetailDto>> CreateRepairDetailAsync([Body] RepairDetailDto dto);

    [Put("/api/v1/Technician/UpdateRepairDetail")]
    Task<IxviroApiResponse<bool>> UpdateRepairDetailAsync([Body] RepairDetailDto dto);

    [Post("/api/v1/Technician/CreateProblemTechnicianDetail")]
    Task<IxviroApiResponse<ProblemTechnicianDetailDto>> CreateProblemTechnicianDetailAsync([Body] ProblemTechnicianDetailDto dto);

    [Put("/api/v1/Technician/UpdateProblemTechnicianDetail")]
    Task<IxviroApiResponse<bool>> UpdateProblemTechnicianDetailAsync([Body] ProblemTechnicianDetailDto dto);

    /// <summary>
    /// The static header marks the body as a JSON Patch document, and because patchDoc is typed
    /// object, the serializer decides its shape at run time.
    /// </summary>
    [Patch("/api/v1/Problem")]
    [Headers("Content-Type: application/json-patch+json")]
    Task<IxviroApiResponse<bool>> PatchProblemAsync(Guid id, [Body] object patchDoc);

    #endregion
}
