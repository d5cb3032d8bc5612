/*
 * Computes the page layout for one round's diagrams: the grid size, the largest diagram width that
 * fits vertically, the font and em-size chosen, the horizontal gap, and one bounding rectangle per
 * problem. All the work runs in the constructor. CalcBoundingBoxes sets rows and columns from the
 * problem count and page orientation. It then walks font sizes from largest to smallest, and for
 * each one bisects a diagram width between 3.5 cm and 8 cm by measuring every row through the
 * parent's DrawDiagram in measure-only mode. Measuring reads Cols, Rows, LineExtension and
 * NumberPosition, so these must be set before row heights are taken. GroupFairyPieces is an
 * independent static helper that packs fairy-piece footer items into lines.
 */
using System;
using System.Drawing;
using System.Linq;
using MMProblem;
using IXVIRO.Models.ConfigData;
using IXVIRO.Models.ConfigData.Print;
using IXVIRO.Models.Enums;
using IXVIRO.Models.DB.Rounds;
using System.Collections.Generic;
using static System.Math;

namespace IXVIRO.Common.Print
{
    public class PrintParams
    {
        #region Properties

        public int Cols { get; private set; }
        public int Rows { get; private set; }
        public float LineExtension { get; private set; }
        /// <summary>
        /// Holds one rectangle per problem, indexed by the problem's position in the round, and
        /// stays null until SetColsAndRows allocates it.
        /// </summary>
        public RectangleF[] BoundingBoxes { get; set; }
        public int FontIdx { get; private set; }
        public int EmSizeIdx { get; private set; }
        /// <summary>
        /// Stays 0 until a font and size combination fits, and CalcBoundingBoxes relies on that
        /// value.
        /// </summary>
        public float DiagramSizeU { get; private set; }
        public ENumberPosition NumberPosition { get; set; }
        
        #endregion Properties


        #region Constants

        /// <summary>
        /// These bound the diagram width search, in units of 3.937 per mm. CalcColumnWidth also
        /// rejects columns narrower than the minimum.
        /// </summary>
        private const float kMinDiagramSizeU = 137.795f; // 3.5cm -> U
        private const float kMaxDiagramSizeU = 314.960f; // 8cm -> U

        #endregion Constant

        #region Fields

        private readonly PrintParamsDto _dto;
        #endregion Fields

        #region Construction

        /// <summary>
        /// The whole layout is computed here, so the object is complete once it has been
        /// constructed.
        /// </summary>
        public PrintParams(Action<PrintParamsDto> options)
        {
            _dto = new PrintParamsDto(options);
            CalcBoundingBoxes();
        }

        #endregion Construction

        #region Operations

        /// <summary>
        /// Each row's height is the tallest measured diagram in it, including the number and points
        /// text. Diagrams are measured at width diagramSize inside a square cell columnWidth wide,
        /// using the current LineExtension and NumberPosition. A row with no problems gets 0.
        /// </summary>
        private float[] CalcRowHeights(float columnWidth,
                                         MRoundInfo ri,
                                         Graphics g,
                                         float diagramSize)
        {
            float[] heights = new float[Rows];

            for (int row = 0; row < Rows; row++)
            {
                // Start below any real height so Max picks the first measured value; rows past the
                // last problem are set to 0 below.
                heights[row] = int.MinValue;

                for (int col = 0; col < Cols; col++)
                {
                    int problemIndex = row * Cols + col;
                    if (problemIndex >= ri.NumberOfProblems)
                        break;

                    RoundProblem rp = ri[problemIndex];

                    string pointsDistribution = null;
                    bool changed;
                    if ((rp.PrintPointsDistribution 
                            || MRoundInfo.GetProblemGroup(rp.Stipulation, out changed) == EProblemGroup.BengalMate)
                         && rp.NumberOfVariations > 0)
                    {   // For points distribution (xx points)
                        List<string> s = rp.VariationsPoints.ConvertAll(x => x.ToString());
                        pointsDistribution = "(" + string.Join(" / ", s) + ")";
                    }

                    // The measuring rectangle only fixes the available width; its height is set
                    // equal to it.
                    RectangleF problemRc = new RectangleF(0, 0, columnWidth, columnWidth);
                    _dto.Parent.DrawDiagram(b => b.WithMeasureOnly(true)
                                                .WithGraphics(g)
                                                .WithLineExtension(LineExtension)
                                                .WithProblem (rp.Problem)
                                                .WithDiagramRectangle(problemRc)
                                                .WithProblemNumber(ri.FirstProblemID + problemIndex)
                                                .WithDiagramWidth(diagramSize)
                                                .WithNumberPosition(NumberPosition)
                                                .WithPointsDistribution(pointsDistribution),
                                            out DrawDiagramDto dd);

                    // Example: measured heights of 180 and 200 in one row leave a row height of
                    // 200.
                    heights[row] = Max(heights[row], dd.Height);
                }
                if (heights[row] == int.MinValue)
                    heights[row] = 0;
            }

            return heights;
        }

