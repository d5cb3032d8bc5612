/*
 * Builds a league standings sheet made of a title, a table of the league's tournaments, and a
 * standings table of solvers with a rank and points pair for each tournament. Unlike the other
 * sheets, it writes through the base class's cursor-style helpers (Select, Val, HVal, NewLine,
 * Left/Right/Up/Down), which move CurrRow and CurrCol. Each section therefore starts where the
 * previous one left the cursor, and CreateWorksheet chains them in a fixed order.
 * SetCommonVariables must run first, because it sets the option flags and seeds _maxCol.
 * SolversTable then widens _maxCol, and CreatedBySection and the final autofit read it.
 */
using IXVIRO.Models.Reports.Leagues;

using System;
using System.IO;

namespace IXVIRO.Common.Worker
{
    public class X2XLeagueStandingsReport : X2XBase
    {
        readonly LeagueStandingsReportDto _report;

        /// <summary>
        /// These fields are shared between the chained section methods. They are filled in
        /// SetCommonVariables and SolversTable.
        /// </summary>
        bool _showID, _showCategory, _showPerfRat;
        int _maxCol, _tColSpan;
        const int _TNAME_SPAN = 5;
        const int _SNAME_SPAN = 5;
        const int _WINNERS_SPAN = 8;


        public X2XLeagueStandingsReport(WCfg cfg, LeagueStandingsReportDto report) : base(cfg)
        {
            _report = report;
        }
        /// <summary>
        /// Unlike the other sheets, the file has a fixed name in the reports folder, so each run
        /// produces the same path.
        /// </summary>
        public override string XlsPath {
            get { return Path.Combine(_cfg.ReportsDir, "League-Standings.xls" );  }
        }
        /// <summary>
        /// Each step returns this, so the sections run in sequence on the same cursor.
        /// </summary>
        protected override void CreateWorksheet(int _ = 1)
        {
            SetCommonVariables()
                .SetTitle()
                .TournamentsTable()
                .SolversTable()
                .CreatedBySection()
                .AutoFitColumns(1, _maxCol);
        }
        private X2XLeagueStandingsReport SetCommonVariables()
        {
            SetWorksheetName(_report.Code + "-" + _cfg[MMUtil.Translation.EM.League]);

            _showID = _report.ShowID == "Y";
            _showCategory = _report.ShowCategory == "Y";
            _showPerfRat = _report.ShowPerfRat == "Y";

            // _tColSpan is 6 plus one for each of the category and ID options, so 8 with both on.
            // It seeds _maxCol, which starts at 0.
            _tColSpan = 6;
            // Tournaments table column count (1st row of template)
            if (_showCategory) _tColSpan++;
            if (_showID) _tColSpan++;

            _maxCol = Math.Max(_maxCol, _tColSpan);
            return this;
        }
        private X2XLeagueStandingsReport SetTitle()
        {
            Select(1,1)
                .Caption(_report.Name + " (" + _report.AsOfDateStr + ")",1);

            return this;
        }
        private X2XLeagueStandingsReport TournamentsTable()
        {
            Caption(_report.Headers["Tournaments"], 1);
            HValR( "#", 1 );
            if ( _showID ) HValR( _report.Headers["ID"], 1 );
            HValR( _report.Headers["Location"], 1 )
                .HValR( _report.Headers["Date"], 1 )
                .HVal( _report.Headers["Name"], 1 ).ColSpanR( _TNAME_SPAN )
                .HVal( _report.Headers["Top10"], 1 ).ColSpanR( 2 );
                if (_showCategory) HValR( _report.Headers["Cat."], 1 );
            HVal( _report.Headers["Winner"], 1 ).ColSpan( _WINNERS_SPAN );

            // r0 is the cursor row after the header cells. The loop below merges the two rows
            // above it, from column 1 to the current cursor column.
            int r0 = CurrRow;

            for ( int j = 2; j >= 1; j-- )
                Merge( 1, r0 - j, CurrCol, r0 - j );

            // i runs from 1 so it can double as the displayed row number, while the tournament is
            // read at index i - 1.
            for ( int i = 1; i <= _report.Tourneys.Count; i++ )
            {
                TourneyInfoDto ti = _report.Tourneys[i - 1];

                NewLine(1)
                    .Val(i.ToString(),1).VCenterR()
                    ;
                if (_showID) Val(ti.ID, 1).CourierNew().HCenter().VCenterR();

                Val(ti.Code,1).HCenter().VCenterR()
                    .Val(ti.EndDate.Value,1).HCenter().VCenterR()
                    .Val(ti.Name,1).HLeft().VCenter().ColSpanR( _TNAME_SPAN )
                    .Val(ti.Top10AverageStr,1).ColSpan(2).HCenter().VCenterR();
                    if (_showCategory)
                        Val(ti.Category.ToString(),1).HCenterR();
                    // Several winners share one cell, one per line, joined with CR/LF.
                    Val( String.Join("\r\n", ti.Winners),1 ).ColSpanR(_WINNERS_SPAN);
            }

            // The borders run from r0 to the cursor's final row and stop one column short of the
            // cursor column.
            AllBorders(1, r0, CurrCol-1, CurrRow);
            NewLine(2);
            return this;
        }
        private X2XLeagueStandingsReport SolversTable()
        {
            Caption(_report.Headers["Standings"],1);
            int r0 = CurrRow;
            HValR( "#", 2 );
            if (_showID) HValR(_report.Headers["ID"],2);
            HVal(_report.Headers["Name"],2);
            Merge(CurrCol,CurrRow,CurrCol+_SNAME_SPAN-1,CurrRow);
            Right(_SNAME_SPAN)
            .HValR(_report.Headers["Country"],2)
            .HValR(_report.Headers["Pts."],2);
            // The perf rating header shows how many best results it is based on, for example
            // "(≤5)" when NumberOfBestResults is 5.
            if ( _showPerfRat ) HValR( $"{_report.Headers["Perf.Rat."]}\r\n(≤{_report.NumberOfBestResults})", 2 );

            foreach (TourneyInfoDto ti in _report.Tourneys)
            {
                // Each tournament header spans two columns. The cursor steps back and down to
                // write the "#" and "Pts." sub-headers below it, then moves up again, so the next
                // tournament starts on the upper header row.
                HVal(ti.Code, 1).ColSpan(2).Left(1).Down(1)
                    .HValR("#", 1)
                    .HValR(_report.Headers["Pts."], 1)
                    .Up(1)
                    ;
            }

            // max records the last header column before the data rows move the cursor.
            int max = CurrCol - 1;

            NewLine(1);
            foreach ( SolverRowDto sr in _report.Solvers.Rows )
            {
                NewLine(1)
                    .Val(sr.Rank.ToString(), 1).HCenterR();
                if ( _showID ) Val( sr.ID, 1 ).CourierNew().HCenterR();
                Val( sr.Name, 1 ).ColSpanR( 5 )
                    .Val( sr.Country, 1 ).HCenterR().Val( sr.PointsStr, 1 ).HCenter().BoldR();
                if ( _showPerfRat ) Val( sr.PerfRatStr, 1).HCenterR();

                foreach ( SolverCellDto sc in sr.Cells )
                {
                    Val(sc.RankStr, 1).HCenterR()
                        .Val(sc.PointsStr, 1).HCenterR()
                        ;
                    // Countable results step the cursor back one cell and colour it yellow,
                    // marking the points that count toward the standings.
                    if (sc.Countable == "Y") Left(1).BackColorR(System.Drawing.Color.Yellow);
                }
            }

            // The table width is the wider of the header and the last data row, and it also widens
            // _maxCol for the footer and the autofit.
            max = Math.Max(CurrCol - 1, max);

            // The row above r0, which holds the Standings caption, is merged across the full table
            // width.
            Merge(1, r0 - 1, max, r0 - 1);
            AllBorders(1, r0, max, CurrRow);
            _maxCol = Math.Max(_maxCol, max);
            NewLine(1);
            return this;
        }
        private X2XLeagueStandingsReport CreatedBySection()
        {
            NewLine(1);
            CreatedByZALTEREL(CurrRow, _maxCol);
            NewLine(1);
            return this;
        }
    }
}
