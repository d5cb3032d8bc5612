/*
 * Exports the tourney database to a workbook with two worksheets: index 1 lists tournaments and
 * index 2 lists each tournament's problems. Each sheet fetches its data from a service taken from
 * the service manager and releases the service right after the call. A cancel request makes a
 * sheet return at once, which leaves it partly filled. The range helpers take column first, then
 * row, while the indexer takes row first.
 */
using MMProblem;
using MMProblem.Board;
using MMProblem.Notation;
using MMUtil.Helpers.Worker;
using IXVIRO.Models.CO;
using IXVIRO.Models.DB.Common;
using IXVIRO.Models.DB.STPDB;
using IXVIRO.Services.DB.Diagrams;
using IXVIRO.Services.DB.Tourneys;
using System.IO;

namespace IXVIRO.Common.Worker
{
    public class X2XSTPDBTourneys : X2XBase
    {
        public X2XSTPDBTourneys(WCfg cfg) : base(cfg)
        {
        }

        public override string XlsPath => Path.Combine(_cfg.OutboxDir, "STPDB-TOURNEYS.xls");

        private void CreateProblemsWorksheet()
        {
            pWS.Name = "Problems";

            // The tournament list and all diagrams are read up front. Diagrams are then looked up
            // per tournament ID inside the loop.
            var list = _cfg.DSM.Get<ITourneyService>().Get();
            _cfg.DSM.Release<ITourneyService>();

            var diagrams = _cfg.DSM.Get<IDiagramService>().GetByIds();
            _cfg.DSM.Release<IDiagramService>();

            // count is the number of diagrams, not tournaments, because the progress figures track
            // problem rows.
            int count = diagrams.Items.Count;

            int column = 1;
            this[1, column++] = "Name";
            this[1, column++] = "Year";
            this[1, column++] = "Date";
            this[1, column++] = "Country";
            this[1, column++] = "ID";
            this[1, column++] = "Stip.";
            this[1, column++] = "FEN";
            int maxColumn = column - 1;

            Bold(1, 1, maxColumn, 1);
            BackColor(1, 1, maxColumn, 1, System.Drawing.Color.Cyan);

            var row = 2;

            for (int i = 0; i < list.Items.Count; i++)
            {
                if (WorkerBase.Cancelling)
                {
                    SetCancelledMessage();
                    return;
                }

                var t = list.Items[i];

                // The check runs once per tournament, so progress is reported only when row
                // happens to be a multiple of 25 at that moment. For example, row 50 out of 200
                // diagrams reports 25%.
                if (row % 25 == 0)
                {
                    int percentage = (row * 100) / count;
                    UpdateProgress($"Problems {row} / {count} [{percentage}%]", percentage);
                }

                foreach (var item in diagrams[t.ID].Items)
                {
                    string fen = item.FEN;
                    // Unless the user notation is FEN itself, the position is converted to the
                    // chosen notation. Any exception while building the board or converting falls
                    // back to the stored FEN, so one bad position does not stop the export.
                    if (_cfg.Settings.DiagramsSetting.Notation != NotationEnum.FEN)
                    {
                        try
                        {
                            var board = new MBoard(b => b.NoFairyPieces().WithFEN(item.FEN));
                            fen = new MNotationEngine(x => x.WithBoard(board))
                            {
                                UserNotation = _cfg.Settings.DiagramsSetting.Notation
                            }.UserFEN;
                        }
                        catch
                        {
                            fen = item.FEN;
                        }
                    }

                    column = 1;
                    this[row, column++] = t.Name;
                    this[row, column++] = t.StartDate.Year;
                    // Dates known only by year show "-" here, because the year already appears in
                    // the previous column.
                    this[row, column++] = t.StartDate.IsYear ? "-" : t.StartDate.Value;
                    this[row, column++] = t.Country;
                    this[row, column++] = item.ProblemID;
                    this[row, column++] = item.Stipulation;
                    this[row, column++] = fen;

                    row++;
                }
            }

            var maxRow = row;

            AllBorders(1, 1, maxColumn, maxRow);

            R(1, 2, 1, maxRow - 1).Font.Name = "Courier New";
            NumberFormat(1, 2, 1, maxRow - 1, "@");

            // Columns 2, 4, 5 and 6 are Year, Country, ID and Stip.; they are centred.
            var list_ = new int[] { 2, 4, 5, 6 };
            foreach (var item in list_)
            {
                HAlign(item, 1, item, maxRow, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignCenter);
            }

            AutoFitColumns(1, maxColumn);
        }

        private void CreateTourneysWorksheet()
        {
            pWS.Name = "Tournaments";

            // This sheet reads the same tournament list again; it does not share it with the
            // problems sheet.
            var list = _cfg.DSM.Get<ITourneyService>().Get();
            _cfg.DSM.Release<ITourneyService>();

            int count = list.Items.Count;

            int column = 1;
            this[1, column++] = "ID";
            this[1, column++] = "Year";
            this[1, column++] = "Date";
            this[1, column++] = "Name";
            this[1, column++] = "Country";
            this[1, column++] = "Tag";
            this[1, column++] = "Director";
            this[1, column++] = "Annotator/Location";
            int maxColumn = column - 1;

            // One header row plus one row per tournament. Borders are drawn over this range before
            // any data is written.
            int maxRow = count + 1;

            Bold(1, 1, maxColumn, 1);
            BackColor(1, 1, maxColumn, 1, System.Drawing.Color.Cyan);

            AllBorders(1, 1, maxColumn, maxRow);

            // Column 1 is the tournament ID. It gets a fixed-width font and the "@" text format,
            // so Excel keeps each value as written.
            R(1, 2, 1, maxRow - 1).Font.Name = "Courier New";
            NumberFormat(1, 2, 1, maxRow - 1, "@");

            for (int i = 0; i < count; i++)
            {
                if (WorkerBase.Cancelling)
                {
                    SetCancelledMessage();
                    return;
                }

                Tourney pos = list.Items[i];

                int row = i + 2;
                column = 1;
                this[row, column++] = pos.ID;
                this[row, column++] = pos.StartDate.Year;
                this[row, column++] = pos.StartDate.IsYear ? "-" : pos.StartDate.Value;
                this[row, column++] = pos.Name;
                this[row, column++] = pos.Country;
                this[row, column++] = pos.Tag;
                this[row, column++] = pos.Director;
                this[row, column++] = pos.AdditionalInfo;

                // Progress is reported after every tenth tournament. For example, the 10th of 40
                // reports 25%.
                if ((i + 1) % 10 == 0)
                {
                    int percentage = ((i + 1) * 100) / count;
                    UpdateProgress($"Tournaments {i + 1} / {count} [{percentage}%]", percentage);
                }
            }

            AutoFitColumns(1, maxColumn);
        }

        /// <summary>
        /// The base class is expected to call this once for each worksheet index, up to
        /// NumberOfWorksheets. Any index other than 1 or 2 writes nothing.
        /// </summary>
        protected override void CreateWorksheet(int index = 1)
        {
            switch (index)
            {
                case 1:
                    CreateTourneysWorksheet();
                    break;

                case 2:
                    CreateProblemsWorksheet();
                    break;
            }
        }

        protected override int NumberOfWorksheets => 2;
    }
}