        public static int GroupFairyPieces(Graphics g,
                                            MFairyPieceFooterItemList fp,
                                            FontItem font,
                                            float width)
        {
            if (fp == null || fp.Items.Count == 0)
                return 0;

            SizeF size;
            foreach (MFairyPieceFooterItem fpf in fp.Items)
            {   // Reset line-index and calculate width
                fpf.LineIndex = -1;
                size = g.MeasureString("=" + fpf.Name, font.Font);
                float sWidth = size.Width;
                // An item's width is its "=Name" text plus one font height for each of its
                // colours.
                fpf.Width = sWidth + fpf.Colors.Count * font.Height;  // Width for each fairy-piece
            }

            size = g.MeasureString(" ", font.Font);
            float spaceWidth = size.Width;
            int curLineIndex = 0;
            fp.Items[0].LineIndex = curLineIndex;
            // pos is the running x position on the current line: a two-space indent plus the first
            // item's width.
            float pos = 2 * spaceWidth + fp.Items[0].Width;

            while (fp.Items.Exists(x => x.LineIndex == -1))
            {   // Move fairy pieces to existing lines
                bool foundFit = false;
                foreach (MFairyPieceFooterItem item in fp.Items.Where(x => x.LineIndex == -1))
                {
                    // The fit test also counts one trailing space. Example: with width 500, a
                    // space of 5 and pos 210, an item of 280 needs 495 < 500, so it fits and pos
                    // becomes 495.
                    if (pos + item.Width + spaceWidth < width)
                    {
                        item.LineIndex = curLineIndex;
                        pos += item.Width + spaceWidth;
                        foundFit = true; 
                        break;
                    }
                }

                if (!foundFit)
                {   // New line
                    curLineIndex++;
                    var first = fp.Items.First(x =>  x.LineIndex == -1);
                    first.LineIndex = curLineIndex;
                    pos = 2 * spaceWidth + first.Width;
                }
            }

            return curLineIndex + 1;
        }

        /// <summary>
        /// Returns true when the row heights plus one minDistU gap per row are strictly less than
        /// height. LineExtension is recomputed first because the row measurement reads it.
        /// </summary>
        private bool IsDiagramSizeOk(float diagramSize,
                                     Graphics g,
                                     float height,
                                     float columnWidth,
                                     MRoundInfo ri,
                                     float minDistU)
        {
            CalculateLineExtension(diagramSize);
            return CalcRowHeights(columnWidth, ri, g, diagramSize).Sum() + Rows * minDistU < height;
        }

