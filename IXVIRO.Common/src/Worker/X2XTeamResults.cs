/*
 * Writes a team results worksheet from a report. The sheet has four header rows: a title, then
 * Rank, Name, Country, a Points/Time pair for each round and a Total pair, and then the maximum
 * values. One row per team follows. In report version v1_1, each team row is highlighted and
 * followed by one row per solver. A footer names the judges. The range helpers take column first,
 * then row, while the indexer takes row first.
 */
using Microsoft.Office.Interop.Excel;
using MMUtil;
using IXVIRO.Models;
using IXVIRO.Models.DB.Common;
using IXVIRO.Models.DB.Rounds;
using System;
using System.IO;
using System.Linq;

namespace IXVIRO.Common.Worker
{
    public class X2XTeamResults : X2XBase
    {
        private readonly TeamResultsReport mReport;

        public X2XTeamResults(WCfg cfg, TeamResultsReport report) : base(cfg)
        {
            mReport = report;
        }

        public override string XlsPath => Path.Combine(_cfg.OutboxDir, mReport.BS.FileName + ".xls");

        protected override void CreateWorksheet(int _1)
        {
            TeamResultsSection trs = mReport.TRS;

            SetWorksheetName(mReport.TBS.Info.Name);

            // Three fixed columns, two per round and two for the total. With 3 rounds that gives
            // 11 columns: rounds in 4–9 and the total in 10–11.
            int cols = 5 + trs.Rounds.Items.Count * 2;
            // rows is the row after the last data row, and it holds the judges footer. Two teams
            // give rows 7. In v1_1, adding three solvers per team gives 13, with data in rows
            // 5–12.
            int rows = trs.Results.Items.Count + 5;
            if (mReport.BS.Version == EReportVersion.v1_1)
            {
                foreach (var item in trs.Results.Items)
                {
                    rows += item.SolverPoints.Count;
                }
            }

            // Borders and text format cover rows 2 to rows - 1. This leaves out the title row and
            // the footer.
            AllBorders(1, 2, cols, rows - 1);
            NumberFormat(1, 2, cols, rows - 1, "@");

            this[1, 1] = mReport.TBS.Title + " - " + mReport.TBS.Info.Name;
            Merge(1, 1, cols, 1);

            // Rank, Name and Country each span header rows 2–4 in their own column.
            this[2, 1] = mReport["Rank"];
            Merge(1, 2, 1, 4);

            this[2, 2] = mReport["Name"];
            Merge(2, 2, 2, 4);

            this[2, 3] = mReport["Country"];
            Merge(3, 2, 3, 4);

            int col = 4;

            foreach (var item in trs.Rounds.Items)
            {
                this[2, col] = mReport["Round"] + $" {item.ID}";
                Merge(col, 2, col + 1, 2);

                this[3, col] = mReport["Points"];
                this[3, col + 1] = mReport["Time"];

                // Only problems that have a solution count toward the round's maximum points.
                int number = item.Items.Count(x => !x.NoSolution);

                // The row-4 maximum equals best results × counted problems × points per problem.
                // For example, 3 × 6 × 5 gives 90.
                this[4, col] = trs.NumberOfBestResults * number * trs.Rounds.PointsPerProblem;
                this[4, col + 1] = trs.NumberOfBestResults * item.MaxTime;

                col += 2;
            }

            this[2, col] = mReport["Total"];
            Merge(col, 2, col + 1, 2);

            this[3, col] = mReport["Points"];
            this[3, col + 1] = mReport["Time"];

            this[4, col] = trs.MaxPoints;
            this[4, col + 1] = trs.MaxTime;

            Pattern(1, 2, cols, 4, XlPattern.xlPatternGray8);

            int row = 5;

            int max = trs.Results.Items.Count;
            int countt = 1;
            foreach (var item in trs.Results.Items)
            {
                string r = item.Rank.ToString();

                // A shared rank is shown as a span, such as "3-4"; ENV.INT_INVALID means no second
                // rank.
                if (item.Rank2 != ENV.INT_INVALID)
                {
                    r += $"-{item.Rank2}";
                }

                this[row, 1] = r;

                this[row, 2] = item.TeamPoints.Name;
                this[row, 3] = item.TeamPoints.Country;

                col = 4;
                if (mReport.BS.Version == EReportVersion.v1_1)
                {
                    BackColor(1, row, cols, row, System.Drawing.Color.Cyan);
                    Bold(1, row, cols, row);
                }

                foreach (PointsTimePair pt in item.TeamPoints.RoundResults)
                {
                    this[row, col++] = pt.Points.ToString();
                    this[row, col++] = pt.Time;
                    // col has already moved past the pair, so col - 2 and col - 1 are the Points
                    // and Time cells just written.
                    if (pt.Best)
                    {
                        BackColor(col - 2, row, col - 1, row, System.Drawing.Color.Yellow);
                    }
                }

                this[row, col++] = item.TeamPoints.Total.Points.ToString();
                this[row, col] = item.TeamPoints.Total.Time;

                row++;

                // In v1_1, the team's solvers are listed under it. Each solver row leaves column 1
                // empty and uses the same column layout as the team row.
                if (mReport.BS.Version == EReportVersion.v1_1)
                {
                    foreach (var soler in item.SolverPoints)
                    {
                        this[row, 2] = soler.Name;
                        this[row, 3] = soler.Country;

                        col = 4;

                        foreach (PointsTimePair pt in soler.RoundResults)
                        {
                            this[row, col++] = pt.Points.ToString();
                            this[row, col++] = pt.Time;
                        }

                        this[row, col++] = soler.Total.Points.ToString();
                        this[row, col] = soler.Total.Time;
                        row++;
                    }
                }

                // Progress counts teams only, not solver rows. For example, team 2 of 8 reports
                // 25%.
                int percentage = (countt * 100) / max;
                UpdateProgress($"{countt++} / {max} [{percentage}%]", percentage);
            }

            HAlign(1, 1, cols, rows - 1, XlHAlign.xlHAlignCenter);
            VAlign(1, 1, cols, rows, XlVAlign.xlVAlignCenter);
            Bold(1, 1, cols, 4);
            HAlign(2, 5, 2, rows - 1, XlHAlign.xlHAlignLeft);

            string name = mReport["MainJudge"] + ": " + mReport.TBS.Director.Name;
            // The assistant and selector are added only when their name is not "-". Each is
            // separated from the previous name by ten spaces.
            if (mReport.TBS.Assistant.Name != "-")
            {
                name += new string(' ', 10) + mReport["Assistant"] + ": " + mReport.TBS.Assistant.Name;
            }

            if (mReport.TBS.Selector.Name != "-")
            {
                name += new string(' ', 10) + mReport["ProblemsSelectedBy"] + ": " + mReport.TBS.Selector.Name;
            }

            this[rows, 1] = name;
            Merge(1, rows, cols, rows);
            Bold(1, rows, cols, rows);

            AutoFitColumns(1, cols);

            // The creator line goes one row below the footer.
            CreatedByWFCC(rows + 1, 7, mReport.BS.BinaryVersion);
        }
    }
}
