/*
 * Implements IIxviroApi by turning each call into a lookup on requestBuilder followed by a call of
 * the function that lookup returns. Each method puts its arguments into an object array in
 * declared order. It passes its method name and an array of its parameter types to
 * BuildRestResultFuncForMethod, calls the returned function with Client and the argument array,
 * casts the object it gets back to the method's Task type, and awaits it. The HttpClient and
 * request builder come in through the constructor and serve every call, and all instances share
 * the static Type arrays at the end. Each interface method is written twice, once as a public
 * member and once as an explicit interface member, and the two bodies differ only in which Type
 * array field they pass.
 */
using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Generic;
using System.Collections;
namespace Refit.Implementation {
    /// <summary>
    /// ExcludeFromCodeCoverage keeps this class out of coverage reports, DebuggerNonUserCode lets a
    /// debugger in Just My Code mode step over it, and EditorBrowsable Never hides it from
    /// IntelliSense.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.Diagnostics.DebuggerNonUserCode]
    [global::IXVIRO.MobileRefitInternalGenerated.Preserve]
    [global::System.Reflection.Obfuscation(Exclude=true)]
    [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
    static class Generated {
        /// <summary>
        /// As a module initializer, Initialize is run by the runtime once when this module loads,
        /// before any other method or static field in it is first used. The body is empty, so all
        /// its effect comes from DynamicDependency, which tells the IL trimmer to keep every member
        /// of Generated, so the nested client class below is not trimmed away.
        /// </summary>
        [global::System.Runtime.CompilerServices.ModuleInitializer]
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.All, typeof(Generated))]
        public static void Initialize() {}
        /// <summary>
        /// Having no access modifier, this nested class is private to Generated, and nothing in
        /// Generated creates it. Outside code can therefore create it only through reflection,
        /// which is why the trimming hint on Initialize matters for it.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        [global::System.Diagnostics.DebuggerNonUserCode]
        [global::IXVIRO.MobileRefitInternalGenerated.Preserve]
        [global::System.Reflection.Obfuscation(Exclude=true)]
        [global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
        class IXVIROMobileInterfacesIIxviroApi : global::IXVIRO.Mobile.Interfaces.IIxviroApi
        {
            /// <summary>
            /// Held for the life of the client. It maps each interface method to its HTTP request
            /// and response handling, so attributes on IIxviroApi, not code here, decide routes,
            /// verbs and serialization.
            /// </summary>
            readonly IRequestBuilder requestBuilder;

            /// <summary>
            /// The same HttpClient is passed to every request function. This class never disposes
            /// or replaces it, so its lifetime, base address and default headers stay as the
            /// creator set them.
            /// </summary>
            public HttpClient Client { get; }

            /// <summary>
            /// Stores both dependencies without checking them. A null requestBuilder shows up only
            /// on the first API call, as a NullReferenceException. Because the methods are async,
            /// that exception is captured in the returned task instead of being thrown at the call
            /// site.
            /// </summary>
            public IXVIROMobileInterfacesIIxviroApi(HttpClient client, IRequestBuilder requestBuilder)
            {
                Client = client;
                this.requestBuilder = requestBuilder;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.Result.AuthResult>> LoginAsync(global::IXVIRO.Common.Models.Request.LoginRequest req)
            {
                // The request function reads arguments by position, so the order in this array
                // must match the parameter order of IIxviroApi.LoginAsync. Here there is one
                // element, the LoginRequest.
                object[] args = new object[]{ req };
                // Refers to the same array, not a copy, so both names see the same elements.
                var ______arguments = args;
                // The lookup key is the method name plus its parameter types. ______typeParameters
                // holds typeof(LoginRequest), which would keep this method apart from another
                // LoginAsync overload with different parameters. The string must equal the
                // interface method's name.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("LoginAsync", ______typeParameters);
                // The function returns object, and this cast gives it the declared Task type. If
                // the interface's return type and this cast disagree, the cast throws
                // InvalidCastException, and the caller sees it when awaiting.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.Result.AuthResult>>)______func(Client, ______arguments);
                // ConfigureAwait(false) lets the rest of this method run on whatever thread
                // completes the request instead of going back to a captured synchronization
                // context such as the UI thread. The caller's own await still resumes on the
                // caller's context.
                var configuredAwaitable = ______task.ConfigureAwait(false);
                // If the request task faults, its exception is rethrown here and reaches the
                // caller unchanged.
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.AttachmentTypeDto>>> AttachmentTypeListAsync()
            {
                // With no parameters, Array.Empty<object>() supplies a shared zero-length array
                // instead of allocating one per call.
                object[] args = global::System.Array.Empty<object>();
                var ______arguments = args;
                // Array.Empty<Type>() is the parameter-type list for a method with no parameters,
                // so the lookup is told the target takes none.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("AttachmentTypeListAsync", global::System.Array.Empty<global::System.Type>());
                // The cast has to name the nested type exactly: IxviroApiResponse wrapping
                // IEnumerable<AttachmentTypeDto>.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.AttachmentTypeDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.AttachmentDto>> AttachmentCreateAsync(global::System.Net.Http.MultipartFormDataContent entity)
            {
                // The multipart content is passed on as it is. This method neither reads nor
                // disposes it, so the caller must keep it undisposed until the returned task
                // completes.
                object[] args = new object[]{ entity };
                var ______arguments = args;
                // ______typeParameters0 holds typeof(MultipartFormDataContent), the declared type
                // of entity.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("AttachmentCreateAsync", ______typeParameters0);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.AttachmentDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.Result.AuthResult>> ImpersonateUserAsync(string username, string companyCode)
            {
                // username goes first and companyCode second, matching ______typeParameters1 =
                // (string, string). Both are strings, so a swap here would not fail the type
                // lookup but would send each value in the other's place.
                object[] args = new object[]{ username, companyCode };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ImpersonateUserAsync", ______typeParameters1);
                // Returns the same wrapped AuthResult type as LoginAsync, so both calls give back
                // the same result shape.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.Result.AuthResult>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.UserProfileDto>> GetUserProfileAsync()
            {
                // There are no arguments, so nothing specific to this call reaches the request
                // apart from what Client and requestBuilder already hold.
                object[] args = global::System.Array.Empty<object>();
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUserProfileAsync", global::System.Array.Empty<global::System.Type>());
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.UserProfileDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.Result.TokenResult>> RefreshTokenAsync(global::IXVIRO.Common.Models.Request.RefreshTokenRequest tokens)
            {
                // tokens is the only argument, and ______typeParameters2 lists RefreshTokenRequest
                // as its type.
                object[] args = new object[]{ tokens };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RefreshTokenAsync", ______typeParameters2);
                // The response wraps TokenResult, not the AuthResult that LoginAsync returns, and
                // the cast must name the same type as the interface.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.Result.TokenResult>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ConfigDto>> GetConfigAsync(string code)
            {
                // code is the only argument and is declared as string in ______typeParameters3.
                object[] args = new object[]{ code };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetConfigAsync", ______typeParameters3);
                // Unlike the other methods, this one's Task result is a bare
                // IEnumerable<ConfigDto> with no IxviroApiResponse wrapper. Copying a neighbouring
                // method's cast into this line would throw InvalidCastException at runtime.
                var ______task = (Task<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ConfigDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>> CreateGpsRecordAsync(global::IXVIRO.Common.Models.DTOs.GpsLocationCreateRequest dto)
            {
                // The GPS request object is passed on by reference, as the sole element.
                object[] args = new object[]{ dto };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateGpsRecordAsync", ______typeParameters4);
                // The result is IxviroApiResponse<bool>, a wrapped flag rather than a returned
                // entity.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ServiceEventSummaryDto>>> GetServiceEventSummaryListAsync(string technicianNumber, string companyCode)
            {
                // technicianNumber comes before companyCode. Both are strings, so only this order,
                // not the type list, keeps them apart.
                object[] args = new object[]{ technicianNumber, companyCode };
                var ______arguments = args;
                // ______typeParameters5 holds the same two string types as ______typeParameters1,
                // but it is a separate field. Changing this method's parameters means editing only
                // its own array.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetServiceEventSummaryListAsync", ______typeParameters5);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ServiceEventSummaryDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.TechnicianServiceEventDto>> ServiceEventAsync(global::System.Guid serviceEventid)
            {
                // The Guid is a value type, so boxing it into the array stores a copy, fixed at
                // the moment of the call.
                object[] args = new object[]{ serviceEventid };
                var ______arguments = args;
                // ______typeParameters6 holds just typeof(Guid).
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ServiceEventAsync", ______typeParameters6);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.TechnicianServiceEventDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>> ServiceEventStatusUpdateAsync(global::System.Guid serviceEventId, string serviceEventStatusTypeCode)
            {
                // The Guid goes first and the status code string second, matching
                // ______typeParameters7 = (Guid, string).
                object[] args = new object[]{ serviceEventId, serviceEventStatusTypeCode };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ServiceEventStatusUpdateAsync", ______typeParameters7);
                // Like CreateGpsRecordAsync, this answers with a wrapped bool instead of the
                // updated event.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.SignatureDto>> ServiceEventSignatureAsync(global::IXVIRO.Common.Models.DTOs.SignatureCreateDto dto)
            {
                // The request carries a SignatureCreateDto, which ______typeParameters8 lists as
                // the only parameter type.
                object[] args = new object[]{ dto };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ServiceEventSignatureAsync", ______typeParameters8);
                // The method sends a SignatureCreateDto but expects a SignatureDto back, so the
                // cast uses the response type, not the request type.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.SignatureDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemCauseDto>>> ProblemCauseListAsync()
            {
                // No arguments, so the shared empty array is used again.
                object[] args = global::System.Array.Empty<object>();
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ProblemCauseListAsync", global::System.Array.Empty<global::System.Type>());
                // The response wraps a sequence of ProblemCauseDto; the cast must list that
                // element type exactly.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemCauseDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemWorkDto>>> ProblemWorkListAsync()
            {
                // Same parameterless pattern as ProblemCauseListAsync; only the name string and
                // result type differ.
                object[] args = global::System.Array.Empty<object>();
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ProblemWorkListAsync", global::System.Array.Empty<global::System.Type>());
                // The cast expects a wrapped sequence of ProblemWorkDto.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemWorkDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemPartDispositionDto>>> ProblemPartDispositionListAsync()
            {
                // No arguments; the name string alone selects ProblemPartDispositionListAsync.
                object[] args = global::System.Array.Empty<object>();
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ProblemPartDispositionListAsync", global::System.Array.Empty<global::System.Type>());
                // The result is a wrapped sequence of ProblemPartDispositionDto.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemPartDispositionDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemDamageDto>>> ProblemDamageListAsync()
            {
                // Parameterless like the three list methods above.
                object[] args = global::System.Array.Empty<object>();
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ProblemDamageListAsync", global::System.Array.Empty<global::System.Type>());
                // The cast expects a wrapped sequence of ProblemDamageDto.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemDamageDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemStatusPositionDto>>> ProblemPositionListAsync(string problemTypeCode, string unitTypeCode, global::System.Nullable<global::System.Guid> customerId)
            {
                // customerId is a Guid?, and boxing never produces a boxed Nullable: a null value
                // becomes a plain null reference, and a set value becomes a boxed Guid. For
                // example, customerId = null leaves args[2] null, while a value leaves a Guid
                // there.
                object[] args = new object[]{ problemTypeCode, unitTypeCode, customerId };
                var ______arguments = args;
                // ______typeParameters9 lists typeof(Nullable<Guid>), the declared type. The
                // lookup therefore follows the signature, not the runtime content of args[2],
                // which may be null or a Guid.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ProblemPositionListAsync", ______typeParameters9);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemStatusPositionDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                // The response holds ProblemStatusPositionDto items, although the method name says
                // Position.
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.RepairDetailDto>> CreateRepairDetailAsync(global::IXVIRO.Common.Models.DTOs.RepairDetailDto dto)
            {
                // The dto object is stored by reference, so changes the caller makes to it before
                // the request is serialized may still affect what is sent.
                object[] args = new object[]{ dto };
                var ______arguments = args;
                // ______typeParameters10 and ______typeParameters11 hold equal contents, one
                // RepairDetailDto each, so only the name string tells CreateRepairDetailAsync and
                // UpdateRepairDetailAsync apart.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateRepairDetailAsync", ______typeParameters10);
                // Create returns the RepairDetailDto from the response, while Update below returns
                // only a wrapped bool.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.RepairDetailDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>> UpdateRepairDetailAsync(global::IXVIRO.Common.Models.DTOs.RepairDetailDto dto)
            {
                // Takes the same RepairDetailDto type as CreateRepairDetailAsync.
                object[] args = new object[]{ dto };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateRepairDetailAsync", ______typeParameters11);
                // The result is a wrapped bool, not the updated detail.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.ProblemTechnicianDetailDto>> CreateProblemTechnicianDetailAsync(global::IXVIRO.Common.Models.DTOs.ProblemTechnicianDetailDto dto)
            {
                // The argument is one ProblemTechnicianDetailDto.
                object[] args = new object[]{ dto };
                var ______arguments = args;
                // ______typeParameters12 matches ______typeParameters13 in contents, so, as with
                // the repair detail pair, the name string separates Create from Update.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateProblemTechnicianDetailAsync", ______typeParameters12);
                // The create call expects the detail object back inside the wrapper.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.ProblemTechnicianDetailDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>> UpdateProblemTechnicianDetailAsync(global::IXVIRO.Common.Models.DTOs.ProblemTechnicianDetailDto dto)
            {
                // Takes the same ProblemTechnicianDetailDto type as the create method above.
                object[] args = new object[]{ dto };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateProblemTechnicianDetailAsync", ______typeParameters13);
                // The update call answers with a wrapped bool only.
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <inheritdoc />
            public async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>> PatchProblemAsync(global::System.Guid id, object patchDoc)
            {
                // patchDoc is declared as object, so any value fits. The array only holds the
                // reference, and how that value is serialized is left to the request function.
                object[] args = new object[]{ id, patchDoc };
                var ______arguments = args;
                // ______typeParameters14 lists typeof(object) for patchDoc, its declared type,
                // whatever the runtime type of the value passed.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PatchProblemAsync", ______typeParameters14);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit interface implementation that repeats the public LoginAsync. Calls through
            /// an IIxviroApi reference land here, and calls on the concrete class land on the
            /// public one. The two bodies differ only in which type array field they pass, so keep
            /// both in step when editing.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.Result.AuthResult>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.LoginAsync(global::IXVIRO.Common.Models.Request.LoginRequest req)
            {
                // The steps match the public LoginAsync, but the type list comes from
                // ______typeParameters15.
                object[] args = new object[]{ req };
                var ______arguments = args;
                // ______typeParameters15 holds typeof(LoginRequest), the same as
                // ______typeParameters, so both forms ask for the same interface method.
                var ______func = requestBuilder.BuildRestResultFuncForMethod("LoginAsync", ______typeParameters15);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.Result.AuthResult>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of AttachmentTypeListAsync. Having no parameters, it passes
            /// Array.Empty&lt;Type&gt;() just as the public form does, so the two bodies are
            /// textually identical.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.AttachmentTypeDto>>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.AttachmentTypeListAsync()
            {
                object[] args = global::System.Array.Empty<object>();
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("AttachmentTypeListAsync", global::System.Array.Empty<global::System.Type>());
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.AttachmentTypeDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of AttachmentCreateAsync, using ______typeParameters16 in place of
            /// ______typeParameters0. Explicit arrays are numbered sixteen past their public
            /// counterparts, counting the unnumbered ______typeParameters as minus one: for
            /// example, 0 becomes 16 and 2 becomes 18.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.AttachmentDto>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.AttachmentCreateAsync(global::System.Net.Http.MultipartFormDataContent entity)
            {
                object[] args = new object[]{ entity };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("AttachmentCreateAsync", ______typeParameters16);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.AttachmentDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of ImpersonateUserAsync. ______typeParameters17 mirrors
            /// ______typeParameters1, and the argument order is again username then companyCode.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.Result.AuthResult>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.ImpersonateUserAsync(string username, string companyCode)
            {
                object[] args = new object[]{ username, companyCode };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ImpersonateUserAsync", ______typeParameters17);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.Result.AuthResult>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of GetUserProfileAsync; with no parameters, its body matches the
            /// public one exactly.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.UserProfileDto>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.GetUserProfileAsync()
            {
                object[] args = global::System.Array.Empty<object>();
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetUserProfileAsync", global::System.Array.Empty<global::System.Type>());
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.UserProfileDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of RefreshTokenAsync, passing ______typeParameters18, the counterpart
            /// of ______typeParameters2.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.Result.TokenResult>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.RefreshTokenAsync(global::IXVIRO.Common.Models.Request.RefreshTokenRequest tokens)
            {
                object[] args = new object[]{ tokens };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("RefreshTokenAsync", ______typeParameters18);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.Result.TokenResult>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of GetConfigAsync, using ______typeParameters19 in place of
            /// ______typeParameters3.
            /// </summary>
            async Task<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ConfigDto>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.GetConfigAsync(string code)
            {
                object[] args = new object[]{ code };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetConfigAsync", ______typeParameters19);
                // As in the public form, the cast is to a bare IEnumerable<ConfigDto>, not a
                // wrapped response.
                var ______task = (Task<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ConfigDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of CreateGpsRecordAsync; ______typeParameters20 mirrors
            /// ______typeParameters4.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.CreateGpsRecordAsync(global::IXVIRO.Common.Models.DTOs.GpsLocationCreateRequest dto)
            {
                object[] args = new object[]{ dto };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateGpsRecordAsync", ______typeParameters20);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of GetServiceEventSummaryListAsync; ______typeParameters21 mirrors
            /// ______typeParameters5.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ServiceEventSummaryDto>>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.GetServiceEventSummaryListAsync(string technicianNumber, string companyCode)
            {
                // The order is technicianNumber then companyCode, exactly as in the public form.
                object[] args = new object[]{ technicianNumber, companyCode };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("GetServiceEventSummaryListAsync", ______typeParameters21);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ServiceEventSummaryDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of ServiceEventAsync; ______typeParameters22 holds typeof(Guid), like
            /// ______typeParameters6.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.TechnicianServiceEventDto>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.ServiceEventAsync(global::System.Guid serviceEventid)
            {
                object[] args = new object[]{ serviceEventid };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ServiceEventAsync", ______typeParameters22);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.TechnicianServiceEventDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of ServiceEventStatusUpdateAsync; ______typeParameters23 mirrors
            /// ______typeParameters7.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.ServiceEventStatusUpdateAsync(global::System.Guid serviceEventId, string serviceEventStatusTypeCode)
            {
                object[] args = new object[]{ serviceEventId, serviceEventStatusTypeCode };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ServiceEventStatusUpdateAsync", ______typeParameters23);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of ServiceEventSignatureAsync; ______typeParameters24 mirrors
            /// ______typeParameters8.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.SignatureDto>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.ServiceEventSignatureAsync(global::IXVIRO.Common.Models.DTOs.SignatureCreateDto dto)
            {
                object[] args = new object[]{ dto };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ServiceEventSignatureAsync", ______typeParameters24);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.SignatureDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of ProblemCauseListAsync; it takes no parameters and needs no type
            /// array field.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemCauseDto>>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.ProblemCauseListAsync()
            {
                object[] args = global::System.Array.Empty<object>();
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ProblemCauseListAsync", global::System.Array.Empty<global::System.Type>());
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemCauseDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of ProblemWorkListAsync, identical to the public body.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemWorkDto>>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.ProblemWorkListAsync()
            {
                object[] args = global::System.Array.Empty<object>();
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ProblemWorkListAsync", global::System.Array.Empty<global::System.Type>());
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemWorkDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of ProblemPartDispositionListAsync, identical to the public body.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemPartDispositionDto>>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.ProblemPartDispositionListAsync()
            {
                object[] args = global::System.Array.Empty<object>();
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ProblemPartDispositionListAsync", global::System.Array.Empty<global::System.Type>());
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemPartDispositionDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of ProblemDamageListAsync, identical to the public body.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemDamageDto>>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.ProblemDamageListAsync()
            {
                object[] args = global::System.Array.Empty<object>();
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ProblemDamageListAsync", global::System.Array.Empty<global::System.Type>());
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemDamageDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of ProblemPositionListAsync; ______typeParameters25 mirrors
            /// ______typeParameters9, Nullable&lt;Guid&gt; included.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemStatusPositionDto>>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.ProblemPositionListAsync(string problemTypeCode, string unitTypeCode, global::System.Nullable<global::System.Guid> customerId)
            {
                // A null customerId again lands in the array as a null reference.
                object[] args = new object[]{ problemTypeCode, unitTypeCode, customerId };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("ProblemPositionListAsync", ______typeParameters25);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::System.Collections.Generic.IEnumerable<global::IXVIRO.Common.Models.DTOs.ProblemStatusPositionDto>>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of CreateRepairDetailAsync; ______typeParameters26 mirrors
            /// ______typeParameters10.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.RepairDetailDto>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.CreateRepairDetailAsync(global::IXVIRO.Common.Models.DTOs.RepairDetailDto dto)
            {
                object[] args = new object[]{ dto };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateRepairDetailAsync", ______typeParameters26);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.RepairDetailDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of UpdateRepairDetailAsync; ______typeParameters27 mirrors
            /// ______typeParameters11.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.UpdateRepairDetailAsync(global::IXVIRO.Common.Models.DTOs.RepairDetailDto dto)
            {
                object[] args = new object[]{ dto };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateRepairDetailAsync", ______typeParameters27);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of CreateProblemTechnicianDetailAsync; ______typeParameters28 mirrors
            /// ______typeParameters12.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.ProblemTechnicianDetailDto>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.CreateProblemTechnicianDetailAsync(global::IXVIRO.Common.Models.DTOs.ProblemTechnicianDetailDto dto)
            {
                object[] args = new object[]{ dto };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("CreateProblemTechnicianDetailAsync", ______typeParameters28);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<global::IXVIRO.Common.Models.DTOs.ProblemTechnicianDetailDto>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of UpdateProblemTechnicianDetailAsync; ______typeParameters29 mirrors
            /// ______typeParameters13.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.UpdateProblemTechnicianDetailAsync(global::IXVIRO.Common.Models.DTOs.ProblemTechnicianDetailDto dto)
            {
                object[] args = new object[]{ dto };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("UpdateProblemTechnicianDetailAsync", ______typeParameters29);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// Explicit form of PatchProblemAsync; ______typeParameters30 mirrors
            /// ______typeParameters14, with Guid and object.
            /// </summary>
            async Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>> global::IXVIRO.Mobile.Interfaces.IIxviroApi.PatchProblemAsync(global::System.Guid id, object patchDoc)
            {
                object[] args = new object[]{ id, patchDoc };
                var ______arguments = args;
                var ______func = requestBuilder.BuildRestResultFuncForMethod("PatchProblemAsync", ______typeParameters30);
                var ______task = (Task<global::IXVIRO.Common.Models.DTOs.Response.IxviroApiResponse<bool>>)______func(Client, ______arguments);
                var configuredAwaitable = ______task.ConfigureAwait(false);
                return await configuredAwaitable;
            }

            /// <summary>
            /// static readonly fixes the array reference, not its elements. Each array is built
            /// once for the class and shared by every instance and call, so writing to an element
            /// would change the lookup for all later calls. This one serves the public LoginAsync.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.Request.LoginRequest) };
            /// <summary>
            /// Serves the public AttachmentCreateAsync.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters0 = new global::System.Type[] { typeof(global::System.Net.Http.MultipartFormDataContent) };
            /// <summary>
            /// Two strings, for username and companyCode in that order.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters1 = new global::System.Type[] { typeof(string), typeof(string) };
            /// <summary>
            /// Serves the public RefreshTokenAsync.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters2 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.Request.RefreshTokenRequest) };
            /// <summary>
            /// The single string parameter of GetConfigAsync.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters3 = new global::System.Type[] { typeof(string) };
            private static readonly global::System.Type[] ______typeParameters4 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.DTOs.GpsLocationCreateRequest) };
            /// <summary>
            /// Same contents as ______typeParameters1, but it belongs to
            /// GetServiceEventSummaryListAsync.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters5 = new global::System.Type[] { typeof(string), typeof(string) };
            /// <summary>
            /// A single Guid, for ServiceEventAsync.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters6 = new global::System.Type[] { typeof(global::System.Guid) };
            /// <summary>
            /// Guid then string, for ServiceEventStatusUpdateAsync.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters7 = new global::System.Type[] { typeof(global::System.Guid), typeof(string) };
            private static readonly global::System.Type[] ______typeParameters8 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.DTOs.SignatureCreateDto) };
            /// <summary>
            /// The third entry is the nullable Guid type itself, not Guid.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters9 = new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Nullable<global::System.Guid>) };
            private static readonly global::System.Type[] ______typeParameters10 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.DTOs.RepairDetailDto) };
            /// <summary>
            /// Equal to ______typeParameters10, but used by the update method.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters11 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.DTOs.RepairDetailDto) };
            private static readonly global::System.Type[] ______typeParameters12 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.DTOs.ProblemTechnicianDetailDto) };
            private static readonly global::System.Type[] ______typeParameters13 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.DTOs.ProblemTechnicianDetailDto) };
            /// <summary>
            /// Guid then object, for PatchProblemAsync.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters14 = new global::System.Type[] { typeof(global::System.Guid), typeof(object) };
            /// <summary>
            /// From here on, each array serves an explicit interface member; this one mirrors
            /// ______typeParameters.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters15 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.Request.LoginRequest) };
            private static readonly global::System.Type[] ______typeParameters16 = new global::System.Type[] { typeof(global::System.Net.Http.MultipartFormDataContent) };
            private static readonly global::System.Type[] ______typeParameters17 = new global::System.Type[] { typeof(string), typeof(string) };
            private static readonly global::System.Type[] ______typeParameters18 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.Request.RefreshTokenRequest) };
            private static readonly global::System.Type[] ______typeParameters19 = new global::System.Type[] { typeof(string) };
            private static readonly global::System.Type[] ______typeParameters20 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.DTOs.GpsLocationCreateRequest) };
            private static readonly global::System.Type[] ______typeParameters21 = new global::System.Type[] { typeof(string), typeof(string) };
            private static readonly global::System.Type[] ______typeParameters22 = new global::System.Type[] { typeof(global::System.Guid) };
            private static readonly global::System.Type[] ______typeParameters23 = new global::System.Type[] { typeof(global::System.Guid), typeof(string) };
            private static readonly global::System.Type[] ______typeParameters24 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.DTOs.SignatureCreateDto) };
            /// <summary>
            /// Mirrors ______typeParameters9, including Nullable&lt;Guid&gt;.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters25 = new global::System.Type[] { typeof(string), typeof(string), typeof(global::System.Nullable<global::System.Guid>) };
            private static readonly global::System.Type[] ______typeParameters26 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.DTOs.RepairDetailDto) };
            private static readonly global::System.Type[] ______typeParameters27 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.DTOs.RepairDetailDto) };
            private static readonly global::System.Type[] ______typeParameters28 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.DTOs.ProblemTechnicianDetailDto) };
            private static readonly global::System.Type[] ______typeParameters29 = new global::System.Type[] { typeof(global::IXVIRO.Common.Models.DTOs.ProblemTechnicianDetailDto) };
            /// <summary>
            /// The last array, for the explicit PatchProblemAsync, mirroring
            /// ______typeParameters14. An interface method that takes parameters needs one array
            /// for each of its two implementations.
            /// </summary>
            private static readonly global::System.Type[] ______typeParameters30 = new global::System.Type[] { typeof(global::System.Guid), typeof(object) };
        }
    }
}