        /// <summary>
        /// Picks the grid from the problem count; for example, 7 problems give 3 rows by 3 columns.
        /// Landscape swaps rows and columns. WhiteAfterProblem becomes TopLeft, or BottomLeft for
        /// 17 or more problems, and every other position is kept. More than 30 problems throws,
        /// which CalcBoundingBoxes catches with DiagramSizeU still 0.
        /// </summary>
        private PrintParams SetColsAndRows(MRoundInfo ri, PrintSettings ps)
        {
            int numberOfProblems = ri.NumberOfProblems;

            ENumberPosition ppnp = ps.NumberPosition;
            NumberPosition = ppnp == ENumberPosition.WhiteAfterProblem ? ENumberPosition.TopLeft : ppnp;
            ENumberPosition npBottom = ppnp == ENumberPosition.WhiteAfterProblem ?
                                                    ENumberPosition.BottomLeft : ppnp;

            switch (numberOfProblems)
            {
                case 1:
                case 2:
                case 3:
                    Cols = 1;
                    Rows = numberOfProblems;
                    break;
                case 4:
                    Rows = 2;
                    Cols = 2;
                    break;
                case 5:
                case 6:
                    Rows = 3;
                    Cols = 2;
                    break;
                case 7:
                case 8:
                case 9:
                    Rows = 3;
                    Cols = 3;
                    break;
                case 10:
                case 11:
                case 12:
                    Rows = 4;
                    Cols = 3;
                    break;
                case 13:
                case 14:
                case 15:
                case 16:
                    Cols = 4;
                    Rows = 4;
                    break;
                case 17:
                case 18:
                case 19:
                case 20:
                    Cols = 4;
                    Rows = 5;
                    NumberPosition = npBottom;
                    break;
                case 21:
                case 22:
                case 23:
                case 24:
                    Cols = 4;
                    Rows = 6;
                    NumberPosition = npBottom;
                    break;
                case 25:
                case 26:
                case 27:
                case 28:
                case 29:
                case 30:
                    Cols = 5;
                    Rows = 6;
                    NumberPosition = npBottom;
                    break;
                default:
                    throw new InvalidProgramException("[EX-BEDA3E71] The maximum number is 30!");
            }

            if (ps.PageOrientation == EPageOrientation.Landscape)
            {
                int tmp = Cols; // Exchange cols and rows in Landscape
                Cols = Rows;
                Rows = tmp;
            }

            // The array is sized to the problem count rather than Rows * Cols, so grid cells past
            // the last problem have no entry.
            BoundingBoxes = new RectangleF[ri.NumberOfProblems];

            return this;
        }
        /// <summary>
        /// Resets DiagramSizeU to 0, which CalcBoundingBoxes treats as "no fit yet". The distance
        /// setting is converted at 3.937 units per mm.
        /// </summary>
        private PrintParams SetVariables1(out float distanceBetweenDiagrams)
        {
            //diagram size in units (1mm = 3.937 u)
            DiagramSizeU = 0; 
            distanceBetweenDiagrams = _dto.PS.DistanceBetweenDiagrams * 3.9370f; // 0.1cm
            return this;
        }


        /// <summary>
        /// Example: width 700, 3 columns and a distance of 20 give (700 - 40) / 3 = 220. Anything
        /// under the 3.5 cm minimum throws.
        /// </summary>
        private PrintParams CalcColumnWidth(float width,
                                            float distBetweenDiagrams,
                                            out float columnWidth)
        {
            columnWidth = (width - (Cols - 1) * distBetweenDiagrams) / Cols;
            if (columnWidth < kMinDiagramSizeU)
                throw new Exception("[EX-3F20101B] Unexpected!");

            return this;
        }

        /// <summary>
        /// If the 8 cm maximum fits, it is used. If the 3.5 cm minimum does not fit, float.MinValue
        /// is returned so the caller tries a smaller font. Otherwise the size is bisected with
        /// dsMinU as the largest size known to fit. The search stops when a fitting midpoint lies
        /// within 1 mm of dsMinU, so the result has always passed the fit test.
        /// </summary>
        private PrintParams CalcDiagramSize(Graphics g,
                                            float columnWidth,
                                            float height,
                                            float minDistU,
                                            MRoundInfo ri,
                                            out float diagramSize)
        {
            float dsMinU = kMinDiagramSizeU;
            float dsMaxU = kMaxDiagramSizeU;
            if (IsDiagramSizeOk(dsMaxU, g, height, columnWidth, ri, minDistU))
            {   // Default = kMaxDiagramSizeU
                diagramSize = dsMaxU;
                return this;
            }
            else if (!IsDiagramSizeOk(dsMinU, g, height, columnWidth, ri, minDistU))
            {
                diagramSize = float.MinValue;
                return this;
            }

            float epsilon = 3.937f; // = 1mm
            while (true)
            {
                // Example: the first midpoint is (137.795 + 314.960) / 2 ≈ 226.4. If it fits, it
                // becomes dsMinU and the next try is ≈ 270.7.
                diagramSize = (dsMinU + dsMaxU) / 2;
                if (IsDiagramSizeOk(diagramSize, g, height, columnWidth, ri, minDistU))
                {
                    if (Abs(diagramSize - dsMinU) <= epsilon)
                        break;
                    else
                        dsMinU = diagramSize;
                }
                else
                {
                    dsMaxU = diagramSize;
                }
            }

            return this;
        }

        /// <summary>
        /// Spreads the width left over after Cols diagrams into gaps between them. If neither
        /// PrintDirections nor PrintInfo is set, it divides by Cols, which leaves half a gap at
        /// each outer edge, matching the left offset in CalcBoundingBoxes. Otherwise it divides by
        /// Cols - 1. A single column gives 0, and negative results are clamped to 0. Example: width
        /// 700 and 3 diagrams of 200 give 100 / 3 ≈ 33.3.
        /// </summary>
        private float CalculateLineExtension(float diagramSize)
        {
            EPrintFlags f = _dto.PrintFlags;
            bool lastCol = !f.HasFlag(EPrintFlags.PrintDirections) && !f.HasFlag(EPrintFlags.PrintInfo);
            int cols = lastCol ? Cols : Cols - 1;
            LineExtension = Cols == 1 ? 0 : (_dto.PrintArea.Width - Cols * diagramSize) / cols;
            LineExtension = Max(0, LineExtension);

            return LineExtension;
        }

