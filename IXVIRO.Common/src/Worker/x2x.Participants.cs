/*
 * Writes a tournament's participants sheet. A title sits in row 1 and a "Participants" caption in
 * row 2, both merged across the table. Column headers are in row 3 and one numbered row per solver
 * follows from row 4, with the optional ID, country and FIDE ID columns. The column count is
 * computed up front so borders, alignment and merges can be applied before the rows are written.
 */
using System.IO;

using Os = IXVIRO.Services.OutputService;
using WSvc = IXVIRO.Services.WorkerService;

namespace IXVIRO.Common.Worker
{
    public class X2XParticipants : X2XBase
    {
        private readonly ParticipantsReport mReport;

        public X2XParticipants(WCfg cfg, ParticipantsReport report) : base(cfg)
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
            bool showSolverID = !mReport.BS.HideSolverID;
            bool showCountry = !tbs.HideCountry;

            // SolversTable column count (2nd row of template)
            int maxCol = 6;
            // The header is on row 3, so n solvers end on row 3 + n.
            int rowCount = 3 + mReport.Solvers.Count;

            if (showSolverID) maxCol++;
            if (showCountry) maxCol++;
            if (tbs.ShowFIDEID) maxCol++;

            // Borders, formatting
            AllBorders(1, 3, maxCol, rowCount);
            Bold(1, 1, maxCol, 3);
            this[1, 1] = tbs.Title;
            this[2, 1] = mReport["Participants"];
            HAlign(1, 1, maxCol, 2, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            Merge(1, 1, maxCol, 1);
            Merge(1, 2, maxCol, 2);    // a bit quick & dirty...

            int j = 1;
            this[3, j++] = "#";
            int col = 1;
            if (showSolverID)
            {
                this[3, j++] = mReport["ID"];
                col++;
            }
            // col is 1, or 2 with IDs, so the row number and the ID column are centered.
            HAlign(1, 3, col, rowCount, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            // The last five columns are centered. With 8 columns that is columns 4 to 8 (Cat
            // through #).
            HAlign(maxCol - 4, 3, maxCol, rowCount, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            VAlign(1, 3, maxCol, rowCount, Microsoft.Office.Interop.Excel.XlVAlign.xlVAlignCenter);

            this[3, j++] = mReport["Name"];
            this[3, j++] = mReport["Cat"];
            if (showCountry)
            {
                this[3, j++] = mReport["Country"];
            }
            this[3, j++] = mReport["Title"];
            this[3, j++] = mReport["Rating"];
            this[3, j++] = "#";
            if (tbs.ShowFIDEID)
            {
                this[3, j++] = "FIDE#";
            }
            BackColor(1, 3, maxCol, 3, System.Drawing.Color.Cyan);

            int r = 4;
            int i = 0;
            foreach (SolverInfo si in mReport.Solvers)
            {
                j = 1;
                this[r, j++] = (++i).ToString();
                if (showSolverID)
                {
                    this[r, j++] = si.ID;
                }
                this[r, j++] = si.ConfigName;
                this[r, j++] = si.NameSufix;
                if (showCountry)
                {
                    this[r, j++] = si.Country;
                }
                this[r, j++] = si.Title;
                // The minimum float and int values stand for "no rating", so dashes are shown
                // unless both the rating and its rank are set.
                if (si.Rating != float.MinValue && si.RatingRank != int.MinValue)
                {
                    this[r, j++] = si.RatingStr;
                    this[r, j++] = si.RatingRank;
                }
                else
                {
                    this[r, j++] = "-";
                    this[r, j++] = "-";
                }
                if (tbs.ShowFIDEID)
                {
                    this[r, j++] = si.FIDEID;
                }
                r++;
            }

            // Column 2 holds the IDs only when they are shown, and it is set in a monospaced font.
            if (showSolverID) R(2, 4, 2, rowCount).Font.Name = "Courier New";
            AutoFitColumns(1, maxCol);
            CreatedByZALTEREL(rowCount + 1, maxCol, mReport.BS.BinaryVersion);
        }
    }
}
