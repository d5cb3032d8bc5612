/*
 * Lays out and prints a tournament's problem solutions, one page per print-page event. On the
 * first page of a job, every problem is measured once with the default fonts. The header, solution
 * matrix, comment, points table and YACPDB line are each measured and stacked, and the resulting
 * boxes are flowed into rows and pages. Printing then takes one of two paths. With diagrams, up to
 * three problems share a page beside their diagrams, and fonts shrink until each solution fits.
 * Without diagrams, the precomputed boxes are drawn until one is flagged NewPage. CurrentRound,
 * CurrentProblem and CurrentPage carry progress between callbacks, and OnBeginPrint drops the
 * cached layout.
 */
using MMProblem;
using MMProblem.Helpers;
using MMUtil;
using MMUtil.Translation;
using IXVIRO.Common.Print.PrintCellNS;
using IXVIRO.Models;
using IXVIRO.Models.Belgrade;
using IXVIRO.Models.ConfigData.Print;
using IXVIRO.Models.DB.Competitors;
using IXVIRO.Models.DB.Rounds;
using IXVIRO.Models.Enums;
using IXVIRO.Models.MQuery;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Windows.Forms;

namespace IXVIRO.Common.Print
{
	public class PrintSolutions : PrintTournamentBase
	{
		/// <summary>
		/// Index, within CurrentRound, of the next problem to print; it persists between page
		/// callbacks.
		/// </summary>
		int CurrentProblem;
		/// <summary>
		/// Padding added around and between solution sections; measuring and printing add it at
		/// matching places so measured boxes hold what is drawn.
		/// </summary>
		protected const float kSolutionMargin = 7.874f;

		/// <summary>
		/// Layout cache with one item per problem, indexed [round, problem]; built lazily on the
		/// first page after OnBeginPrint clears it.
		/// </summary>
		protected SolutionGroupsItemList Groups_;

		/// <summary>
		/// Problem numbers (FirstProblemID + index) whose solution fit beside its diagram with none
		/// of the tried fonts; those are printed with the default-font layout instead.
		/// </summary>
		public List<int> ProblematicProblems { get; private set; }
		public bool Succeeded => ProblematicProblems != null && ProblematicProblems.Count == 0;