        private void CalcBoundingBoxes()
        {
            Graphics g = _dto.G;
            EPrintFlags f = _dto.PrintFlags;
            RectangleF pa = _dto.PrintArea;
            MRoundInfo ri = _dto.RoundInfo;
            FontMatrix fm = _dto.Fonts;

            try
            {
                SetColsAndRows(_dto.RoundInfo, _dto.PS)
                                        .SetVariables1( out float distanceBetweenDiagrams)
                                        .CalcColumnWidth(pa.Width, distanceBetweenDiagrams, out float columnWidth);

                //check if diagram size is sufficent, otherwise try smaller fonts
                for (FontIdx = (int)EMaxResolution.Lasermat1x; FontIdx >= 0; FontIdx--)
                {
                    for (EmSizeIdx = (int)EFontEmSize.Em64; EmSizeIdx >= 0; EmSizeIdx--)
                    {
                        // The candidate font set is installed on the parent before any measuring
                        // for this pair.
                        _dto.Parent.Fonts = FontItemList.Create(g, FontIdx, EmSizeIdx, null);
                        FontItemList pFonts = fm[FontIdx, EmSizeIdx];

                        //available height needed for header text
                        float h = pFonts[EFontID.HeaderLarge].Height
                                    + pFonts[EFontID.HeaderMedium].Height
                                    + 2f * 39.3700787401575f / 10f; // 2mm

                        // With PrintInfo set, two more medium lines are reserved, each with 4 mm
                        // of spacing. The first round also gets another 7/6 of one such line when
                        // the print settings ask for info.
                        if (f.HasFlag(EPrintFlags.PrintInfo)) //flag for "with solution"
                        {   //available height needed for solver header
                            float dh = fm[FontIdx, EmSizeIdx][EFontID.HeaderMedium].Height + 4 * 39.3700787401575f / 10f;
                            h += 2 * dh;
                            if (_dto.PS.PrintInfo && _dto.CurrentRound == 0) //only first round gets additional lines
                                h += 7 * dh / 6;
                        }

                        float height = pa.Height - h;

                        //check if diagram size is smaller than the minimum size
                        CalcDiagramSize(g,
                                        columnWidth,
                                        height,
                                        distanceBetweenDiagrams,
                                        ri,
                                        out float diagramSize);
                        // float.MinValue, or any size under the minimum, means this font pair is
                        // too large.
                        if (diagramSize < kMinDiagramSizeU)
                            continue; //try smaller font

                        DiagramSizeU = diagramSize;
                        bool lastCol = !f.HasFlag(EPrintFlags.PrintDirections) 
                                        && !f.HasFlag(EPrintFlags.PrintInfo);
                        float distBetweenDiagrams = CalculateLineExtension(DiagramSizeU);

                        float[] heights = CalcRowHeights(columnWidth, ri, g, DiagramSizeU);
                        // Leftover vertical space is shared equally among rows. Half of it goes
                        // above the first row and a full share between rows. Example: height 900
                        // with two rows of 400 gives minDist 50, so the rows start 25 and 475
                        // below the header.
                        float minDist = Rows == 1 ? 0 : (height - heights.Sum()) / Rows;

                        float rowTop = pa.Top + h + minDist / 2;    //First row start

                        for (int row = 0; row < Rows; row++)
                        {
                            float left = pa.Left;
                            if (lastCol)
                                left += distBetweenDiagrams / 2;

                            for (int col = 0; col < Cols; col++)
                            {
                                int problemIndex = row * Cols + col;
                                if (problemIndex >= ri.NumberOfProblems)
                                    break;

                                BoundingBoxes[problemIndex] =
                                    new RectangleF(left, rowTop, DiagramSizeU, heights[row]);

                                left += DiagramSizeU + distBetweenDiagrams;
                            }

                            rowTop += heights[row] + minDist;
                        }

                        // DiagramSizeU is nonzero here because a size at least the minimum was
                        // accepted, so both loops end.
                        if (DiagramSizeU != 0)
                            break;//Found font

                    }//EmSizeIdx

                    if (DiagramSizeU != 0) //Found font
                        break;//FontIdx
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion Operations
    }
}
