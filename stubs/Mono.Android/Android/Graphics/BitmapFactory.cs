// Stand-in for Mono.Android's Android.Graphics.BitmapFactory.DecodeStream: decodes JPEG/PNG/WebP/GIF/BMP through SkiaSharp into a 32-bit Bitmap, without applying EXIF orientation (as Android).
using SkiaSharp;

namespace Android.Graphics;

/// <summary>Creates bitmaps from encoded images.</summary>
public class BitmapFactory : Java.Lang.Object
{
    /// <summary>
    /// Decodes the image read from <paramref name="stream"/>'s current position; null when it
    /// cannot be decoded. The pixels are stored as decoded: EXIF orientation is not applied.
    /// </summary>
    public static Bitmap? DecodeStream(Stream? stream)
    {
        if (stream is null)
        {
            return null;
        }

        // Read into memory first: a codec made on the stream itself would close it when disposed,
        // and Android leaves the caller's stream open.
        using var data = SKData.Create(stream);
        if (data is null || data.IsEmpty)
        {
            return null;
        }
        using var codec = SKCodec.Create(data);
        if (codec is null)
        {
            return null;
        }

        var alpha = codec.Info.AlphaType == SKAlphaType.Opaque ? SKAlphaType.Opaque : SKAlphaType.Premul;
        var info = new SKImageInfo(codec.Info.Width, codec.Info.Height, SKImageInfo.PlatformColorType, alpha);
        var native = SKBitmap.Decode(codec, info);
        if (native is null)
        {
            return null;
        }
        native.SetImmutable();
        return new Bitmap(native);
    }
}
