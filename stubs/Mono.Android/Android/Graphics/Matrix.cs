// Stand-in for Mono.Android's Android.Graphics.Matrix: a 3x3 transform (PostRotate), kept as a SkiaSharp SKMatrix for Bitmap.CreateBitmap.
using SkiaSharp;

namespace Android.Graphics;

/// <summary>A 3x3 transformation matrix; starts as the identity.</summary>
public class Matrix : Java.Lang.Object
{
    /// <summary>An identity matrix.</summary>
    public Matrix()
    {
    }

    internal SKMatrix Value { get; private set; } = SKMatrix.Identity;

    /// <summary>
    /// Post-concatenates a rotation by <paramref name="degrees"/> (clockwise on screen, y pointing
    /// down) about (0,0): M' = R(degrees) * M. Always true, as on Android.
    /// </summary>
    public bool PostRotate(float degrees)
    {
        Value = Value.PostConcat(Rotation(degrees));
        return true;
    }

    // Sine and cosine snapped to zero near multiples of 90 degrees, as Skia does, so a quarter turn
    // maps pixel edges onto pixel edges exactly.
    private static SKMatrix Rotation(float degrees)
    {
        double radians = degrees * Math.PI / 180.0;
        float sin = SnapToZero((float)Math.Sin(radians));
        float cos = SnapToZero((float)Math.Cos(radians));
        return new SKMatrix(cos, -sin, 0, sin, cos, 0, 0, 0, 1);
    }

    private static float SnapToZero(float value) => MathF.Abs(value) <= 1f / (1 << 12) ? 0f : value;
}
