/*
 * Declares uploads of photos and attachments for a service event, plus thumbnail creation from a
 * stream bounded by a maximum height and width.
 */
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Common.Models.Request;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace IXVIRO.Mobile.Modules.Technician.Services;

public interface IPhotoUploadService
{
    Task UploadAsync(IXVIRO.Mobile.Modules.Technician.Pages.PhotoUploadRequest request, CancellationToken ct);
    Task UploadAttachmentAsync(Guid serviceEventId, string filePath, string fileName, Guid attachmentTypeId, bool isApproved, string? thumbnailPath = null, string? thumbnailFileName = null, CancellationToken ct = default);
    Task<byte[]> GetThumbnail(Stream input, int maxHeight, int maxWidth, IXVIRO.Common.Models.ImageProcessingOptions opts);
    /// <summary>
    /// Returns a tuple of a success flag, the server attachment when one was created, and a Photo
    /// kept only on the client; either of the last two may be null.
    /// </summary>
    Task<(bool Success, AttachmentDto? Attachment, IXVIRO.Mobile.Modules.Technician.Pages.Photo? ClientOnlyPhoto)> UploadPhotoAsync(
        Microsoft.Maui.Storage.FileResult photo,
        string typeCode,
        Guid? photoTypeId,
        string photoTypeName,
        Guid? seId,
        string companyCode,
        string seNumber);
}
