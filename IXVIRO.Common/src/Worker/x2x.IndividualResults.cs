/*
 * Builds an Excel worksheet of individual tournament results: a title in row 1, a three-row header
 * in rows 2 to 4, one row per solver from row 5, and a line naming the judges in the last row. The
 * column count is worked out first from the optional solver columns, the round layout, the totals
 * and the rating change, so that borders and formats can cover the whole area before any value is
 * written. Values are written through the indexer as [row, column], while Merge, HAlign,
 * AllBorders and the other range helpers take (column, row, column, row). Cells are merged and
 * aligned only after the data is filled in.
 */
using IXVIRO;
using IXVIRO.Common;
using IXVIRO.Models;
using IXVIRO.Models.DB.SolverResultNS;
using IXVIRO.Models.DB.Rounds;

using MMUtil;

using System;
using System.Drawing;
using System.IO;
using System.Linq;

using Os = IXVIRO.Services.OutputService;
using WSvc = IXVIRO.Services.WorkerService;

namespace IXVIRO.Common.Worker
{
    public class X2XIndividualResults : X2XBase
    {
        private readonly IndividualResultsReport mReport;

        public X2XIndividualResults(WCfg cfg, IndividualResultsReport report)
            : base(cfg)
        {
            mReport = report;
        }
        /// <summary>
        /// The workbook goes to the outbox folder and is named after the report's file name with
        /// ".xls" added.
        /// </summary>
        public override string XlsPath
        {
            get { return Path.Combine(_cfg.OutboxDir, mReport.BS.FileName + ".xls"); }
        }
        protected override void CreateWorksheet(int _)
        {
            IndividualResultsSection irs = mReport.IRS;
            TournamentBaseSection tbs = mReport.TBS;

            SetWorksheetName(tbs.Info.Name);

            // The MatPlus export setting shows the ID column even when the report hides solver
            // IDs.
            bool showSolverID = !mReport.BS.HideSolverID || _cfg.Settings.MatPlusExport;
            bool showLocation = tbs.ShowLocation;
            bool hideCountry = tbs.HideCountry;

            // SolversTable column count (2nd row of template)
            int maxCol = 6;
            // Base columns are Rank, Name, Cat, Rating, # and Title; each optional column adds
            // one.
            if (showSolverID) maxCol++;
            if (showLocation) maxCol++;
            if (!hideCountry) maxCol++;

            // Maximum number number of columns used in this WS (1st row of template)
            int rowMaxCount = maxCol + 2;
            if (!irs.TrackTotalsOnly)
                rowMaxCount += irs.Rounds.NumberOfProblems + irs.Rounds.Items.Count;
            if (irs.MergeRoundResults)
            {
                rowMaxCount = maxCol + 2;
                if (!irs.TrackTotalsOnly)
                    rowMaxCount += irs.Rounds.Items.Count * 2;
            }
            if (irs.ShowRatingChange)
                rowMaxCount += 2;

            // (Row) count of solver results
            int rowCount = 5 + irs.Results.Items.Count;

            // Borders, formatting
            AllBorders(1, 2, rowMaxCount, rowCount - 1);
            // "@" is Excel's text format, so ranks, ratings and times in the header and solver
            // rows are stored as text.
            NumberFormat(1, 2, rowMaxCount, rowCount - 1, "@");
            Bold(1, 1, rowMaxCount, 4);
            Bold(1, rowCount, rowMaxCount, rowCount);
            R(1, -1);
            HAlign(1, 1, 1, rowCount, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            HAlign(3, 2, rowMaxCount, rowCount - 1, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            BackColor(1, 2, rowMaxCount, 4, Color.Cyan);
            string subtitle = tbs.Title + " - " + tbs.Info.Name;
            // A filter of "*" means no filter, so nothing is appended to the subtitle.
            if (tbs.Filter != "*") subtitle += " [" + tbs.Filter + "]";

            //////////////////////////////////////////////////////////////////////////////
            // TOP PANEL
            // Tournament Title and SolversTable header
            int r = 1;
            this[1, r] = subtitle;
            this[4, r] = mReport["Rank"];
            // r moves one column per header written, so after "Title" it equals maxCol whatever
            // options are on.
            if (showSolverID) this[4, ++r] = mReport["ID"];
            this[4, ++r] = mReport["Name"];
            this[4, ++r] = mReport["Cat"];
            if (showLocation) this[4, ++r] = mReport["Location"];
            if (!hideCountry) this[4, ++r] = mReport["Country"];
            this[4, ++r] = mReport["Rating"];
            this[4, ++r] = "#";
            this[4, ++r] = mReport["Title"];

            // JudgeInfo in Merged cell
            r++;
            string jInfo = mReport["MainJudge"] + ": " + tbs.Director.Name;
            // A name of "-" means there is no assistant, so the assistant is left out.
            if (tbs.Assistant.Name != "-") jInfo += new string(' ', 10) + mReport["Assistant"] + ": " + tbs.Assistant.Name;
            if (tbs.Selector.Name != "-") jInfo += new string(' ', 10) + mReport["ProblemsSelectedBy"] + ": " + tbs.Selector.Name;
            if (irs.UnofficialSolvers)
                jInfo += new string(' ', 10) + "(* " + mReport["Unofficial"] + ")";
            this[rowCount, 1] = jInfo;

            //////////////////////////////////////////////////////////////////////////////
            // SOLVERS RESULT TABLE
            int o;

            // ROUNDS HEADER
            if (!irs.TrackTotalsOnly)
            {
                for (int i = 0; i < irs.Rounds.Items.Count; i++)
                {
                    MRoundInfo ri = irs.Rounds.Items[i];

                    this[2, r] = mReport["Round"] + " " + ri.ID + " - " + ri.MaxTime + "'";
                    int n = ri.NumberOfProblems;

                    // In merged mode each round takes two columns. The round title spans both, row
                    // 3 holds the Points and Time labels, and row 4 holds the maximum points
                    // (countable problems times points per problem) and the maximum time.
                    if (irs.MergeRoundResults)
                    {
                        Merge(r, 2, r + 1, 2);
                        this[3, r] = mReport["Points"];
                        this[4, r] = irs.Rounds[i].NumberOfCountableProblems * irs.Rounds.PointsPerProblem;
                        r++;
                        this[3, r] = mReport["Time"];
                        this[4, r] = ri.MaxTime;
                        r++;
                    }
                    else
                    {
                        // In unmerged mode the round title spans n + 1 columns: one per problem
                        // plus a trailing Time column.
                        Merge(r, 2, r + n, 2);
                        for (int j = 0; j < n; j++)
                        {
                            string s = ri[j].Stipulation;
                            int slen = s.Length;
                            // Short stipulations are padded with spaces so narrow columns do not
                            // shrink after the autofit at the end. A length of 1 gets three spaces
                            // on each side, 2 gets two, and 0, 3 or 4 get one.
                            if (slen < 5)
                                switch (slen)
                                {
                                    case 1: s = "   " + s + "   "; break;
                                    case 2: s = "  " + s + "  "; break;
                                    default: s = " " + s + " "; break;
                                }
                            this[3, r + j] = s;
                            // The problem alias is looked up by ID (the round's first problem ID
                            // plus j). First throws if PTagLengths has no matching entry.
                            this[4, r + j] = (from x in irs.PTagLengths where x.ID == ri.FirstProblemID + j select x).First().Alias;
                        }
                        // The Time label is merged across rows 3 and 4 because it has no
                        // per-problem alias row.
                        Merge(r + n, 3, r + n, 4);
                        this[3, r + n] = mReport["Time"];
                        r += n + 1;
                    }
                }
            }

            // ROUND TOTALS HEADER
            this[2, r] = mReport["Total"] + " - " + irs.Rounds.MaxTime + "'";
            Merge(r, 2, r + 1, 2);
            this[3, r] = mReport["Points"];
            Merge(r + 1, 3, r + 1, 4);
            this[3, r + 1] = mReport["Time"];
            this[4, r] = irs.Rounds.MaxPoints;
            r += 2;

            // SOLVERS RATING CHANGE
            if (irs.ShowRatingChange)
            {
                // Each rating column gets its label in row 4 and is merged over rows 2 to 4, like
                // the solver header columns.
                this[4, r] = mReport["Perf. Rat."];
                Merge(r, 2, r, 4);
                r++;
                this[4, r] = "+/-";
                Merge(r, 2, r, 4);
            }

            o = irs.Results.Items.Count;
            for (int i = 0; i < irs.Results.Items.Count; i++)
            {
                // Progress is reported every third solver. Worked example with o = 10 and i = 3:
                // percent = 300 / 10 = 30, shown as "4 / 10 [30%]". The division is safe because
                // the loop runs only when o is at least 1.
                if (i % 3 == 0)
                {
                    int percent = i * 100 / o;
                    UpdateProgress(string.Format("{0} / {1} [{2}%]", i + 1, o, percent), percent); // arrays are 0-based, listbox rows are 1-based
                }

                int row = 5 + i;
                SolverResult sr = irs.Results.Items[i];
                // First throws if the result's SolverID has no matching entry in Solvers.
                SolverInfo si = (from x in irs.Solvers where x.ID == sr.SolverID select x).First();
                int column = 1;

                this[row, column++] = SolverResultUtil.RankStr(_cfg, sr);
                if (showSolverID) this[row, column++] = sr.SolverID;

                string configname = si.ConfigName;
                // The asterisk marks unofficial solvers and matches the "(* Unofficial)" note in
                // the judges line.
                if (sr.Unofficial) configname += "*";
                this[row, column++] = configname;

                this[row, column++] = si.NameSufix;
                if (showLocation) this[row, column++] = si.Location;
                if (!hideCountry) this[row, column++] = si.Country;
                this[row, column++] = sr.RatingStr;
                this[row, column++] = sr.IsRated ? sr.SR.Rank.ToString() : "-";
                this[row, column++] = si.Title;

                if (!irs.TrackTotalsOnly)
                {
                    foreach (RoundResult rr in sr.RoundResults.Items)
                    {
                        // column2 remembers where this round starts, so a best round can be
                        // highlighted across its points cells and its time cell.
                        int column2 = column;
                        if (irs.MergeRoundResults)
                        {
                            this[row, column++] = WU.SmartRound((from x in rr.Problems select x.Points).Sum()).ToString();
                        }
                        else
                        {
                            foreach (ProblemPointsPair ppp in rr.Problems)
                            {
                                if (ppp.Empty)
                                    this[row, column++] = "-";
                                else
                                    this[row, column++] = ppp.Points.ToString();
                            }
                        }
                        this[row, column++] = rr.Time;
                        if (rr.Best)
                        {
                            // The highlight ends at column2 + 1 when merged (points and time), or
                            // at column2 + problem count when unmerged, which reaches the round's
                            // time cell.
                            BackColor(column2, row, column2 + (irs.MergeRoundResults ? 1 : rr.Problems.Count ), row, Color.Yellow);
                        }
                    }
                }

                this[row, column++] = sr.Points.ToString();
                this[row, column++] = sr.Time;

                if (irs.ShowRatingChange)
                {
                    // Unofficial solvers show dashes in both rating columns.
                    if (sr.Unofficial)
                    {
                        this[row, column++] = "-";
                        this[row, column++] = "-";
                    }
                    else
                    {
                        this[row, column++] = string.Format("{0:0.00}", sr.PerfRating);
                        // column is not advanced here, so C(row, column) below still points at the
                        // rating-change cell it styles. The increment comes after the styling.
                        this[row, column] = string.Format("{0:0.00}", sr.RatingChange);
                        // The largest change is shown in bold green and the smallest in bold red.
                        // If both are equal, for example with a single rated solver, only the
                        // green branch runs.
                        if (sr.RatingChange == irs.Results.MaxRatingChange)
                        {
                            Microsoft.Office.Interop.Excel.Range range = C(row, column);
                            range.Font.Color = Color.Green;
                            range.Font.Bold = true;
                        }
                        else if (sr.RatingChange == irs.Results.MinRatingChange)
                        {
                            Microsoft.Office.Interop.Excel.Range range = C(row, column);
                            range.Font.Color = Color.Red;
                            range.Font.Bold = true;
                        }
                        column++;
                    }
                }

                // This optional participation column is not counted in rowMaxCount, so it lies
                // outside the borders, formats and autofit.
                if (_cfg.Settings.ShowParticipantsCheckBoxes || _cfg.Settings.MatPlusExport)
                {
                    this[row, column++] = sr.Checked ? "+" : "-";
                }
            }

            if (showSolverID) R(2, 5, 2, rowCount - 1).Font.Name = "Courier New";

            // Name is column 3 when the ID column is shown (Rank, ID, Name) and column 2
            // otherwise.
            int namePos = showSolverID ? 3 : 2;
            HAlign(namePos, 5, namePos, rowCount - 1, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft);

            Merge(1, 1, rowMaxCount, 1);
            // Merges columns 2 to 4 of each of the maxCol solver header columns, so each solver
            // header spans the three header rows.
            for (int i = 1; i <= maxCol; i++)
                Merge(i, 2, i, 4);

            Merge(1, rowCount, rowMaxCount, rowCount);
            HAlign(1, rowCount, 1, rowCount, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft);
            VAlign(1, 1, rowMaxCount, rowCount, Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter);
            HAlign(1, 2, rowMaxCount, 4, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            AutoFitColumns(1, rowMaxCount);

            // The footer goes on the row below the judges line, spanning the solver columns, with
            // the report's binary version.
            CreatedByZALTEREL(rowCount + 1, maxCol, mReport.BS.BinaryVersion);
        }
    }
}
