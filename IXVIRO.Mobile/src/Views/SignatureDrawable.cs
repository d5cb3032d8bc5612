/*
 * Draws a signature from shared point arrays: each finished stroke in the given collection, then
 * the in-progress TempStroke, as black 2-unit lines. The owner changes both and must invalidate
 * its view to redraw.
 */
using System.Collections.ObjectModel;

namespace IXVIRO.Mobile.Views;

public class SignatureDrawable : IDrawable
{
    private readonly ObservableCollection<PointF[]> _strokes;
    public PointF[] TempStroke { get; set; }

    public SignatureDrawable(ObservableCollection<PointF[]> strokes)
    {
        _strokes = strokes;
        _strokes.CollectionChanged += (s, e) =>
        {
        };
    }

    public void Draw(ICanvas canvas, RectF dirtyRect)
    {
        canvas.StrokeColor = Colors.Black;
        canvas.StrokeSize = 2;

        foreach (var stroke in _strokes)
        {
            // A stroke of n points draws n-1 segments; three points give two lines, and one point
            // draws nothing.
            if (stroke.Length >= 2)
            {
                for (int i = 1; i < stroke.Length; i++)
                    canvas.DrawLine(stroke[i - 1], stroke[i]);
            }
        }

        // Draw temp stroke
        if (TempStroke != null && TempStroke.Length > 1)
        {
            for (int i = 1; i < TempStroke.Length; i++)
                canvas.DrawLine(TempStroke[i - 1], TempStroke[i]);
        }
    }
}
