// Stand-in for Microsoft.Maui.Graphics' platform canvas behind PlatformBitmapExportContext.Canvas: the ICanvas members the signature export uses (stroke and fill colours, stroke size, lines, filled rectangles), drawn through SkiaSharp.
using System.Numerics;
using Microsoft.Maui.Graphics.Text;
using SkiaSharp;

namespace Microsoft.Maui.Graphics.Platform;

/// <summary>
/// ICanvas on a SkiaSharp canvas. Strokes and fills start black, the stroke 1 unit wide with
/// butt ends, as a MAUI canvas does. Members the app does not use throw NotSupportedException.
/// </summary>
internal sealed class SkiaBitmapCanvas : ICanvas
{
    private readonly SKCanvas _canvas;
    private readonly SKPaint _stroke;
    private readonly SKPaint _fill;

    public SkiaBitmapCanvas(SKCanvas canvas, float displayScale, bool antialias)
    {
        _canvas = canvas;
        DisplayScale = displayScale;
        _stroke = new SKPaint
        {
            Style = SKPaintStyle.Stroke,
            Color = SKColors.Black,
            StrokeWidth = 1,
            StrokeCap = SKStrokeCap.Butt,
            StrokeJoin = SKStrokeJoin.Miter,
            IsAntialias = antialias,
        };
        _fill = new SKPaint
        {
            Style = SKPaintStyle.Fill,
            Color = SKColors.Black,
            IsAntialias = antialias,
        };
    }

    public float DisplayScale { get; set; }

    public float StrokeSize
    {
        set => _stroke.StrokeWidth = value;
    }

    public Color StrokeColor
    {
        set => _stroke.Color = ToSkia(value);
    }

    public Color FillColor
    {
        set => _fill.Color = ToSkia(value);
    }

    public void DrawLine(float x1, float y1, float x2, float y2) => _canvas.DrawLine(x1, y1, x2, y2, _stroke);

    public void FillRectangle(float x, float y, float width, float height) =>
        _canvas.DrawRect(SKRect.Create(x, y, width, height), _fill);

    // A null colour draws nothing, as in MAUI's canvases.
    private static SKColor ToSkia(Color? color) => color is null
        ? SKColors.Transparent
        : new SKColor(
            (byte)Math.Round(Math.Clamp(color.Red, 0f, 1f) * 255),
            (byte)Math.Round(Math.Clamp(color.Green, 0f, 1f) * 255),
            (byte)Math.Round(Math.Clamp(color.Blue, 0f, 1f) * 255),
            (byte)Math.Round(Math.Clamp(color.Alpha, 0f, 1f) * 255));

    private static NotSupportedException Unsupported([System.Runtime.CompilerServices.CallerMemberName] string member = "") =>
        new($"ICanvas.{member} is not available in this stand-in; the app does not use it.");

    /// <summary>
    /// From here to the end, this stub throws NotSupportedException, whereas MAUI's platform canvas
    /// carries out each of these members. There, dash patterns, fonts, text, paths, arcs, ellipses,
    /// transforms, clipping, shadows, images and SaveState/RestoreState all draw or change state.
    /// </summary>
    public float MiterLimit { set => throw Unsupported(); }
    public LineCap StrokeLineCap { set => throw Unsupported(); }
    public LineJoin StrokeLineJoin { set => throw Unsupported(); }
    public float[] StrokeDashPattern { set => throw Unsupported(); }
    public float StrokeDashOffset { set => throw Unsupported(); }
    public Color FontColor { set => throw Unsupported(); }
    public IFont Font { set => throw Unsupported(); }
    public float FontSize { set => throw Unsupported(); }
    public float Alpha { set => throw Unsupported(); }
    /// <summary>
    /// Anti-aliasing is fixed by the constructor argument for both paints in this stub, while
    /// MAUI's canvas lets Antialias be switched between draw calls.
    /// </summary>
    public bool Antialias { set => throw Unsupported(); }
    public BlendMode BlendMode { set => throw Unsupported(); }

    public void DrawPath(PathF path) => throw Unsupported();
    public void FillPath(PathF path, WindingMode windingMode) => throw Unsupported();
    public void SubtractFromClip(float x, float y, float width, float height) => throw Unsupported();
    public void ClipPath(PathF path, WindingMode windingMode = WindingMode.NonZero) => throw Unsupported();
    public void ClipRectangle(float x, float y, float width, float height) => throw Unsupported();
    public void DrawArc(float x, float y, float width, float height, float startAngle, float endAngle, bool clockwise, bool closed) => throw Unsupported();
    public void FillArc(float x, float y, float width, float height, float startAngle, float endAngle, bool clockwise) => throw Unsupported();
    public void DrawRectangle(float x, float y, float width, float height) => throw Unsupported();
    public void DrawRoundedRectangle(float x, float y, float width, float height, float cornerRadius) => throw Unsupported();
    public void FillRoundedRectangle(float x, float y, float width, float height, float cornerRadius) => throw Unsupported();
    public void DrawEllipse(float x, float y, float width, float height) => throw Unsupported();
    public void FillEllipse(float x, float y, float width, float height) => throw Unsupported();
    public void DrawString(string value, float x, float y, HorizontalAlignment horizontalAlignment) => throw Unsupported();
    public void DrawString(string value, float x, float y, float width, float height, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment, TextFlow textFlow = TextFlow.ClipBounds, float lineSpacingAdjustment = 0) => throw Unsupported();
    public void DrawText(IAttributedText value, float x, float y, float width, float height) => throw Unsupported();
    public void Rotate(float degrees, float x, float y) => throw Unsupported();
    public void Rotate(float degrees) => throw Unsupported();
    public void Scale(float sx, float sy) => throw Unsupported();
    public void Translate(float tx, float ty) => throw Unsupported();
    public void ConcatenateTransform(Matrix3x2 transform) => throw Unsupported();
    public void SaveState() => throw Unsupported();
    public bool RestoreState() => throw Unsupported();
    public void ResetState() => throw Unsupported();
    public void SetShadow(SizeF offset, float blur, Color color) => throw Unsupported();
    public void SetFillPaint(Paint paint, RectF rectangle) => throw Unsupported();
    public void DrawImage(IImage image, float x, float y, float width, float height) => throw Unsupported();
    public SizeF GetStringSize(string value, IFont font, float fontSize) => throw Unsupported();
    public SizeF GetStringSize(string value, IFont font, float fontSize, HorizontalAlignment horizontalAlignment, VerticalAlignment verticalAlignment) => throw Unsupported();
}
