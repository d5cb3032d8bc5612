/*
 * Holds the inputs and the running layout state for drawing one problem diagram. A caller passes a
 * lambda that fills the required values through the With methods. The constructor runs that
 * lambda, checks that width, graphics, problem, number and rectangle are all present, and then
 * seeds Top from the rectangle. The drawing code afterwards reads and updates the publicly
 * settable properties as it lays out lines.
 */
using System;
using System.Drawing;
using MMProblem;

namespace IXVIRO.Common.Print;

public class DrawDiagramDto
{
    public DrawDiagramDto(Action<DrawDiagramDto> builder)
    {
        // The builder must run first, because the With setters are the only way to fill the
        // private-set properties, and Validate needs them filled.
        builder(this);
        Validate();
        // This runs after the builder, so any Top set inside the builder is overwritten by the
        // rectangle's top edge.
        Top = DiagramRectangle.Top;
    }

    public float DiagramWidth { get; private set; }
    public Graphics G { get; private set; }
    public RectangleF DiagramRectangle { get; private set; } = RectangleF.Empty;
    public float LineExtension { get; private set; }
    public bool MeasureOnly { get; private set; }
    public IXVIRO.Models.Enums.ENumberPosition NumberPosition { get; private set; }
    public string PointsDistribution { get; private set; }
    public MMProblem.MSTMProblem Problem { get; private set; }
    public int ProblemNumber { get; private set; }

    /// <summary>
    /// Height and DiagramTop start at float.MinValue rather than zero, so an assigned value can be
    /// told apart from the initial one.
    /// </summary>
    public float Height { get; set; } = float.MinValue;
    public float Top { get; set; }
    public float DiagramTop { get; set; } = float.MinValue;
    public float Left { get; set; }
    public bool FirstLine { get; set; } = true;
    public float FirstLineOffset { get; set; }
    public float FirstLineWidth { get; set; }
    public MMProblem.Language.LanguageInfo Language { get; set; }

    private void Validate()
    {
        // Each check throws a plain Exception with a coded message. A width of zero or less counts
        // as missing, and so does a ProblemNumber below 1.
        if (DiagramWidth <= 0)
        {
            throw new Exception("[EX-33306CB2] Missing 'DiagramWidth'");
        }

        if (G == null)
        {
            throw new Exception("[EX-CC22A8D4] Missing 'G'");
        }

        if (Problem == null)
        {
            throw new Exception("[EX-B2E2C842] Missing 'Problem'");
        }

        if (ProblemNumber < 1)
        {
            throw new Exception("[EX-C6C51633] Missing 'ProblemNumber'");
        }

        // RectangleF.IsEmpty is true when the width or height is zero or less, so a rectangle that
        // has a position but no area is also rejected.
        if (DiagramRectangle.IsEmpty)
        {
            throw new Exception("[EX-9CC73817] Missing 'DiagramRectangle'");
        }
    }

    public DrawDiagramDto WithDiagramRectangle(RectangleF problemRectangle)
    {
        DiagramRectangle = problemRectangle;
        return this;
    }

    public DrawDiagramDto WithDiagramWidth(float width)
    {
        DiagramWidth = width;
        return this;
    }

    public DrawDiagramDto WithGraphics(Graphics graphics)
    {
        G = graphics;
        return this;
    }

    public DrawDiagramDto WithLineExtension(float lineExtension)
    {
        LineExtension = lineExtension;
        return this;
    }

    public DrawDiagramDto WithNumberPosition(IXVIRO.Models.Enums.ENumberPosition numberPosition)
    {
        NumberPosition = numberPosition;
        return this;
    }

    public DrawDiagramDto WithPointsDistribution(string pointsDistribution)
    {
        PointsDistribution = pointsDistribution;
        return this;
    }

    public DrawDiagramDto WithProblem(MMProblem.MSTMProblem problem)
    {
        Problem = problem;
        return this;
    }

    public DrawDiagramDto WithProblemNumber(int problemNumber)
    {
        ProblemNumber = problemNumber;
        return this;
    }

    /// <summary>
    /// With no argument this turns measuring on; passing false turns it back off.
    /// </summary>
    public DrawDiagramDto WithMeasureOnly(bool measureOnly = true)
    {
        MeasureOnly = measureOnly;
        return this;
    }
}
