/*
 * Writes one tournament's league points sheet. A top panel holds the tournament name, ID, date,
 * top-10 average and category, with labels merged across the left columns and values in the last
 * column. Below it, after a blank row, come a league title row and a table of solvers with their
 * rank, points and an optional performance rating. The ShowID, ShowCategory and ShowPerfRat flags
 * are "Y"/other strings, and they set both the panel rows and the table width.
 */
using IXVIRO.Models.Reports.Leagues;

using System.IO;

namespace IXVIRO.Common.Worker
{
    public class X2XLeaguePointsReport : X2XBase
    {
        readonly LeaguePointsReportDto _report;

        public X2XLeaguePointsReport(WCfg cfg, LeaguePointsReportDto report) : base(cfg)
        {
            _report = report;
        }
        /// <summary>
        /// Unlike the tournament-based sheets, the output folder comes from the report itself
        /// rather than from the configuration.
        /// </summary>
        public override string XlsPath
        {
            get
            {
                return Path.Combine(
                    _report.OutDir,
                    $"{_report.FileName}.xls"
                );
            }
        }
        protected override void CreateWorksheet(int _1)
        {
            bool showSolverID = _report.ShowID == "Y";
            bool showTournamentCategory = _report.ShowCategory == "Y";
            bool showSolverPerfRating = _report.ShowPerfRat == "Y";

            SetWorksheetName(_report.FileName);

            // SolversTable column count (2nd row of template)
            int maxCol = 3;
            if (showSolverID) maxCol++;
            if (showSolverPerfRating) maxCol++;

            //////////////////////////////////////////////////////////////////////////////
            // TOP PANEL
            int r = 1, c = 1, c2 = c + maxCol;

            this[r, c] = _report.Info.Name;

            // Row 2 is kept for the ID line even when IDs are hidden, so it stays empty but is
            // still bordered and merged.
            r++;
            c = 1;
            if ( showSolverID )
            {
                this[r, c] = _report.Headers["ID"];
                this[r, c2] = _report.Info.ID;
            }

            r++;
            this[r, c] = _report.Headers["Date"];
            // EndDate is read with .Value, which throws if the tournament has no end date.
            this[r, c2] = _report.Info.EndDate.Value;

            r++;
            this[r, c] = _report.Headers["Top10"];
            this[r, c2] = _report.Info.Top10AverageStr;

            if ( showTournamentCategory )
            {
                r++;
                this[r, c] = _report.Headers["Category"];
                this[r, c2] = _report.Info.Category.ToString();
            }

            Merge(1, 1, c2, 1);
            HAlign(1, 1, 1, 1, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            Bold(1, 1, 1, 1);

            AllBorders(1, 2, c2, r);
            Bold(1, 2, 1, r);
            BackColor(1, 2, c2 - 1, r, System.Drawing.Color.Cyan);
            HAlign(1, 2, 1, r, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight);
            HAlign(c2, 2, c2, r, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft);
            // Each panel label is merged from column 1 to c2 - 1, leaving c2 for its value.
            for (int j = 2; j <= r; j++)
            {
                Merge(1, j, c2 - 1, j);
            }

            // Skipping two rows leaves one blank row between the panel and the league title.
            r += 2;
            this[r, 1] = _report.LeagueName + " - " + _report.Headers["Points"];
            Merge(1, r, c2, r);
            Bold(1, r, c2, r);
            HAlign(1, r, c2, r, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);

            r++;
            c = 1;
            if ( showSolverID ) this[r, c++] = _report.Headers["ID"];
            this[r, c++] = _report.Headers["Name"];
            this[r, c++] = _report.Headers["Country"];
            this[r, c++] = "#";
            this[r, c++] = _report.Headers["Points"];
            if ( showSolverPerfRating ) this[r, c++] = _report.Headers["Perf.Rat."];

            // r0 is the table's header row. Data rows follow from r0 + 1, and after the loop r is
            // the last solver row, or r0 if there are no solvers.
            int r0 = r;
            foreach ( LeagueSolverDto ls in _report.Solvers )
            {
                c = 1;

                ++r;
                if ( showSolverID ) this[r, c++] = ls.ID;
                this[r, c++] = ls.Name;
                this[r, c++] = ls.Country;
                this[r, c++] = ls.RankStr;
                this[r, c++] = ls.LeaguePointsStr;
                if ( showSolverPerfRating ) this[r, c++] = ls.PerformanceRatingStr;
            }

            if ( showSolverID )
            {
                // Only column 1 is set in Courier New, because that is where the ID sits when IDs
                // are shown.
                R(1, r0, 1, r).Font.Name = "Courier New";
            }

            Bold(1, r0, c2, r0);
            BackColor(1, r0, c2, r0, System.Drawing.Color.Cyan);
            HAlign(1, r0, c2, r0, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);

            if ( showSolverID )
            {
                HAlign(1, r0 + 1, 1, r, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            }

            int namePos = showSolverID ? 3 : 2;
            HAlign(namePos, r0 + 1, c2, r, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);

            AllBorders(1, r0, c2, r);
            AutoFitColumns(1, c2);

            // The footer is placed one blank row below the table.
            CreatedByZALTEREL(r + 2, c2);
        }
    }
}
