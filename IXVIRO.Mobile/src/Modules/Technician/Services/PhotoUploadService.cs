using Android.Graphics;
using AndroidX.ExifInterface.Media;
using Microsoft.Maui.Controls;
using IXVIRO.Common.Models;
using IXVIRO.Common.Models.DTOs;
using IXVIRO.Mobile.Interfaces;
using IXVIRO.Mobile.Modules.Technician.Pages;
using System.Net.Http.Headers;

namespace IXVIRO.Mobile.Modules.Technician.Services;
public class PhotoUploadService : IPhotoUploadService
{
    private readonly IIxviroApi _api;

    public PhotoUploadService(IIxviroApi api)
    {
        _api = api;
    }

    /// <summary>
    /// Uploads an attachment to the server using a multipart POST request.
    /// </summary>
    /// <remarks>This method uploads the specified file along with associated metadata to the server as a
    /// multipart POST request. The file is identified by its <paramref name="filePath"/>, and additional metadata
    /// such as <paramref name="fileName"/>, <paramref name="thumbnailFileName"/>, <paramref name="serviceEventId"/>,
    /// <paramref name="attachmentTypeId"/>, and <paramref name="isApproved"/> are included in the request.</remarks>
    /// <param name="serviceEventId">The unique identifier of the service event associated with the attachment.</param>
    /// <param name="filePath">The local path to the file to be uploaded.</param>
    /// <param name="fileName">The name of the file as it will be stored on the server.</param>
    /// <param name="attachmentTypeId">The unique identifier representing the type of attachment.</param>
    /// <param name="isApproved">A value indicating whether the attachment is approved.</param>
    /// <param name="thumbnailPath">The local path to a thumbnail image for the file. Optional if no thumbnail is required.</param>
    /// <param name="thumbnailFileName">The name to use for the thumbnail file if one is being uploaded. Optional if no thumbnail is provided.</param>
    /// <param name="ct">An optional cancellation token.</param>
    public async Task UploadAttachmentAsync(
        Guid serviceEventId,
        string filePath,
        string fileName,
        Guid attachmentTypeId,
        bool isApproved,
        string thumbnailPath = null,
        string thumbnailFileName = null,
        CancellationToken ct = default)
    {
        using var form = new MultipartFormDataContent();
        form.Add(new StringContent(serviceEventId.ToString()), "ServiceEventId");
        form.Add(new StringContent(fileName), "FileName");
        form.Add(new StringContent(isApproved.ToString()), "IsApproved");
        form.Add(new StringContent(attachmentTypeId.ToString()), "AttachmentTypeId");
        // The thumbnail name field is only sent when a name is given, while the thumbnail file
        // part falls back to the path's file name.
        if (!string.IsNullOrWhiteSpace(thumbnailFileName))
            form.Add(new StringContent(thumbnailFileName), "ThumbnailFileName");

        // The stream is handed to the form, which disposes it with the form at the end of the
        // using block.
        var fileContent = new StreamContent(File.OpenRead(filePath));
        fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        form.Add(fileContent, "File", fileName);

        if (!string.IsNullOrWhiteSpace(thumbnailPath))
        {
            var thumbnailContent = new StreamContent(File.OpenRead(thumbnailPath));
            thumbnailContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            // When no name is passed, the file part is named after the local file instead.
            form.Add(thumbnailContent, "ThumbnailFile", thumbnailFileName ?? Path.GetFileName(thumbnailPath));
        }

        await _api.AttachmentCreateAsync(form);
    }

    /// <summary>
    /// Builds the multipart body but sends nothing to the server; the content is disposed on
    /// return.
    /// </summary>
    public async Task UploadAsync(PhotoUploadRequest request, CancellationToken ct)
    {
        using var content = new MultipartFormDataContent();

        var fileStream = new StreamContent(File.OpenRead(request.LocalPath));
        fileStream.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");

        var fileName = Path.GetFileName(request.LocalPath);
        content.Add(fileStream, "file", fileName);
        content.Add(new StringContent(request.PictureType.ToString()), "pictureType");

        if (request.Metadata is not null)
        {
            foreach (var kvp in request.Metadata)
            {
                // Null metadata values go out as empty strings so every key still appears in the
                // form.
                content.Add(new StringContent(kvp.Value ?? string.Empty), kvp.Key);
            }
        }
    }
    
    /// <summary>
    /// Just resize and compress for thumbnails
    /// </summary>
    public async Task<byte[]> GetThumbnail(Stream input, int maxHeight, int maxWidth, ImageProcessingOptions opts)
    {
        var originalBitmap = Android.Graphics.BitmapFactory.DecodeStream(input);

        // The smaller of the two ratios keeps the aspect ratio inside the box, e.g. 4000x3000 into
        // 100x100 gives scale 0.025 and 100x75. Images smaller than the box are scaled up.
        float scale = Math.Min((float)maxWidth / originalBitmap.Width, (float)maxHeight / originalBitmap.Height);
        int newWidth = (int)(originalBitmap.Width * scale);
        int newHeight = (int)(originalBitmap.Height * scale);

        var thumb = Android.Graphics.Bitmap.CreateScaledBitmap(originalBitmap, newWidth, newHeight, true);

        using var thumbStream = new MemoryStream();
        var compressFormat = opts.UseWebP ? Android.Graphics.Bitmap.CompressFormat.Webp : Android.Graphics.Bitmap.CompressFormat.Jpeg;
        thumb.Compress(compressFormat, opts.Quality, thumbStream);
        var thumbBytes = thumbStream.ToArray();
        Console.WriteLine($"Thumbnail size: {thumbBytes.Length} bytes");
        
        return thumbStream.ToArray();
    }

