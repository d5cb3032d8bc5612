// Stand-in for Mono.Android's Android.Graphics.Bitmap (Width, Height, CreateScaledBitmap, CreateBitmap with a Matrix, Compress, CompressFormat): pixels held in a SkiaSharp SKBitmap, scaled, rotated and encoded through SkiaSharp.
using SkiaSharp;

namespace Android.Graphics;

/// <summary>An immutable 32-bit bitmap, as BitmapFactory decodes it.</summary>
public sealed class Bitmap : Java.Lang.Object
{
    internal Bitmap(SKBitmap native)
    {
        Native = native;
    }

    internal SKBitmap Native { get; }

    /// <summary>Width in pixels.</summary>
    public int Width => Native.Width;

    /// <summary>Height in pixels.</summary>
    public int Height => Native.Height;

    /// <summary>
    /// A bitmap of <paramref name="dstWidth"/> x <paramref name="dstHeight"/> drawn from
    /// <paramref name="src"/>, bilinear when <paramref name="filter"/> is true, nearest pixel
    /// otherwise. The same size gives <paramref name="src"/> itself, as on Android.
    /// </summary>
    public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
    {
        ArgumentNullException.ThrowIfNull(src);
        if (dstWidth <= 0 || dstHeight <= 0)
        {
            throw new ArgumentException("width and height must be > 0");
        }
        var scale = SKMatrix.CreateScale(dstWidth / (float)src.Width, dstHeight / (float)src.Height);
        return Transform(src, 0, 0, src.Width, src.Height, scale, filter);
    }

    /// <summary>
    /// The part (<paramref name="x"/>, <paramref name="y"/>, <paramref name="width"/>,
    /// <paramref name="height"/>) of <paramref name="source"/> transformed by <paramref name="m"/>.
    /// The result is as large as the transformed part's bounding box (rounded), so a quarter turn
    /// of a W x H bitmap gives H x W. The whole bitmap with no transform gives
    /// <paramref name="source"/> itself, as on Android.
    /// </summary>
    public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix? m, bool filter)
    {
        ArgumentNullException.ThrowIfNull(source);
        return Transform(source, x, y, width, height, m?.Value ?? SKMatrix.Identity, filter);
    }

    /// <summary>
    /// Encodes the bitmap to <paramref name="stream"/> in <paramref name="format"/> at
    /// <paramref name="quality"/> (0-100). True when it was written.
    /// </summary>
    public bool Compress(Bitmap.CompressFormat format, int quality, Stream stream)
    {
        ArgumentNullException.ThrowIfNull(format);
        ArgumentNullException.ThrowIfNull(stream);
        if (quality < 0 || quality > 100)
        {
            throw new ArgumentException("quality must be 0..100", nameof(quality));
        }

        using var data = Native.Encode(format.Format, quality);
        if (data is null)
        {
            return false;
        }
        data.SaveTo(stream);
        stream.Flush();
        return true;
    }

    private static Bitmap Transform(Bitmap source, int x, int y, int width, int height, SKMatrix matrix, bool filter)
    {
        if (x < 0 || y < 0)
        {
            throw new ArgumentException("x and y must be >= 0");
        }
        if (width <= 0 || height <= 0)
        {
            throw new ArgumentException("width and height must be > 0");
        }
        if (x + width > source.Width)
        {
            throw new ArgumentException("x + width must be <= bitmap.width()");
        }
        if (y + height > source.Height)
        {
            throw new ArgumentException("y + height must be <= bitmap.height()");
        }

        if (x == 0 && y == 0 && width == source.Width && height == source.Height && matrix.IsIdentity)
        {
            return source;
        }

        var part = new SKRect(0, 0, width, height);
        var bounds = matrix.MapRect(part);
        int newWidth = RoundLikeJava(bounds.Width);
        int newHeight = RoundLikeJava(bounds.Height);
        if (newWidth <= 0 || newHeight <= 0)
        {
            throw new ArgumentException("width and height must be > 0");
        }

        bool rectStaysRect = matrix.Persp0 == 0 && matrix.Persp1 == 0 &&
            ((matrix.SkewX == 0 && matrix.SkewY == 0) || (matrix.ScaleX == 0 && matrix.ScaleY == 0));
        var alpha = rectStaysRect && source.Native.AlphaType == SKAlphaType.Opaque ? SKAlphaType.Opaque : SKAlphaType.Premul;

        var result = new SKBitmap(new SKImageInfo(newWidth, newHeight, SKImageInfo.PlatformColorType, alpha));
        using (var canvas = new SKCanvas(result))
        using (var image = SKImage.FromBitmap(source.Native))
        using (var paint = new SKPaint { IsAntialias = !rectStaysRect })
        {
            canvas.Clear(SKColors.Transparent);
            canvas.Translate(-bounds.Left, -bounds.Top);
            canvas.Concat(in matrix);
            var sampling = filter
                ? new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear)
                : new SKSamplingOptions(SKFilterMode.Nearest, SKMipmapMode.None);
            canvas.DrawImage(image, SKRect.Create(x, y, width, height), part, sampling, paint);
        }
        result.SetImmutable();
        return new Bitmap(result);
    }

    // java.lang.Math.round: floor(v + 0.5).
    private static int RoundLikeJava(float value) => (int)MathF.Floor(value + 0.5f);

    /// <summary>The formats a bitmap can be compressed to.</summary>
    public sealed class CompressFormat : Java.Lang.Object
    {
        private CompressFormat(SKEncodedImageFormat format)
        {
            Format = format;
        }

        internal SKEncodedImageFormat Format { get; }

        /// <summary>JPEG, lossy at the given quality.</summary>
        public static CompressFormat Jpeg { get; } = new(SKEncodedImageFormat.Jpeg);

        /// <summary>WebP, lossy at the given quality.</summary>
        public static CompressFormat Webp { get; } = new(SKEncodedImageFormat.Webp);
    }
}
