/*
 * Writes one worksheet of per-problem difficulty statistics from a report. Row 1 holds the title,
 * row 2 holds the tournament name with the solver count, and row 3 holds cyan column headers. One
 * row per statistics item follows from row 4. The range helpers take column first, then row, which
 * is the reverse of the indexer's order.
 */
using IXVIRO.Models;
using System.IO;

namespace IXVIRO.Common.Worker
{
    public class X2XProblemDificulty : X2XBase
    {
        private readonly ProblemsDifficultyReport mReport;

        public X2XProblemDificulty(WCfg cfg, ProblemsDifficultyReport report) : base(cfg)
        {
            mReport = report;
        }

        /// <summary>
        /// The file goes to the outbox, named after the report's base file name.
        /// </summary>
        public override string XlsPath => Path.Combine(_cfg.OutboxDir, mReport.BS.FileName + ".xls");

        protected override void CreateWorksheet(int _1)
        {
            var tbs = mReport.TBS;

            SetWorksheetName(tbs.Info.Name);

            this[1, 1] = tbs.Title;
            this[2, 1] = tbs.Info.Name + " (" + mReport.PDS.Statistics.SolversCount + " " + mReport["Solvers"] + ")";

            this[3, 1] = mReport["ID"];
            this[3, 2] = mReport["Tag"];
            this[3, 3] = mReport["Difficulty"];
            this[3, 4] = mReport["Average"];
            this[3, 5] = mReport["MaxPoints"];
            this[3, 6] = mReport["AnyPoints"];
            this[3, 7] = mReport["WrongSol"];
            this[3, 8] = mReport["NoSol"];

            Merge(1, 1, 8, 1);
            Merge(1, 2, 8, 2);

            Bold(1, 1, 8, 2);
            BackColor(1, 3, 8, 3, System.Drawing.Color.Cyan);

            // Data starts under the three header rows. With ten items, rows 4 to 13 are filled and
            // row ends at 14.
            int row = 4;
            foreach (var item in mReport.PDS.Statistics.Items)
            {
                this[row, 1] = item.ID;
                this[row, 2] = item.Tag;
                this[row, 3] = item.Difficulty.ToString();
                this[row, 4] = item.Average.ToString("0.00");
                this[row, 5] = item.MaxPoints;
                this[row, 6] = item.AnyPoints;
                this[row, 7] = item.MinPointsWrongSolution;
                this[row, 8] = item.MinPointsNoSolution;

                row++;
            }

            // Borders and centring stop at row - 1, the last data row. The creator line then goes
            // on the first free row below it.
            AllBorders(1, 3, 8, row - 1);
            HAlign(1, 1, 8, row - 1, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);

            AutoFitColumns(1, 8);

            CreatedByWFCC(row, 8);
        }
    }
}
