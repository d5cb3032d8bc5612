// Stand-in for Microsoft.Maui.Graphics' Android PlatformBitmapExportContext: a bitmap with an ICanvas drawing into it (through SkiaSharp) and a PNG export.
using SkiaSharp;

namespace Microsoft.Maui.Graphics.Platform;

/// <summary>
/// A <paramref name="width"/> x <paramref name="height"/> (times the display scale) transparent
/// 32-bit bitmap; <see cref="Canvas"/> draws into it and <see cref="WriteToStream"/> writes it as PNG.
/// </summary>
public class PlatformBitmapExportContext : BitmapExportContext
{
    private readonly SKBitmap _bitmap;
    private readonly SKCanvas _skCanvas;
    private readonly SkiaBitmapCanvas _canvas;

    /// <summary>
    /// A bitmap of <paramref name="width"/> x <paramref name="height"/> units at
    /// <paramref name="displayScale"/> pixels per unit; <paramref name="useHighQuality"/> turns on
    /// anti-aliasing.
    /// </summary>
    public PlatformBitmapExportContext(int width, int height, float displayScale, int dpi, bool useHighQuality, bool disposeCanvas)
        : base(width, height, dpi)
    {
        if (width <= 0 || height <= 0)
        {
            throw new ArgumentException("width and height must be > 0");
        }
        if (!(displayScale > 0))
        {
            throw new ArgumentOutOfRangeException(nameof(displayScale), displayScale, "The display scale must be > 0.");
        }

        int pixelWidth = (int)MathF.Ceiling(width * displayScale);
        int pixelHeight = (int)MathF.Ceiling(height * displayScale);
        _bitmap = new SKBitmap(new SKImageInfo(pixelWidth, pixelHeight, SKImageInfo.PlatformColorType, SKAlphaType.Premul));
        _skCanvas = new SKCanvas(_bitmap);
        _skCanvas.Clear(SKColors.Transparent);
        _skCanvas.Scale(displayScale);
        _canvas = new SkiaBitmapCanvas(_skCanvas, displayScale, useHighQuality);
    }

    /// <summary>The canvas drawing into the bitmap.</summary>
    public override ICanvas Canvas => _canvas;

    /// <summary>Not available in this stand-in: the app exports through WriteToStream.</summary>
    public override IImage Image =>
        throw new NotSupportedException("PlatformBitmapExportContext.Image is not available in this stand-in; use WriteToStream.");

    /// <summary>Writes what was drawn so far to <paramref name="stream"/> as PNG.</summary>
    public override void WriteToStream(Stream stream)
    {
        ArgumentNullException.ThrowIfNull(stream);
        _skCanvas.Flush();
        using var data = _bitmap.Encode(SKEncodedImageFormat.Png, 100)
            ?? throw new InvalidOperationException("PNG encoding failed.");
        data.SaveTo(stream);
    }
}
