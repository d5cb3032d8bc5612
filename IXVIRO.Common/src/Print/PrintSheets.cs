/*
 * Prints solver sheets, one or more pages per round. Each page has the base page, the solver
 * header and, optionally, a framed column of problem strips. mRoundPages holds the current round's
 * pages from GetPages, and mCurrentRoundPage indexes the page being printed. A null mRoundPages
 * means the current round's pages are fetched on the next call. OnPrintPage advances first through
 * a round's pages, then to the next round, and resets this state when the rounds or the requested
 * page range end.
 */
using System.Drawing;
using MMProblem;
using IXVIRO.Models;
using IXVIRO.Models.DB.Rounds;
using IXVIRO.Models.Enums;

namespace IXVIRO.Common.Print
{
    public class PrintSheets : PrintTournamentBase
    {
        /// <summary>
        /// This is the index into mRoundPages of the page being printed, or -1 while no round is
        /// loaded.
        /// </summary>
        private int mCurrentRoundPage;
        private SolverSheetPageList mRoundPages;

        public PrintSheets(WCfg cfg, XTournament t)
            : base(cfg, t)
        {
            PrintFlags = EPrintFlags.PrintInfo;
            mCurrentRoundPage = -1;
            mRoundPages = null;
        }

        public override FormEnum FormType
        {
            get { return FormEnum.PrintSheets; }
        }

        protected override void OnPrintPage(System.Drawing.Printing.PrintPageEventArgs e)
        {
            //base print and solver header
            base.OnPrintPage(e);
            DrawSolverHeader(e.Graphics);

            // Each round's pages are loaded lazily, on that round's first page.
            if (mRoundPages == null)
            {
                mRoundPages = Tourney.Rounds[CurrentRound].GetPages();
                mCurrentRoundPage = 0;
            }

            //draw problem boxes
            if (PrintSettings_.PrintProblemBoxes)
                DrawProblemsBoxes(e.Graphics);

            //check if printing should stop for user-defined ranges
            CurrentPage++;
            if (RangePrinting && CurrentPage > PrinterSettings.ToPage)
            {
                // Clearing both fields means the next call starts by reloading the pages of
                // CurrentRound.
                mRoundPages = null;
                mCurrentRoundPage = -1;
                e.HasMorePages = false;
                return;
            }

            //go to next page in the round
            if (mCurrentRoundPage < mRoundPages.Count - 1)
            {
                mCurrentRoundPage++;
                e.HasMorePages = true;
                return;
            }

            //go to next round (first page)
            if (CurrentRound < Tourney.NumberOfRounds - 1)
            {
                CurrentRound++;
                mRoundPages = null;
                mCurrentRoundPage = -1;
                e.HasMorePages = true;
                return;
            }

            //end
            mRoundPages = null;
            mCurrentRoundPage = -1;
            e.HasMorePages = false;
        }

        private void DrawProblemsBoxes(Graphics g)
        {
            Top_ += 30f * 39.3700787401575f / 100f; //3mm
            RectangleF rc = new RectangleF(Margin_, Top_, Width_ - 2f * Margin_, Height_ - Top_ - Margin_);

            g.DrawRectangle(BlackPen_, rc.Left, rc.Top, rc.Width, rc.Height);

            float right = rc.Left + rc.Width - 120f * 39.3700787401575f / 100f;
            g.DrawLine(BlackPen_, right, rc.Top, right, rc.Bottom);

            var ri = Tourney.Rounds[CurrentRound];
            var page = mRoundPages[mCurrentRoundPage];
            Font fm = Fonts[EFontID.Courier].Font;
            for (int i = page.From; i <= page.To; i++)
            {
                RoundProblem rp = ri.Items[i];
                float h = rp.LineWeight / (float)page.SumOfWeights * rc.Height;
                RectangleF rcProb = new RectangleF(rc.Left, Top_, right - rc.Left, h);

                string s = CO.ProblemIdStr(ri.FirstProblemID + i, PrintSettings_.ProblemIDType) + " [" + rp.Problem.Stipulation + "]";
                g.DrawString(s, fm, BlackBrush_, rcProb);
                Top_ += h;

                // No dividing line is drawn under the round's last problem, where the frame's own
                // bottom edge closes the box.
                if (i != ri.Items.Count - 1)
                    g.DrawLine(BlackPen_, rc.Left, Top_, rc.Left + rc.Width, Top_);
            }
        }
    }
}