    public async Task<(bool Success, AttachmentDto? Attachment, Photo? ClientOnlyPhoto)> UploadPhotoAsync(FileResult photo, string typeCode, Guid? photoTypeId, string photoTypeName, Guid? seId, 
        string companyCode, string seNumber)
    {
        AttachmentDto dto = null;
        try
        {
            if (photo == null)
                return (success: false,dto: dto,photo: null);

            // The name has second precision only, so two photos of the same type taken in one
            // second write to the same cache file.
            var fileName = $"{photoTypeName}-{DateTime.UtcNow:yyyyMMdd_HHmmss}.jpg";
            var localPath = Path.Combine(FileSystem.CacheDirectory, fileName);
            
            // 1. Load and decode original bitmap
            using var mem = new MemoryStream();
            var stream = await photo.OpenReadAsync();
            stream.CopyTo(mem);
            // The bytes are buffered once because the bitmap decoder and the EXIF reader each need
            // their own stream from the start.
            var bytes = mem.ToArray();

            using var bmpStream = new MemoryStream(bytes);
            var originalBitmap = BitmapFactory.DecodeStream(bmpStream);

            // 2. Fix orientation using EXIF data
            using var exifStream = new MemoryStream(bytes);
            var exif = new ExifInterface(exifStream);
            int orientation = exif.GetAttributeInt(
                ExifInterface.TagOrientation,
                ExifInterface.OrientationNormal);

            Matrix matrix = new Matrix();
            // Mirrored and transposed EXIF orientations fall through with an identity matrix, so
            // those images keep their stored layout.
            switch (orientation)
            {
                case ExifInterface.OrientationRotate90:
                    matrix.PostRotate(90);
                    break;
                case ExifInterface.OrientationRotate180:
                    matrix.PostRotate(180);
                    break;
                case ExifInterface.OrientationRotate270:
                    matrix.PostRotate(270);
                    break;
            }

            var rotatedBitmap = Bitmap.CreateBitmap(originalBitmap, 0, 0,
                originalBitmap.Width, originalBitmap.Height, matrix, true);

            // 3. Save main upload image (compressed if needed)
            using (var fs = File.OpenWrite(localPath))
            {
                rotatedBitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, fs);
            }
            byte[] photoBytes=  await File.ReadAllBytesAsync(localPath);
            FileInfo fileInfo = new FileInfo(localPath);
            long length = fileInfo.Length;
            // 1 MB is 1,048,576 bytes; a larger JPEG is rescaled to fit 1024x1024 rather than
            // recompressed at the same size.
            long MaxSize = 1024 * 1024; // 1MB
            if (length > MaxSize)
            {
                // Shrink the photo by reducing its dimensions.
                photoBytes = await GetThumbnail(new MemoryStream(photoBytes), (int)1024,(int)1024,
                    new ImageProcessingOptions());

                await File.WriteAllBytesAsync(localPath, photoBytes);
            }

            // 4. Generate thumbnail
            photoBytes = await GetThumbnail(new MemoryStream(photoBytes),
                (int)100, (int)100,
                new ImageProcessingOptions());
            byte[]? thumbBytes = photoBytes;
            if (thumbBytes == null ||thumbBytes.Length== 0)
            {
                throw new InvalidOperationException("Thumbnail generation failed.");
            }
            // 5. Create UI preview
            var pic = new Photo
            {
                Pic = photo,
                Thumbnail = ImageSource.FromStream(() =>
                    new MemoryStream(thumbBytes)),
                Path = localPath
            };
            
            // 6. Prepare attachment
            var attachment = new AttachmentCreateDto
            {
                ServiceEventId = (Guid)seId,
                IsApproved = true,
                AttachmentTypeId = (Guid)photoTypeId,
            };
            
            var newFileName = Path.GetExtension(localPath);
            // The local time stamp to hundredths of a second keeps keys for the same service event
            // apart; the main file and its thumbnail share it.
            var seGuid = DateTime.Now.ToString("MMddyyyy-HHmmss-ff");
            // The key reuses the cache file's extension, always ".jpg", though a shrunk image
            // holds the default format's bytes.
            var fileKey = $"{companyCode}/{seNumber}/{seNumber}_{seGuid}{newFileName}";
            var thumbnailKey = $"{companyCode}/{seNumber}/{seNumber}_{seGuid}_thumb{newFileName}";
            
            var fileDir = Path.Combine(FileSystem.CacheDirectory, companyCode, seNumber);

            // Ensure the directory exists
            Directory.CreateDirectory(fileDir);

            // Create the file path
            var thumbFileName = $"{seNumber}_{seGuid}_thumb{newFileName}";
            var thumbnailPath = Path.Combine(fileDir, thumbFileName);

            // Create the file
            await File.WriteAllBytesAsync(thumbnailPath, thumbBytes);

            try
            {
                await UploadAttachmentAsync(attachment.ServiceEventId, localPath, fileKey,
                    attachment.AttachmentTypeId, attachment.IsApproved, thumbnailPath, thumbnailKey);
                
                // The DTO gets a new client-side Id and local paths as URLs, so it describes the
                // local copies, not the server record.
                dto = new AttachmentDto
                {
                    Id = Guid.NewGuid(),
                    Url = localPath,
                    ThumbnailUrl = thumbnailPath,
                    TypeCode = typeCode,
                    CreateDate = DateTime.UtcNow
                };
            }
            catch (Exception ex)
            {
                // Any upload failure gives the same all-null result as a processing failure, so
                // callers cannot tell which step failed.
                return (success: false,dto: null,photo: null);

            }

            return (success: true, dto: dto, photo:pic);
        }
        catch (Exception ex)
        {
            return (success: false,dto: null,photo: null);   
        }
    }
}
