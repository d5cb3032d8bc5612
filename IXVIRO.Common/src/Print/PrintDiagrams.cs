/*
 * Prints one page per tournament round, laying that round's problem diagrams out in a grid. For
 * each page it builds a PrintParams from the page's Graphics, the round and the print settings.
 * That object works out the rows, columns, font, diagram size and one bounding box per problem.
 * The page is abandoned if no font fits. After the base page and an optional solver header,
 * DrawDiagrams draws each problem into its box, with optional dashed separators. CurrentRound and
 * CurrentPage advance together, so each page shows the next round until the rounds or the
 * requested page range run out.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using MMProblem;
using IXVIRO.Models;
using IXVIRO.Models.ConfigData;
using IXVIRO.Models.DB.Rounds;
using IXVIRO.Models.Enums;

namespace IXVIRO.Common.Print
{
    public class PrintDiagrams : PrintTournamentBase
    {
        public PrintDiagrams(WCfg cfg, XTournament t)
            : base(cfg, t)
        {
            // Diagram pages never get problem boxes. PrintInfo is added only when the tournament
            // does not show print sheets; it makes PrintParams reserve header space and makes this
            // class draw the solver header.
            PrintFlags = EPrintFlags.NoProblemBoxes;
            if (!t.ShowPrintSheets)
                PrintFlags |= EPrintFlags.PrintInfo;
        }

        public override FormEnum FormType
        {
            get { return FormEnum.PrintDiagrams; }
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            MRoundInfo ri = Tourney.Rounds[CurrentRound];
            Graphics g = e.Graphics;
            // The FontMatrix is rebuilt from this page's Graphics, and PrintParams measures text
            // through it.
            FM = new FontMatrix(g);

            // The print area is the page inset by Margin_ on all four sides.
            RectangleF rcPrintArea = new RectangleF(
                                            Margin_, Margin_,
                                            Width_ - 2 * Margin_, Height_ - 2 * Margin_);

            PParams = new PrintParams(b => 
                                        b.WithParent(this)
                                        .WithGraphics(g)
                                        .WithPrintFlags(PrintFlags)
                                        .WithRoundInfo(ri)
                                        .WithPrintArea(rcPrintArea)
                                        .WithFonts(FM)
                                        .WithPrintSettings(PrintSettings_)
                                        .WithCurrentRound(CurrentRound));
            // A negative EmSizeIdx means the PrintParams font search ran past index 0 without a
            // fitting diagram size. The page then returns before anything is drawn and before
            // CurrentRound or HasMorePages change.
            if (PParams.EmSizeIdx < 0)
                return;

            FontIndex = PParams.FontIdx;
            EmSizeIndex = PParams.EmSizeIdx;

            base.OnPrintPage(e);
            if (PrintFlags.HasFlag(EPrintFlags.PrintInfo))
                DrawSolverHeader(g);
            DrawDiagrams(g);

            CurrentRound++;
            CurrentPage++;
            // Example: with 3 rounds, the page for round 2 raises CurrentRound to 3 and printing
            // stops. With range printing and ToPage 2, printing stops after the second page even
            // if rounds remain.
            e.HasMorePages = CurrentRound < Tourney.NumberOfRounds
                            && (!RangePrinting || CurrentPage <= PrinterSettings.ToPage);
        }

        /// <summary>
        /// Walks the grid in row-major order and draws problem row * Cols + col into its
        /// precomputed bounding box. A cell past the round's problem count ends that row, and so
        /// leaves the rest of the grid empty.
        /// </summary>
        private void DrawDiagrams(Graphics g)
        {
            MRoundInfo ri = Tourney.Rounds[CurrentRound];
            Pen separatorLine = new Pen(new SolidBrush(Color.Gray)) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dash };

            for (int row = 0; row < PParams.Rows; row++)
            {
                float maxBottom = 0;
                for (int col = 0; col < PParams.Cols; col++)
                {
                    int problemIndex = row * PParams.Cols + col;
                    if (problemIndex >= ri.NumberOfProblems)
                        break;

                    RoundProblem rp = ri[problemIndex];

                    //points distribution
                    string pointsDistribution = null;
                    bool changed;
                    // Points text is built when the problem asks for it or its stipulation falls
                    // in the BengalMate group, and only if it has variations. Example:
                    // VariationsPoints {2, 3} gives "(2 / 3)".
                    if ((rp.PrintPointsDistribution || 
                         MRoundInfo.GetProblemGroup(rp.Stipulation, out changed) == EProblemGroup.BengalMate)
                            && rp.NumberOfVariations > 0)
                    {
                        List<string> s = rp.VariationsPoints.ConvertAll(x => x.ToString());
                        pointsDistribution = "(" + string.Join(" / ", s) + ")";
                    }

                    //problem #
                    RectangleF bc = PParams.BoundingBoxes[problemIndex];
                    // Every box in a row shares the same top and height from PrintParams, so the
                    // last box's bottom is also the row's bottom.
                    maxBottom = bc.Bottom;
                    RectangleF problemRc = new RectangleF(bc.Left, bc.Top, bc.Width, bc.Height);
                    if (PrintFlags.HasFlag(EPrintFlags.PrintInfo))
                        problemRc.Width = PParams.DiagramSizeU; //Kludge when solution flag is set

                    DrawDiagram(b => b.WithGraphics(g)
                                    .WithProblem(rp.Problem)
                                    .WithLineExtension(PParams.LineExtension)
                                    .WithDiagramRectangle(problemRc)
                                    .WithProblemNumber(ri.FirstProblemID + problemIndex)
                                    .WithDiagramWidth(PParams.DiagramSizeU)
                                    .WithNumberPosition(PParams.NumberPosition)
                                    .WithPointsDistribution(pointsDistribution),
                                out DrawDiagramDto dd);
                    // Top_ follows where DrawDiagram reports the drawn diagram ends.
                    Top_ = dd.Top;

                    // Vertical separators are drawn only during the first row, halfway between
                    // this box and the next one. Each runs from that row's top down to the bottom
                    // margin, so it spans every row below.
                    if (PrintSettings_.LineBetweenDiagrams && row == 0 && col < PParams.Cols - 1)
                    {   //separator line vertical
                        float x = (float)((bc.Right + PParams.BoundingBoxes[problemIndex + 1].Left) / 2);
                        g.DrawLine(separatorLine, x, bc.Top, x, Height_ - Margin_);
                    }
                }

                // A horizontal separator is drawn only if a following row holds at least one
                // problem. It sits halfway between this row's bottom and the next row's top.
                if (PrintSettings_.LineBetweenDiagrams && row < PParams.Rows - 1
                    && (row + 1) * PParams.Cols < ri.NumberOfProblems)
                {   //separator line horizontal
                    int nextRowFirstIndex = (row + 1) * PParams.Cols;
                    float nextRowTop = PParams.BoundingBoxes[nextRowFirstIndex].Top;
                    float y = (maxBottom + nextRowTop) / 2.0f;
                    g.DrawLine(separatorLine, Margin_, y, Width_ - Margin_, y);
                }
            }
        }
    }
}
