/*
 * Writes a tournament's locations sheet. A three-row judges table (main judge, assistant, problem
 * selector) holds labels merged across columns 1 to 3 and name and country in columns 4 and 5.
 * Below it comes a seven-column table with one row per location, from row 7. Cells are written
 * through the indexer as [row, column], and ranges as (column, row, column, row).
 */
using System.IO;

using Os = IXVIRO.Services.OutputService;
using WSvc = IXVIRO.Services.WorkerService;

namespace IXVIRO.Common.Worker
{
    public class X2XLocations : X2XBase
    {
        private readonly LocationsReport mReport;

        public X2XLocations(WCfg cfg, LocationsReport report) 
            : base(cfg)
        {
            mReport = report;
        }
        public override string XlsPath
        {
            get { return Path.Combine(_cfg.OutboxDir, mReport.BS.FileName + ".xls"); }
        }
        protected override void CreateWorksheet(int _)
        {
            TournamentBaseSection tbs = mReport.TBS;
            SetWorksheetName(tbs.Info.Name);

            // Judges table
            this[1, 1] = mReport["MainJudge"];
            Merge(1, 1, 3, 1);
            this[1, 4] = tbs.Director.Name;
            this[1, 5] = tbs.Director.Country;
            this[2, 1] = mReport["Assistant"];
            Merge(1, 2, 3, 2);
            this[2, 4] = tbs.Assistant.Name;
            this[2, 5] = tbs.Assistant.Country;
            this[3, 1] = mReport["ProblemsSelectedBy"];
            Merge(1, 3, 3, 3);
            HAlign(1, 1, 3, 3, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight);
            Bold(1, 1, 3, 3);
            BackColor(1, 1, 3, 3, System.Drawing.Color.Cyan);
            this[3, 4] = tbs.Selector.Name;
            this[3, 5] = tbs.Selector.Country;

            // Table header
            this[5, 1] = tbs.Title;
            HAlign(1, 5, 1, 5, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            HAlign(5, 1, 7, 3, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            Merge(1, 5, 7, 5);
            this[6, 1] = mReport["Country"];
            this[6, 2] = mReport["Location"];
            this[6, 3] = mReport["Participants"] + "(#)";
            this[6, 4] = mReport["Name"];
            this[6, 5] = mReport["Country"];
            // Column 7 has no header label, but each data row writes a number into it.
            this[6, 6] = "IXVIRO";
            Bold(1, 6, 7, 6);
            BackColor(1, 6, 7, 6, System.Drawing.Color.Cyan);

            // Locations
            int r = 7;
            // Numbers count down from the item count, so with 3 locations the rows get 3, 2 and 1.
            int sort = mReport.Locations.Items.Count;
            foreach (LocationItem li in mReport.Locations.Items)
            {
                this[r, 1] = li.Country;
                this[r, 2] = li.Name;
                this[r, 3] = li.NumberOfSolvers;
                this[r, 4] = li.Controller.Name;
                this[r, 5] = li.Controller.Country;
                this[r, 6] = li.UsedIXVIRO;
                this[r, 7] = sort--;
                r++;
            }

            // max is the last data row. With no locations it is 6, the header row, and the footer
            // lands on row 7.
            int max = r - 1;
            HAlign(1, 7, 1, max, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            HAlign(3, 7, 3, max, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            HAlign(5, 7, 7, max, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            AutoFitColumns(1, 7);

            // Borders skip row 4 and the title row 5, so the two tables are framed separately.
            AllBorders(1, 1, 7, 3);
            AllBorders(1, 6, 7, max);

            CreatedByZALTEREL(max+1, 7);
        }
    }
}