		/// <summary>
		/// Tries font indexes from FontIndex down to 0 and, for each, em-size indexes 8 down to 0,
		/// re-measuring the whole solution every time. It returns the first font set whose measured
		/// box fits maxSize in both dimensions, with newSgi holding that measurement. With
		/// FontIndex 1 it tries (1,8)…(1,0) and then (0,8)…(0,0), at most 18 measurements. If none
		/// fits, it returns null.
		/// </summary>
		private FontItemList AdjustItem(Graphics g, SizeF maxSize, SolutionGroupsItem sgi, out SolutionGroupsItem newSgi)
		{
			newSgi = null;

			MRoundInfo roundInfo = Tourney.Rounds[sgi.RoundIndex];
			MSTMProblem problem = roundInfo[sgi.ProblemIndex].Problem;
			int problemID = roundInfo.FirstProblemID + sgi.ProblemIndex;

			//
			//	FontIndex
			//

			for (int curFontIndex = FontIndex; curFontIndex >= 0; curFontIndex--)
			{
				//
				//	EmSizeIndex
				//

				for (int curEmSizeIndex = 8; curEmSizeIndex >= 0; curEmSizeIndex--)
				{
					FontItemList solFonts = FontItemList.CreateSolutionFonts(g, curFontIndex, curEmSizeIndex);

					// A full re-measure, header and points included, so the fit test covers the
					// whole box and refreshes Indexes/Groups for these fonts.
					newSgi = MeasureSolution(g, sgi.RoundIndex, sgi.ProblemIndex, sgi.Points, problem, problemID, solFonts);

					if (newSgi.Size.Width <= maxSize.Width)
					{
						if (newSgi.Size.Height <= maxSize.Height)
						{
							return solFonts;
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Prints up to three problems of the current round, each in a fixed row one third of the
		/// usable height, with the diagram on the left and the solution on the right. A round's
		/// problems never share a page with the next round.
		/// </summary>
		protected void OnPrintPageWithDiagrams(PrintPageEventArgs e)
		{
			Graphics g = e.Graphics;
			MRoundInfo ri = Tourney.Rounds[CurrentRound];
			// With 7 problems and CurrentProblem 6, only one row is printed on this page.
			int n = Math.Min(3, ri.NumberOfProblems - CurrentProblem);
			float height = (Height_ - Margin_ - Top_) / 3;
			float width = Width_ - 2 * Margin_;

			//	top line
			g.DrawLine(BlackPen_, Margin_, Top_, width, Top_);

			// The diagram column is DiagramWidth plus 3, converted with kMM2unit.
			int diagramWidth = (int)((DiagramWidth + 3) * kMM2unit);

			for (int i = 0; i < n; i++)
			{
				int problemIndex = CurrentProblem + i;

				RectangleF rcDiagram = new RectangleF(Margin_, Top_, diagramWidth, height);
				MSTMProblem problem = ri[problemIndex].Problem;

				// DrawDiagram reports through dd where the diagram begins (DiagramTop) and the
				// updated Top_.
				DrawDiagram(dto => dto.WithGraphics(g).WithProblem(problem).WithLineExtension(PParams != null ? PParams.LineExtension : 0).WithDiagramRectangle(rcDiagram).WithProblemNumber(ri.FirstProblemID + problemIndex).WithDiagramWidth(diagramWidth), out DrawDiagramDto dd);
				float diagramTop = dd.DiagramTop;
				Top_ = dd.Top;

				//	before we print the solutions we should adjust their fonts
				SolutionGroupsItem sgi = Groups_[CurrentRound, CurrentProblem + i];

				SizeF maxSolutionSize = new SizeF(width - diagramWidth, height);

				// The item's width and height are fitted within the row's width and height that
				// the diagram column leaves.
				FontItemList displayFonts = AdjustItem(g, maxSolutionSize, sgi, out SolutionGroupsItem newSgi);

				// On success the re-measured item is used, because its Size and column widths
				// belong to displayFonts. Otherwise the default-font item from MeasureSolutions is
				// kept, and PrintSolution falls back to default fonts since displayFonts is null.
				if (displayFonts != null)
					sgi = newSgi;
				else
				{
					ProblematicProblems.Add(ri.FirstProblemID + problemIndex);
				}

				float newItemHeight = sgi.Size.Height;
				// Centres the solution vertically in its row: with a row top of 100, a row height
				// of 300 and an item height of 200, the top becomes 150.
				Top_ = rcDiagram.Top + (rcDiagram.Height - newItemHeight) / 2;

				// The solution then starts no lower than kSolutionMargin above the diagram's top.
				if (Top_ + kSolutionMargin > diagramTop)
					Top_ = diagramTop - kSolutionMargin;

				sgi.BoundingBox = new RectangleF(rcDiagram.Right + Margin_ - kSolutionMargin, Top_, sgi.Size.Width, sgi.Size.Height);
				PrintSolution(g, sgi, false, displayFonts);
				// Top_ moves to the row bottom whatever the solution's height, so rows stay at
				// fixed thirds.
				Top_ = rcDiagram.Bottom;

				//	bottom line
				g.DrawLine(BlackPen_, Margin_, Top_, width, Top_);
			}

			CurrentProblem += n;
			// A finished round always ends the page; the next page starts the next round at
			// problem 0.
			if (CurrentProblem == ri.NumberOfProblems)
			{
				CurrentRound++;
				CurrentPage++;
				//	all rounds/problems printed?
				if (CurrentRound == Tourney.NumberOfRounds
					|| (RangePrinting && CurrentPage > PrinterSettings.ToPage))
				{
					e.HasMorePages = false;
					return;
				}
				e.HasMorePages = true;
				CurrentProblem = 0;
			}
			else
			{
				e.HasMorePages = true;
			}
		}

		/// <summary>
		/// Draws the current problem's box unconditionally, then keeps drawing the following
		/// problems of the same round at their precomputed positions. It stops at the first one
		/// flagged NewPage or at the end of the round.
		/// </summary>
		protected void OnPrintPageWithoutDiagrams(PrintPageEventArgs e)
		{
			//	The Print(PrintPage) is only called when user wants to print solutions only..
			//	The tournament could be in "Without diagrams mode'

			MRoundInfo ri = Tourney.Rounds[CurrentRound];

			SolutionGroupsItem sgi = Groups_[CurrentRound, CurrentProblem];
			Graphics g = e.Graphics;
			// Boxes are framed and drawn with default fonts, the same fonts MeasureSolutions used
			// for their layout.
			PrintSolution(g, sgi, true, null);

			bool done = false;

			while (!done)
			{
				CurrentProblem++;

				//	if CurrentProblem exceeds the number of problems in the round, continue with the round #
				if (CurrentProblem == ri.NumberOfProblems)
				{
					//	done with round ?
					done = true;
					CurrentRound++;
					CurrentPage++;
					//	all rounds printed ?
					if (CurrentRound == Tourney.NumberOfRounds
						|| (RangePrinting && CurrentRound > PrinterSettings.ToPage))
					{
						e.HasMorePages = false;
					}
					else
					{
						e.HasMorePages = true;
						CurrentProblem = 0;
					}
				}
				else
				{
					sgi = Groups_[CurrentRound, CurrentProblem];

					//	should start a new page ?
					if (sgi.NewPage)
					{
						done = true;
						e.HasMorePages = true;
						//	no need to change CurrentRound
					}
					else
					{
						PrintSolution(g, sgi, true, null);
					}
				}
			}
		}

		public override FormEnum FormType => FormEnum.PrintListSolutions;

		/// <summary>
		/// Solutions are always printed; the Diagrams flag is added unless settings turn it off,
		/// and it selects both the page path and what the header contains.
		/// </summary>
		public PrintSolutions(WCfg cfg, XTournament t) : base(cfg, t)
		{
			ProblematicProblems = new List<int>();

			PrintFlags = EPrintFlags.PrintSolutions;

			if (!PrintSettings_.NoDiagramsInSolutions)
			{
				PrintFlags |= EPrintFlags.Diagrams;
			}
			CurrentProblem = 0;   //	it should be enough to set only CurrentProblem = 0
		}

		protected override void OnBeginPrint(PrintEventArgs e)
		{
			base.OnBeginPrint(e);

			// Clearing Groups_ forces a fresh measurement with the new job's Graphics on its first
			// page.
			CurrentProblem = 0;
			Groups_ = null;
		}

		protected override void OnPrintPage(PrintPageEventArgs e)
		{
			// Resetting these each page makes AdjustItem's font search start from font index 1.
			FontIndex = 1;
			EmSizeIndex = 3;

			base.OnPrintPage(e);

			if (Groups_ == null)
			{
				try
				{
					// Measured once per job, lazily, because measuring needs the Graphics that
					// only a page event supplies.
					Groups_ = MeasureSolutions(e.Graphics);
				}
				catch (Exception ex)
				{
					// On failure the message is shown and the callback returns without setting
					// HasMorePages, which defaults to false, so the job ends; Groups_ stays null.
					MessageBox.Show($"[EX-FC091997] - {ex}", @"EXCEPTION", MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
			}

			if (PrintFlags.HasFlag(EPrintFlags.Diagrams))
			{
				OnPrintPageWithDiagrams(e);
				return;
			}

			OnPrintPageWithoutDiagrams(e);
		}

		/// <summary>
		/// Draws a two-row table: the top row holds "@" and column numbers 1..n, and the bottom row
		/// holds the points label and each point value. A location with X equal to float.MinValue
		/// only measures and returns the size. Width is the label width plus n times the widest
		/// number; height is two rows of SmallFont height plus margin. For 3 points, a label of 40
		/// and a widest number of 25, the width is 115.
		/// </summary>
		private SizeF PrintPointsTable(Graphics g, float[] points, PointF location, FontItemList solutionFonts = null)
		{
			if (solutionFonts == null)
			{
				solutionFonts = new FontItemList();
				solutionFonts.Add(Fonts[EFontID.SmallFont]);
				solutionFonts.Add(Fonts[EFontID.SmallBoldFont]);
			}

			bool measureOnly = location.X == float.MinValue;
			if (measureOnly) location = new PointF(0, 0);

			float xLeft = location.X;
			float yTop = location.Y;
			int numCols = points.Length;

			Font fontN = solutionFonts[EFontID.SmallFont].Font;
			float hN = solutionFonts[EFontID.SmallFont].Height + kSolutionMargin;
			Font f = solutionFonts[EFontID.SmallBoldFont].Font;
			SolidBrush brush = new SolidBrush(MM.PredefinedColors[1]);

			//	the max width of numbers
			float wN = float.MinValue;
			// With an empty points array, wN stays float.MinValue, but multiplying it by zero
			// columns leaves the width equal to the label width.
			for (int i = 0; i < numCols; i++)
			{
				string str = points[i].ToString();
				// kMM2unit adds a little side padding to each number column.
				float w = g.MeasureString(str, fontN).Width + kMM2unit;
				wN = Math.Max(wN, w);
			}

			//	the width of the points label
			string sp = RM_[EM.pts];
			float wP = g.MeasureString(sp, f).Width + kMM2unit;

			float width = wP + numCols * wN;
			float height = 2 * hN;
			SizeF requestedSize = new SizeF(wP + numCols * wN, 2 * hN);

			if (measureOnly) return requestedSize;

			StringFormat sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

			//	draw the border
			g.DrawRectangle(BlackPen_, xLeft, yTop, width, height);

			//	draw the inner horizontal line
			g.DrawLine(BlackPen_, xLeft, yTop + hN, xLeft + width, yTop + hN);

			//	in the upper left cornerof the box, draw @
			RectangleF rc = new RectangleF(xLeft, yTop, wP, hN);
			// "@" is drawn with the first predefined colour; everything else in the table is
			// black.
			g.DrawString("@", f, brush, rc, sf);

			//	in the lower left corner of the box, draw the equivalent of 'pts'
			rc = new RectangleF(xLeft, yTop + hN, wP, hN);
			g.DrawString(sp, f, BlackBrush_, rc, sf);

			//	then, print the points
			xLeft += wP;
			for (int i = 0; i < numCols; i++)
			{
				g.DrawLine(BlackPen_, xLeft, yTop, xLeft, yTop + height);
				rc = new RectangleF(xLeft, yTop, wN, hN);
				g.DrawString((i + 1).ToString(), fontN, BlackBrush_, rc, sf);
				rc = new RectangleF(xLeft, yTop + hN, wN, hN);
				g.DrawString(points[i].ToString(), fontN, BlackBrush_, rc, sf);
				xLeft += wN;
			}

			return requestedSize;
		}

		/// <summary>
		/// Measures every problem of every round and flows the boxes left to right, wrapping to a
		/// new row at the right margin and to a new page when a box would pass the bottom margin.
		/// maxHeightInRow tracks the lowest bottom in the current row and becomes the next row's
		/// top. For example, boxes of heights 80 and 120 in one row make the next row start 120
		/// below that row's top.
		/// </summary>
		protected SolutionGroupsItemList MeasureSolutions(Graphics g)
		{
			float currentX = Margin_;
			float currentY = Top_;
			//	max Height in the current row
			float maxHeightInRow = float.MinValue;

			float maxY = Height_ - Margin_;
			float maxX = Width_ - Margin_;

			SolutionGroupsItemList list = new SolutionGroupsItemList();

			for (int r = 0; r < Tourney.Rounds.Items.Count; r++)
			{
				MRoundInfo roundInfo = Tourney.Rounds[r];
				for (int i = 0; i < roundInfo.NumberOfProblems; i++)
				{
					SolutionGroupsItem newItem = MeasureSolution(g, r, i, Tourney.GetPoints(roundInfo, i), roundInfo[i].Problem, roundInfo.FirstProblemID + i);

					float width = newItem.Size.Width;
					float height = newItem.Size.Height;

					// The first problem of every round after the first is already flagged, so it
					// always restarts at the top-left.
					if (newItem.NewPage)
					{
						/** new round is created */
						currentX = Margin_;
						currentY = Top_;
						newItem.BoundingBox = new RectangleF(currentX, currentY, width, height);
						currentX += width;
						maxHeightInRow = currentY + height;
					}
					else
					{
						if (currentX + width > maxX)
						{
							//	begin a new row
							currentX = Margin_;
							// After a wrap, maxHeightInRow is reset and then set again by the
							// placement below.
							currentY = maxHeightInRow;
							maxHeightInRow = float.MinValue;
						}
						if (currentY + height > maxY)
						{
							//	begin a new page
							newItem.NewPage = true;
							currentX = Margin_;
							currentY = Top_;
							newItem.BoundingBox = new RectangleF(currentX, currentY, width, height);
							currentX += width;
							maxHeightInRow = currentY + height;
						}
						else
						{
							newItem.BoundingBox = new RectangleF(currentX, currentY, width, height);
							currentX += width;
							if (currentY + height > maxHeightInRow) maxHeightInRow = currentY + height;
						}
					}
					list.Add(newItem);
				}
			}


			if (!PrintFlags.HasFlag(EPrintFlags.Diagrams))
			{
				/**
					If we print the diagrams of problems, we leave empty decent space next to the each solution. Otherwise we
					should adjust the solution size to fit the width
				 */
				list.NormalizeBoundingBoxes(maxX);
			}

			return list;
		}

		/// <summary>
		/// Without diagrams, the number-and-stipulation line comes first, and the bold header lines
		/// sit to its right. Width is their sum, and height is the larger of that line's height and
		/// the line count times the bold height. With diagrams only the header lines count; with no
		/// lines at all the height is 0 rather than float.MinValue. kSolutionMargin is then added
		/// to the height.
		/// </summary>
		private PrintSolutions MeasureHeader(Graphics g, MSTMProblem problem, int problemID, out SizeF size)
		{
			float width = 0;
			float height = float.MinValue;
			float height2 = 0;

			if (!PrintFlags.HasFlag(EPrintFlags.Diagrams))
			{
				string sProblemNumber = CO.ProblemIdStr(problemID, PrintSettings_.ProblemIDType);

				Font fProblemNB = Fonts[EFontID.Arial10Bold].Font;
				height = Fonts[EFontID.Arial10Bold].Height;

				string sLine = sProblemNumber + " [" + problem.Stipulation + "]";
				width = g.MeasureString(sLine, fProblemNB).Width + kSolutionMargin;
			}

			//
			//	source, comments etc.
			//
			Font fSourceB = Fonts[EFontID.BoldFont].Font;
			float hSourceB = Fonts[EFontID.BoldFont].Height;

			List<string> headerLines = TournamentUtil.ProblemHeaderLines(_cfg.XSM, problem);

			if (headerLines.Count * hSourceB > height)
				height = headerLines.Count * hSourceB;

			height += height2 + kSolutionMargin;

			float headersWidth = 0;
			foreach (string line in headerLines)
				headersWidth = Math.Max(headersWidth, g.MeasureString(line, fSourceB).Width);

			width += headersWidth;

			size = new SizeF(width, height);
			// Returning this lets MeasureSolution chain the section measurements, with each size
			// coming back through out.
			return this;
		}

		/// <summary>
		/// Splits the matrix rows into blocks separated by empty rows. Indexes maps each row to its
		/// block number, or -1 when empty, and Groups holds one column-width array per block. Rows
		/// [a, empty, empty, b, c] give Indexes [0,-1,-1,1,1] and two groups; leading empty rows
		/// get -1 without starting a block. Columns align within a block but not across blocks.
		/// </summary>
		private PrintSolutions MeasureMatrix(Graphics g, MSTMProblem problem, SolutionGroupsItem sg, FontItemList solFonts, out SizeF size)
		{
			// Sets the same fonts and symbol mapping on PrintDto_ that PrintSolution sets before
			// drawing, so PrintCell measures what will be printed.
			AdjustPrintDto(solFonts, problem);

			float height = 0;

			// The cast requires the problem's solution to be an MMatrixSolution.
			MMatrixSolution solution = (MMatrixSolution)problem.Solution;

			int numCols = solution.Cols;
			int numRows = solution.Rows;

			sg.Indexes = new int[numRows];
			sg.Groups = new List<float[]>();

			//
			//	figure out the Indexes
			//
			int currentIndex = 0;
			bool inblock = false;
			for (int r = 0; r < numRows; r++)
			{
				//	is it empty row
				bool emptyRow = true;
				for (int c = 0; c < numCols; c++)
				{
					// Only the emptiness of the converted value matters here; the cell format is
					// discarded.
					GetFormatAndValue(solution[r, c], out string value);
					if (!string.IsNullOrWhiteSpace(value))
					{
						emptyRow = false; break;
					}
				}

				if (emptyRow)
				{
					sg.Indexes[r] = -1;
					if (inblock)
					{
						currentIndex++;
						inblock = false;
					}
				}
				else
				{
					sg.Indexes[r] = currentIndex;
					if (!inblock)
					{
						inblock = true;
						float[] widths = new float[numCols];
						sg.Groups.Add(widths);
					}
				}
			}

			//
			//	print the matrix of the solution
			//
			float hSol = solFonts[EFontID.SmallFont].Height;

			for (int r = 0; r < numRows; r++)
			{
				int y = sg.Indexes[r];

				//	is it an empty row ?
				if (y == -1)
				{
					// Each empty row adds kSolutionMargin and each filled row adds one SmallFont
					// line, exactly as PrintSolutionMatrix advances top.
					height += kSolutionMargin;
					continue;
				}
				else height += hSol;

				for (int c = 0; c < numCols; c++)
				{
					PrintCell pc = new PrintCell(PrintDto_, solution[r, c]);
					SizeF actualSize = pc.MeasureSize(g);
					float w = actualSize.Width + kSolutionMargin;

					// A block's column width is the widest cell in that column plus margin; the
					// arrays start at zero.
					sg.Groups[y][c] = Math.Max(sg.Groups[y][c], w);
				}
			}

			float width = 0;

			foreach (float[] widths in sg.Groups)
			{
				// The matrix width is the widest block's total column width.
				float sum = widths.Sum();
				if (sum > width) width = sum;
			}

			size = new SizeF(width, height);
			return this;
		}

		/// <summary>
		/// Comment lines are split on "\n" with empty lines dropped, matching PrintComment. This
		/// measures with the same SmallFont from solFonts that printing uses.
		/// </summary>
		private PrintSolutions MeasureComment(Graphics g, MSTMProblem problem, FontItemList solFonts, out SizeF size)
		{
			float height = 0;
			float width = 0;

			if (!string.IsNullOrWhiteSpace(problem.Comment))
			{
				string sComment = problem.Comment;
				string[] comments = sComment.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);

				Font fSol = solFonts[EFontID.SmallFont].Font;

				// The leading kSolutionMargin matches the top margin that PrintComment adds before
				// the first line.
				height += kSolutionMargin + comments.Length * solFonts[EFontID.SmallFont].Height;
				foreach (string comment in comments)
					width = Math.Max(g.MeasureString(comment, fSol).Width, width);
			}

			size = new SizeF(width, height);
			return this;
		}

		/// <summary>
		/// Uses PrintPointsTable in measure-only mode; null points add nothing, otherwise margin
		/// plus table height.
		/// </summary>
		private PrintSolutions MeasurePoints(Graphics g, float[] points, FontItemList solFonts, out SizeF size)
		{
			float height = 0;
			float width = 0;

			if (points != null)
			{
				SizeF ptsSize = PrintPointsTable(g, points, new PointF(float.MinValue, float.MinValue), solFonts);
				height += kSolutionMargin + ptsSize.Height;
				width = ptsSize.Width;
			}

			size = new SizeF(width, height);
			return this;
		}

		/// <summary>
		/// Contributes size only when YACPDB printing is on and the problem has an id other than
		/// -1.
		/// </summary>
		private PrintSolutions MeasureYacpdb(Graphics g, MSTMProblem problem, out SizeF size)
		{
			float height = 0;
			float width = 0;

			if (PrintSettings_.YacpdbInSolutions)
			{
				if (problem.YACPDB != null && problem.YACPDB != -1)
				{
					Font f = Fonts[EFontID.MiddleFont].Font;
					string str = $@"YACPDB#:{problem.YACPDB.Value}";
					width = g.MeasureString(str, f).Width;
					height = kSolutionMargin + f.Height;
				}
			}

			size = new SizeF(width, height);
			return this;
		}

		/// <summary>
		/// Sections stack vertically, so widths take the maximum and heights add: 200×40 and
		/// 150×100 give 200×140.
		/// </summary>
		private PrintSolutions ExpandSize(ref SizeF solutionSize, SizeF sectionSize)
		{
			solutionSize.Width = Math.Max(solutionSize.Width, sectionSize.Width);
			solutionSize.Height += sectionSize.Height;
			return this;
		}

		/// <summary>
		/// Builds one layout item, flagging the first problem of each round after the first as
		/// NewPage. The stacked section sizes plus a kSolutionMargin on each side become Size.
		/// MeasureMatrix also fills Indexes and Groups, which PrintSolutionMatrix replays, so an
		/// item must be printed with the fonts it was measured with.
		/// </summary>
		protected SolutionGroupsItem MeasureSolution(Graphics g, int roundIndex, int problemIndex, float[] points, MSTMProblem problem, int problemID, FontItemList solFonts = null)
		{
			//	if the original value is null, or the solution definition was too long to fit in the box's width
			if (solFonts == null)
			{
				solFonts = new FontItemList();
				solFonts.Add(Fonts[EFontID.SmallFont]);
				solFonts.Add(Fonts[EFontID.SmallBoldFont]);
			}

			SolutionGroupsItem item = new SolutionGroupsItem
			{
				RoundIndex = roundIndex,
				ProblemIndex = problemIndex,
				Points = points,
				NewPage = roundIndex > 0 && problemIndex == 0
			};

			SizeF wholeSize = new SizeF();

			MeasureHeader(g, problem, problemID, out SizeF headerSize).ExpandSize(ref wholeSize, headerSize)
				.MeasureMatrix(g, problem, item, solFonts, out SizeF matrixSize).ExpandSize(ref wholeSize, matrixSize)
				.MeasureComment(g, problem, solFonts, out SizeF commentSize).ExpandSize(ref wholeSize, commentSize)
				.MeasurePoints(g, points, solFonts, out SizeF pointsSize).ExpandSize(ref wholeSize, pointsSize)
				.MeasureYacpdb(g, problem, out SizeF yacpdbSize).ExpandSize(ref wholeSize, yacpdbSize);

			wholeSize.Width += 2 * kSolutionMargin;
			wholeSize.Height += 2 * kSolutionMargin;

			item.Size = wholeSize;

			return item;
		}

		/// <summary>
		/// Supplies default fonts when none are given; ref passes them on to the later steps. It
		/// also unpacks the bounding box, round, problem index and problem used by the drawing
		/// chain.
		/// </summary>
		private PrintSolutions SolutionPreprocessing(ref FontItemList solFonts, SolutionGroupsItem sgi, out RectangleF bb, out MRoundInfo ri, out int problemIndex, out MSTMProblem problem)
		{
			if (solFonts == null)
			{
				solFonts = new FontItemList();
				solFonts.Add(Fonts[EFontID.SmallFont]);
				solFonts.Add(Fonts[EFontID.SmallBoldFont]);
			}

			bb = sgi.BoundingBox;
			ri = Tourney.Rounds[sgi.RoundIndex];
			problemIndex = sgi.ProblemIndex;
			problem = ri[problemIndex].Problem;

			return this;
		}

		private PrintSolutions AdjustPrintDto(FontItemList solFonts, MSTMProblem problem)
		{
			PrintDto_.SetFonts(solFonts);

			// Fonts are always set; the fairy-piece symbol mapping is applied only when figurines
			// are shown and are not font figurines.
			if (!PrintDto_.ShowFigurines || PrintDto_.FontFigurines) return this;

			PrintDto_.SetSymbolsMapping(problem.FairyPieces);

			return this;
		}

		private PrintSolutions PrintBorder(Graphics g, bool border, RectangleF bb)
		{
			if (!border) return this;

			g.DrawRectangle(BlackPen_, bb.Left, bb.Top, bb.Width, bb.Height);

			return this;
		}

		private PrintSolutions SetTopAndLeft(RectangleF bb, out float top, out float left, out StringFormat sf)
		{
			top = bb.Top + kSolutionMargin;
			left = bb.Left + kSolutionMargin;

			sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

			return this;
		}

		/// <summary>
		/// Draws the number and stipulation, centred in their measured width, then the bold header
		/// lines to their right starting from the same top. top ends at the lower of the two
		/// columns. Setting sf to Near changes the StringFormat shared by later steps.
		/// </summary>
		private PrintSolutions PrintHeader(ref float top, ref float left, Graphics g, MRoundInfo ri, int problemIndex, MSTMProblem problem, StringFormat sf, RectangleF bb, out Font fSourceB)
		{
			float yAfterPrint = top;

			if (!PrintFlags.HasFlag(EPrintFlags.Diagrams))
			{
				//	print the problem number and stipulation in the bold font
				string sProblemNumber = CO.ProblemIdStr(ri.FirstProblemID + problemIndex, PrintSettings_.ProblemIDType);

				Font fProblemNumber = Fonts[EFontID.Arial10Bold].Font;
				float hProblemNumber = Fonts[EFontID.Arial10Bold].Height;
				string sLine = sProblemNumber + " [" + problem.Stipulation + "]";
				float w = g.MeasureString(sLine, fProblemNumber).Width;
				RectangleF rcHeader = new RectangleF(left, top, w, hProblemNumber);
				g.DrawString(sLine, fProblemNumber, BlackBrush_, rcHeader, sf);

				left = left + w;
				yAfterPrint = top + hProblemNumber;
			}

			//
			//	source, comments etc.
			//
			sf.Alignment = StringAlignment.Near;
			fSourceB = Fonts[EFontID.BoldFont].Font;
			float hSourceB = Fonts[EFontID.BoldFont].Height;

			List<string> headerLines = TournamentUtil.ProblemHeaderLines(_cfg.XSM, problem);
			foreach (string line in headerLines)
			{
				RectangleF rcHeader = new RectangleF(left, top, bb.Right - left, hSourceB);
				g.DrawString(line, fSourceB, BlackBrush_, rcHeader, sf);
				top = top + hSourceB;
			}
			top = Math.Max(yAfterPrint, top);

			return this;
		}

		/// <summary>
		/// Replays the measured layout. Each filled row restarts at the box's left margin, and
		/// cells advance by their block's column width from sgi.Groups. Empty rows add only
		/// kSolutionMargin.
		/// </summary>
		private PrintSolutions PrintSolutionMatrix(ref float top, ref float left, Graphics g, SolutionGroupsItem sgi, FontItemList solFonts, RectangleF bb, MSTMProblem problem, out float hSol)
		{
			top = top + kSolutionMargin;

			MMatrixSolution solution = (MMatrixSolution)problem.Solution;

			int numCols = solution.Cols;
			int numRows = solution.Rows;

			hSol = solFonts[EFontID.SmallFont].Height;

			for (int r = 0; r < numRows; r++)
			{
				int y = sgi.Indexes[r];

				//	is it an empty row ?
				if (y == -1)
				{
					top = top + kSolutionMargin;
					continue;
				}

				left = bb.Left + kSolutionMargin;

				for (int c = 0; c < numCols; c++)
				{
					float w = sgi.Groups[y][c];

					PrintCell pc = new PrintCell(PrintDto_, solution[r, c]);
					pc.Print(left, top, g);
					left = left + w;
				}

				top = top + hSol;
			}
			return this;
		}

		/// <summary>
		/// fLeft and fWidth are returned so the YACPDB line can use the same horizontal span.
		/// </summary>
		private PrintSolutions PrintComment(ref float top, Graphics g, FontItemList solFonts, StringFormat sf, RectangleF bb, MSTMProblem problem, float hSol, out float fLeft, out float fWidth)
		{
			Font fSol = solFonts[EFontID.SmallFont].Font;
			sf.Alignment = StringAlignment.Near;

			fLeft = bb.Left + kSolutionMargin;
			fWidth = bb.Right - fLeft;

			if (!string.IsNullOrWhiteSpace(problem.Comment))
			{
				string comment = problem.Comment;
				string[] comments = comment.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
				//	margin top
				top = top + kSolutionMargin;
				foreach (string line in comments)
				{
					RectangleF rectCom = new RectangleF(fLeft, top, fWidth, hSol);
					g.DrawString(line, fSol, BlackBrush_, rectCom, sf);

					top += hSol;
				}
			}

			return this;
		}

		private PrintSolutions PrintPointsDistribution(ref float top, Graphics g, SolutionGroupsItem sgi, FontItemList solFonts, RectangleF bb)
		{
			//
			//	print Points distribution
			//
			if (sgi.Points != null)
			{
				// The table sits one margin below the current top; top then advances by that
				// margin plus the table height, matching MeasurePoints.
				PointF location = new PointF(bb.Left + kSolutionMargin, top + kSolutionMargin);
				top += kSolutionMargin + PrintPointsTable(g, sgi.Points, location, solFonts).Height;
			}

			return this;
		}

		/// <summary>
		/// Drawn last, in the bold header font and dark olive green, so top is not advanced
		/// afterwards.
		/// </summary>
		private PrintSolutions PrintYacpdbInSolutions(ref float top, Graphics g, StringFormat sf, MSTMProblem problem, float hSol, Font fSourceB, float left, float width)
		{
			if (PrintSettings_.YacpdbInSolutions)
			{
				if (problem.YACPDB != null && problem.YACPDB != -1)
				{
					string yacpdb = $@"YACPDB#:{problem.YACPDB.Value}";
					RectangleF yacpdbRect = new RectangleF(left, top, width, hSol);

					SolidBrush sbBlue = new SolidBrush(Color.DarkOliveGreen);
					g.DrawString(yacpdb, fSourceB, sbBlue, yacpdbRect, sf);
				}
			}

			return this;
		}

		/// <summary>
		/// The drawing steps run in the same order as MeasureSolution's sections, so each section
		/// lands where its measured height was reserved.
		/// </summary>
		protected void PrintSolution(Graphics g, SolutionGroupsItem sgi, bool border = false, FontItemList solFonts = null)
		{
			SolutionPreprocessing(ref solFonts, sgi, out RectangleF bb, out MRoundInfo ri, out int problemIndex, out MSTMProblem problem)
				.AdjustPrintDto(solFonts, problem)
				.PrintBorder(g, border, bb)
				.SetTopAndLeft(bb, out float top, out float left, out StringFormat sf)
				.PrintHeader(ref top, ref left, g, ri, problemIndex, problem, sf, bb, out Font fSourceB)
				.PrintSolutionMatrix(ref top, ref left, g, sgi, solFonts, bb, problem, out float hSol)
				.PrintComment(ref top, g, solFonts, sf, bb, problem, hSol, out float fLeft, out float fWidth)
				.PrintPointsDistribution(ref top, g, sgi, solFonts, bb)
				.PrintYacpdbInSolutions(ref top, g, sf, problem, hSol, fSourceB, fLeft, fWidth);
		}

		/// <summary>
		/// Parses the cell with MCellFormat.FromValue and replaces "#", "..." and "+-" with
		/// typographic symbols. With showFigurines, values longer than 2 characters or containing
		/// "~", and not starting with "(" or "{", have the notation's piece letters replaced by
		/// figurine symbols. When ConvertN2S_ is set, German notation also maps "S" and returns
		/// early; other notations map "N".
		/// </summary>
		MCellFormat GetFormatAndValue(string str, out string value, bool showFigurines = false)
		{
			MCellFormat cf = MCellFormat.FromValue(str, out value);
			value = value.Replace("#", "‡").Replace("...", "…").Replace("+-", "±");

			//	if the font is not Figurine, re-adjust the value
			if (showFigurines)
			{
				if (value.Length > 2 || value.Contains("~"))
					if (!value.StartsWith("(") && !value.StartsWith("{"))
					{
						//	find the native figurines
						SolutionNotationItem sni = SolutionNotationItemList.Default[Notation_];
						if (sni != null)
						{
							value = value.Replace(sni.King, "♔").Replace(sni.Queen, "♕").Replace(sni.Rook, "♖").Replace(sni.Bishop, "♗").Replace(sni.Knight, "♘");
							if (ConvertN2S_)
							{
								if (Notation_ == ENotation.German)
								{
									value = value.Replace("S", "♘");
									return cf;
								}

								value = value.Replace("N", "♘");
							}
						}
					}
			}

			return cf;
		}
	}
}
