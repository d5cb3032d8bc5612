/*
 * Builds a rating-list spreadsheet through Excel COM interop and saves it as a legacy .xls file in
 * the outbox folder. OnDoWork loads the rating list and picks the file name, then calls
 * ExportRatingList. That method starts its own Excel instance and fills a tournaments sheet, then
 * an unrated-solvers sheet in MatPlus mode only, then the non-active, half-rating and full-rating
 * sheets. It saves, quits Excel and releases the COM objects. ExportRatingList returns 0 on
 * success and 1 on failure, and a cancelled run returns SetCancelledMessage's value. The finally
 * block shuts down any Excel instance still held when the method exits early.
 */
using Microsoft.Office.Interop.Excel;
using MMUtil.Helpers;
using MMUtil.Helpers.Worker;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using IXVIRO.Models.Enums;
using IXVIRO.Services.DB.SolverRatings;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Services.DB.Tournaments;
using Excel = Microsoft.Office.Interop.Excel;
using IXVIRO.Services.DB.Ratings;
using IXVIRO.Models.DB.Ratings;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.Tournaments;

namespace IXVIRO.Common.Worker
{
   /// <summary>
   /// Background worker that turns the rating list selected by RatingListID into an Excel file,
   /// reporting progress through UpdateProgress and honouring WorkerBase.Cancelling between rows.
   /// </summary>
   public class ExportRatingListWorker : CfgWorkerBase
   {
      /// <summary>
      /// ID of the rating list to export; it must be set before the worker runs, because OnDoWork
      /// looks the list up by this value.
      /// </summary>
      public int RatingListID { get; set; }

      // =======================================================================
      public ExportRatingListWorker(WCfg cfg) : base(cfg)
      {
      }

      // =======================================================================
      protected override void OnDoWork(DoWorkEventArgs e)
      {
         // MatPlus mode adds the "MatPlus_" file prefix, the unrated-solvers sheet and extra
         // birthdate and ID columns on the other sheets.
         bool matPlus = _cfg.Settings.MatPlusExport;
         // Each service taken from DSM with Get is handed back with Release as soon as the single
         // call is done, and the same pairing is kept throughout the file.
         RatingList rl = _cfg.DSM.Get<IRatingService>().Get(RatingListID);
         _cfg.DSM.Release<IRatingService>();

         // The name comes from the list date, such as "Rating_yyyy-MM-dd.xls", and MatPlus mode
         // turns it into "MatPlus_Rating_yyyy-MM-dd.xls".
         string fileName = string.Format("Rating_{0:yyyy-MM-dd}.xls", rl.Date);
         if (matPlus) fileName = "MatPlus_" + fileName;
         string path = Path.Combine(_cfg.OutboxDir, fileName);

         // A nonzero result means failure or cancellation; it skips the success message and leaves
         // e.Result unset.
         if (ExportRatingList(path, rl, matPlus) != 0) return;

         UpdateProgress("Rating list " + rl.ID + " exported into " + path + " !", 100);
         // The saved path is passed back as a SetClipboardResult so the caller can put it on the
         // clipboard.
         e.Result = new SetClipboardResult { Text = path };        
      }

      /// <summary>
      /// Applies a number format (when one is given) and a horizontal alignment to a whole column,
      /// such as "C:C" for col 3; a null format leaves the column's number format as it is.
      /// </summary>
      private Range FormatColumn(Worksheet xWorksheet, int col, string numberFormat = null, XlHAlign hAlign = XlHAlign.xlHAlignLeft)
      {
         Range rng = xWorksheet.Range[GetColRangeStr(col)];
         if (numberFormat != null) rng.NumberFormat = numberFormat;
         rng.HorizontalAlignment = hAlign;
         return rng;
      }

      /// <summary>
      /// Converts a 1-based column number into letters: col 1 gives "A", col 26 gives "Z", col 27
      /// gives ich1 = 1 and iche2 = 1 and so "AA", and col 28 gives "AB". Because the result has at
      /// most two letters, the mapping holds up to col 702 ("ZZ").
      /// </summary>
      private string GetColID(int col)
      {
         string colChar = string.Empty;
         int ich1 = (col - 1) / 26;
         int iche2 = (col - 1) % 26 + 1;

         // Adding 64 maps 1 to 'A'; the first letter is written only when the column number is
         // past 26.
         if(ich1>0) colChar = ((char)(64 + ich1)).ToString();
         if (iche2 > 0) colChar += ((char)(64 + iche2)).ToString();
         return colChar;
      }

      /// <summary>
      /// Builds an entire-column address such as "B:B", which Worksheet.Range accepts.
      /// </summary>
      private string GetColRangeStr(int col)
      {
         string colChar = GetColID(col);
         return colChar + ":" + colChar;
      }

      /// <summary>
      /// Formats a rank move with an explicit sign: 3 gives "+3", -2 gives "-2" and 0 gives an
      /// empty string.
      /// </summary>
      private string GetMoveString(int move)
      {
         if (move == 0)
            return string.Empty;
         else
            if (move > 0)
               return "+" + move.ToString();
         else
            return move.ToString();
      }

      /// <summary>
      /// Formats a rating change to two decimals with an explicit plus sign: 1.5 gives "+1.50",
      /// -0.25 gives "-0.25" and null gives an empty string. The decimal separator follows the
      /// current culture.
      /// </summary>
      private string GetRatingChangeString(float? change)
      {
         if (change == null)
            return string.Empty;
         string result = string.Format("{0:0.00}", change);
         if (change > 0)
            result = "+" + result;
         return result;
      }

      /// <summary>
      /// Does the whole Excel export. Sheets are filled in a fixed order, with a progress report
      /// and a cancellation check after each row. It returns 0 once the file is saved and 1 after
      /// an exception. A cancelled run returns SetCancelledMessage's value, and the finally block
      /// then quits Excel.
      /// </summary>
      private int ExportRatingList(string xlsPath, RatingList rl, bool matPlus)
      {
         // The en-GB culture is created with user overrides off, so its short date pattern is the
         // fixed culture default rather than the machine user's setting; it is used only for the
         // date columns.
         CultureInfo cultureInfo = new CultureInfo("en-GB", false);
         DateTime date = rl.Date;
         // The sheet-name suffix is not zero-padded: day 5 of month 3 gives "5_3_" followed by the
         // year.
         string dateStr = date.Day + "_" + date.Month + "_" + date.Year;

         SolverRatingList sList = _cfg.DSM.Get<ISolverRatingService>().Get(rl.Date);
         _cfg.DSM.Release<ISolverRatingService>();

         // Removing an earlier export first means SaveAs never meets an existing file at this
         // path.
         if (File.Exists(xlsPath)) File.Delete(xlsPath);

         List<int> exc1 = null;
         Excel.Application xlApp = null;
         try
         {
            // The list of Excel processes already running is captured before this export starts
            // its own instance, and it is handed to X2XBase.KillExcelProcesses after Excel quits.
            exc1 = X2XBase.GetExcelProcesses();

            xlApp = (Excel.Application)new Excel.Application();
            if (xlApp == null)
            {
               UpdateProgress("[01] - Failed to create Excel application!Excel is not properly installed!!", 0);
               return 1;
            }
            UpdateProgress("[02] - Excel application created", 0);

            // Type.Missing is how optional COM parameters are left at their Excel defaults.
            object missing = Type.Missing;

            Excel.Workbook workbook = xlApp.Workbooks.Add(missing);
            // The workbook's first default sheet is reused for the tournament list; every later
            // sheet is added with Worksheets.Add and no position, which Excel places before the
            // active sheet.
            Excel.Worksheet sheetTournament = (Excel.Worksheet)workbook.Worksheets[1];
            sheetTournament.Name = "Calculated_tournaments";

            sheetTournament.Columns[1, Type.Missing].ColumnWidth = 40;
            sheetTournament.Cells[1, 1] = "Calculated Tournaments";
            int row = 3;
            foreach (string ttr in rl.Tournaments)
            {
               // Each entry is read as "prefix text|tournament ID". Text before the first space is
               // dropped; with no space, IndexOf gives -1 and the whole string is kept. For "3
               // Some Cup|T42", tr becomes "Some Cup|T42", tid becomes "T42" and the cell shows
               // "Some Cup".
               string tr = ttr.Substring(ttr.IndexOf(" ") + 1);
               int wwuid = tr.IndexOf('|');
               string wdLink = null;
               if (wwuid != -1)
               {
                  string tid = tr.Substring(wwuid + 1);
                  IXVIRO.Models.DB.Tournaments.Tournament tty = _cfg.DSM.Get<ITournamentService>().Get(tid);
                  _cfg.DSM.Release<ITournamentService>();
                  XTournament t = new XTournament(tty);
                  t.CalcTourneyCategory(_cfg); // when Rating is exported first - it's necessary to determine tourn. category at first
                  // The results URL is built as HttpServer/tourneys/<end year>/<end
                  // date>-<ID>/<root file name>-Results. with the extension added below, and it
                  // depends on CalcTourneyCategory having run first.
                  string szLink = _cfg.Settings.FTP.HttpServer + "/tourneys/" + tty.EndDate.Year + "/" + String.Format("{0:yyyy-MM-dd}-{1}", tty.EndDate, tty.ID) + "/" + t.RootFileName(_cfg) + "-Results.";
                  // The Result_Odt flag links the pdf; otherwise Result_Wdh links the html, and
                  // with neither flag the name is written as plain text with no hyperlink.
                  if (tty.Docs.HasFlag(IXVIRO.Models.Enums.EDocStatus.Result_Odt))
                     wdLink = szLink + "pdf";
                  else
                        if (tty.Docs.HasFlag(IXVIRO.Models.Enums.EDocStatus.Result_Wdh))
                     wdLink = szLink + "html";
                  tr = tr.Substring(0, wwuid);
               }
               // The hyperlink is added over the cell that already holds the name, and that name
               // is reused as its display text.
               sheetTournament.Cells[row, 1] = tr;
               if (wdLink != null)
                  sheetTournament.Hyperlinks.Add(sheetTournament.Cells[row, 1], wdLink, Type.Missing, wdLink, tr);
               ++row;
            }
            UpdateProgress("[03] - Tournaments worksheet created", 0);

            if (WorkerBase.Cancelling) return SetCancelledMessage();

            sheetTournament.Columns.AutoFit();

            // unrated sheet

            Excel.Worksheet sheetUnrated = null;
            string progressStr = null;

            int i;
            // per is the progress step: with cnt = 120 and perCount = 50 it is 2, so every second
            // row reports. Below 50 rows the division gives 0, which is raised to 1, so every row
            // reports and i % per never divides by zero.
            int cnt, per, perCount = 50;
            int col = 1;
            cnt = 0; per = 0;

            SolverList sl;
            // All solvers are loaded once so the loops below can look each one up by ID through
            // sl[...].
            sl = _cfg.DSM.Get<ISolverService>().GetAll();
            _cfg.DSM.Release<ISolverService>();

            if (matPlus)
            {
               // unrated solvers
               col = 1;
               sheetUnrated = (Excel.Worksheet)workbook.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
               sheetUnrated.Name = "Unrated solvers_" + dateStr;
               sheetUnrated.Columns[col, Type.Missing].ColumnWidth = 5;
               FormatColumn(sheetUnrated, col++, "@", XlHAlign.xlHAlignCenter);
               sheetUnrated.Columns[col, Type.Missing].ColumnWidth = 30;
               FormatColumn(sheetUnrated, col++, null, XlHAlign.xlHAlignLeft);
               FormatColumn(sheetUnrated, col++, null, XlHAlign.xlHAlignCenter);
               FormatColumn(sheetUnrated, col++, "@", XlHAlign.xlHAlignCenter);
               row = 1;
               progressStr = "[03.B] - processing unrated solvers";
               UpdateProgress(progressStr, 0);
               // Unrated solvers are those with no entry in this date's solver rating list. They
               // are sorted by their rating-list name taken at DateTime.MaxValue, the same name
               // the sheet shows, rather than the name at the list date.
               List<Solver> ls = sl.Items.Where(x => !sList.Items.Exists(y => y.SolverID == x.ID)).OrderBy(x => SolverUtil.GetRatingListName(x, DateTime.MaxValue)).ToList();
               cnt = ls.Count;
               per = cnt / perCount;
               if (per == 0) per = 1;
               for (i = 0; i < cnt; ++i)
               {
                  Solver slv = ls[i];
                  col = 1;
                  string catStr = SolverUtil.GetCategory(slv, date);   
                  sheetUnrated.Cells[row, col++] = catStr;
                  sheetUnrated.Cells[row, col++] = SolverUtil.GetRatingListName(slv, DateTime.MaxValue);
                  // Country comes from the solver's country history as of the list date. A solver
                  // with no birthdate makes Birthdate.Value throw, and the catch block then ends
                  // the export with 1.
                  sheetUnrated.Cells[row, col++] = slv.CountryHist[date];
                  sheetUnrated.Cells[row, col++] = slv.Birthdate.Value;
                  sheetUnrated.Cells[row, col++] = slv.ID;
                  ++row;
                  if (i % per == 0)
                  {
                     // The percentage is taken before the current row counts, so the first report
                     // shows 0% while the counter shows 1/cnt. With cnt = 0 the loop never runs,
                     // so there is no division.
                     int percentage = i * 100 / cnt;
                     UpdateProgress(progressStr + " [" + (i + 1) + "/" + cnt + " - " + percentage + "%]", percentage);
                  }
                  if (WorkerBase.Cancelling) return SetCancelledMessage();
               }
               sheetUnrated.Columns.AutoFit();
            }

            // non-active rated
            Excel.Worksheet sheetNonActive;
            // Non-active columns are: position, move, title name, category, rating-list name,
            // country, rating, highest rating and, in MatPlus mode, birthdate and ID.
            sheetNonActive = (Excel.Worksheet)workbook.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            sheetNonActive.Name = "Non-active solvers_" + dateStr;
            col = 1;
            sheetNonActive.Columns[col, Type.Missing].ColumnWidth = 5;
            FormatColumn(sheetNonActive, col++, "0", XlHAlign.xlHAlignRight);
            sheetNonActive.Columns[col, Type.Missing].ColumnWidth = 5;
            FormatColumn(sheetNonActive, col++, "0", XlHAlign.xlHAlignCenter);
            sheetNonActive.Columns[col, Type.Missing].ColumnWidth = 5;
            FormatColumn(sheetNonActive, col++, "@", XlHAlign.xlHAlignCenter);
            sheetNonActive.Columns[col, Type.Missing].ColumnWidth = 5;
            FormatColumn(sheetNonActive, col++, "@", XlHAlign.xlHAlignCenter);
            sheetNonActive.Columns[col, Type.Missing].ColumnWidth = 30;
            FormatColumn(sheetNonActive, col++, null, XlHAlign.xlHAlignLeft);
            FormatColumn(sheetNonActive, col++, null, XlHAlign.xlHAlignCenter);
            FormatColumn(sheetNonActive, col++, "0.00", XlHAlign.xlHAlignCenter);
            FormatColumn(sheetNonActive, col++, "0", XlHAlign.xlHAlignCenter);
            if (matPlus)
            {
               FormatColumn(sheetNonActive, col++, "@", XlHAlign.xlHAlignCenter);
            }
            row = 1;
            progressStr = "[04] - processing solvers with a non-active rating";
            UpdateProgress(progressStr, 0);

            // Only entries of type NonActive go on this sheet; the half-rating and full-rating
            // sheets filter the same list by their own types.
            SolverRating[] arr1 = sList.Items.Where(x => x.Type == ERatingType.NonActive).ToArray();
            cnt = arr1.Length;
            per = cnt / perCount;
            if (per == 0) per = 1;
            for (i = 0; i < cnt; ++i)
            {
               SolverRating sr = arr1[i];
               Solver slv = sl[sr.SolverID];
               string nameStr = SolverUtil.TitleStr(slv, false, date);
               string catStr = SolverUtil.GetCategory(slv, date);

               string ratingStr = string.Format("{0:0.00}", sr.Rating);
               string highestRatingStr = string.Format("{0:0}", sr.HighestRating);
               col = 1;
               // Column 1 gets the running row number as the position, not the stored rank used on
               // the other sheets.
               sheetNonActive.Cells[row, col++] = row;
               // A zero move skips the column, leaving the cell empty instead of showing 0.
               if (sr.Move == 0)
                  ++col;
               else
                  sheetNonActive.Cells[row, col++] = sr.Move;
               sheetNonActive.Cells[row, col++] = nameStr;
               sheetNonActive.Cells[row, col++] = catStr;
               sheetNonActive.Cells[row, col++] = SolverUtil.GetRatingListName(slv, date);
               sheetNonActive.Cells[row, col++] = slv.CountryHist[date];
               sheetNonActive.Cells[row, col++] = ratingStr;
               sheetNonActive.Cells[row, col++] = highestRatingStr;
               if (matPlus)
               {
                  sheetNonActive.Cells[row, col++] = slv.Birthdate.Value;
                  sheetNonActive.Cells[row, col++] = slv.ID;
               }
               ++row;
               if (i % per == 0)
               {
                  int percentage = i * 100 / cnt;
                  UpdateProgress(progressStr + " [" + (i + 1) + "/" + cnt + " - " + percentage + "%]", percentage);
               }
               if (WorkerBase.Cancelling) return SetCancelledMessage();
            }
            sheetNonActive.Columns.AutoFit();

            // half-rating
            Excel.Worksheet sheetHalf;
            // Half-rating columns are: rank, move, category, rating-list name, country, rating,
            // rating expiry date, a birthdate in MatPlus mode, then the solver ID. Unlike the
            // other rated sheets, this one has no title-name column.
            sheetHalf = (Excel.Worksheet)workbook.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            sheetHalf.Name = "Halfrating_" + dateStr;
            col = 1;
            sheetHalf.Columns[col, Type.Missing].ColumnWidth = 5;
            FormatColumn(sheetHalf, col++, "0", XlHAlign.xlHAlignRight);
            sheetHalf.Columns[col, Type.Missing].ColumnWidth = 5;
            FormatColumn(sheetHalf, col++, "0", XlHAlign.xlHAlignCenter);
            sheetHalf.Columns[col, Type.Missing].ColumnWidth = 5;
            FormatColumn(sheetHalf, col++, "@", XlHAlign.xlHAlignCenter);
            sheetHalf.Columns[col, Type.Missing].ColumnWidth = 30;
            FormatColumn(sheetHalf, col++, null, XlHAlign.xlHAlignLeft);
            FormatColumn(sheetHalf, col++, null, XlHAlign.xlHAlignCenter);
            FormatColumn(sheetHalf, col++, "0.00", XlHAlign.xlHAlignCenter);
            // The date column is formatted through its cell's EntireColumn with the en-GB short
            // date pattern, because FormatColumn sets only a number format string that is given
            // directly.
            Range dateColumn = sheetHalf.Cells[1, col++];
            dateColumn.EntireColumn.NumberFormat = cultureInfo.DateTimeFormat.ShortDatePattern;
            dateColumn.EntireColumn.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            if (matPlus)
            {
               FormatColumn(sheetHalf, col++, "@", XlHAlign.xlHAlignCenter);
            }
            FormatColumn(sheetHalf, col++, "@", XlHAlign.xlHAlignCenter);
            row = 1;
            progressStr = "[05] - processing solvers with a half rating";
            UpdateProgress(progressStr, 0);

            arr1 = sList.Items.Where(x => x.Type == ERatingType.HalfRating).ToArray();
            cnt = arr1.Length;
            per = cnt / perCount;
            if (per == 0) per = 1;
            for (i = 0; i < cnt; ++i)
            {
               SolverRating sr = arr1[i];
               Solver slv = sl[sr.SolverID];
               string catStr = SolverUtil.GetCategory(slv, date);

               string ratingStr = string.Format("{0:0.00}", sr.Rating);
               string highestRatingStr = string.Format("{0:0}", sr.HighestRating);
               col = 1;
               sheetHalf.Cells[row, col++] = sr.Rank;
               if (sr.Move == 0)
                  ++col;
               else
                  sheetHalf.Cells[row, col++] = sr.Move;
               sheetHalf.Cells[row, col++] = catStr;
               sheetHalf.Cells[row, col++] = SolverUtil.GetRatingListName(slv, date);
               sheetHalf.Cells[row, col++] = slv.CountryHist[date];
               sheetHalf.Cells[row, col++] = ratingStr;
               // RatingExpirationDate.Value throws for a half-rated solver without an expiry date,
               // and that ends the export through the catch block.
               sheetHalf.Cells[row, col++] = sr.RatingExpirationDate.Value;
               if (matPlus)
               {
                  sheetHalf.Cells[row, col++] = slv.Birthdate.Value;
               }
               sheetHalf.Cells[row, col++] = slv.ID;
               ++row;
               if (i % per == 0)
               {
                  int percentage = i * 100 / cnt;
                  UpdateProgress(progressStr + " [" + (i + 1) + "/" + cnt + " - " + percentage + "%]", percentage);
               }
               if (WorkerBase.Cancelling) return SetCancelledMessage();
            }
            sheetHalf.Columns.AutoFit();

            // rating
            Excel.Worksheet sheetRating;
            // Full-rating columns are: rank, move, title name, category, rating-list name,
            // country, rating, rating change, highest rating, expiry date, a birthdate in MatPlus
            // mode, then the solver ID.
            sheetRating = (Excel.Worksheet)workbook.Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            sheetRating.Name = "Rating_" + dateStr;
            col = 1;
            sheetRating.Columns[col, Type.Missing].ColumnWidth = 5;
            FormatColumn(sheetRating, col++, "0", XlHAlign.xlHAlignRight);
            sheetRating.Columns[col, Type.Missing].ColumnWidth = 5;
            FormatColumn(sheetRating, col++, "0", XlHAlign.xlHAlignCenter);
            sheetRating.Columns[col, Type.Missing].ColumnWidth = 5;
            FormatColumn(sheetRating, col++, "@", XlHAlign.xlHAlignCenter);
            sheetRating.Columns[col, Type.Missing].ColumnWidth = 5;
            FormatColumn(sheetRating, col++, "@", XlHAlign.xlHAlignCenter);
            sheetRating.Columns[col, Type.Missing].ColumnWidth = 30;
            FormatColumn(sheetRating, col++, null, XlHAlign.xlHAlignLeft);
            FormatColumn(sheetRating, col++, null, XlHAlign.xlHAlignCenter);
            FormatColumn(sheetRating, col++, "0.00", XlHAlign.xlHAlignCenter);
            FormatColumn(sheetRating, col++, "0.00", XlHAlign.xlHAlignCenter);
            FormatColumn(sheetRating, col++, "0", XlHAlign.xlHAlignCenter);
            Range dateColumn1 = sheetRating.Cells[1, col++];
            dateColumn1.EntireColumn.NumberFormat = cultureInfo.DateTimeFormat.ShortDatePattern;
            dateColumn1.EntireColumn.HorizontalAlignment = XlHAlign.xlHAlignCenter;
            if (matPlus)
            {
               FormatColumn(sheetRating, col++, "@", XlHAlign.xlHAlignCenter);
            }
            FormatColumn(sheetRating, col++, "@", XlHAlign.xlHAlignCenter);
            row = 1;
            progressStr = "[06] - processing solvers with a full rating";
            UpdateProgress(progressStr, 0);

            arr1 = sList.Items.Where(x => x.Type == ERatingType.Rating).ToArray();
            cnt = arr1.Length;
            per = cnt / perCount;
            if (per == 0) per = 1;
            for (i = 0; i < cnt; ++i)
            {
               SolverRating sr = arr1[i];
               Solver slv = sl[sr.SolverID];
               string nameStr = SolverUtil.TitleStr(slv, false, date);
               string catStr = SolverUtil.GetCategory(slv, date);

               string ratingStr = string.Format("{0:0.00}", sr.Rating);
               string highestRatingStr = string.Format("{0:0}", sr.HighestRating);
               col = 1;
               sheetRating.Cells[row, col++] = sr.Rank;
               if (sr.Move == 0)
                  ++col;
               else
                  sheetRating.Cells[row, col++] = sr.Move;
               sheetRating.Cells[row, col++] = nameStr;
               sheetRating.Cells[row, col++] = catStr;
               sheetRating.Cells[row, col++] = SolverUtil.GetRatingListName(slv, date);
               sheetRating.Cells[row, col++] = slv.CountryHist[date];
               sheetRating.Cells[row, col++] = ratingStr;
               // A missing rating change leaves its cell empty, so the later columns still line
               // up.
               if (sr.RatingChange == null)
                  ++col;
               else
                  sheetRating.Cells[row, col++] = (float)sr.RatingChange;
               sheetRating.Cells[row, col++] = highestRatingStr;
               sheetRating.Cells[row, col++] = sr.RatingExpirationDate.Value;
               if (matPlus)
               {
                  sheetRating.Cells[row, col++] = slv.Birthdate.Value;
               }
               sheetRating.Cells[row, col++] = slv.ID;
               ++row;
               if (i % per == 0)
               {
                  int percentage = i * 100 / cnt;
                  UpdateProgress(progressStr + " [" + (i + 1) + "/" + cnt + " - " + percentage + "%]", percentage);
               }
               if (WorkerBase.Cancelling) return SetCancelledMessage();
            }
            sheetRating.Columns.AutoFit();

            // Turning off alerts, compatibility checks and conversion prompts keeps Excel from
            // opening dialogs that would block this unattended instance while saving to the old
            // format.
            xlApp.DisplayAlerts = false;
            workbook.CheckCompatibility = false;
            workbook.DoNotPromptForConvert = true;
            // xlWorkbookNormal writes the legacy binary workbook format that matches the .xls
            // extension, and xlExclusive opens the saved file in exclusive mode.
            workbook.SaveAs(xlsPath, XlFileFormat.xlWorkbookNormal, missing, missing, missing, missing, XlSaveAsAccessMode.xlExclusive, missing, missing, missing, missing, missing);
            workbook.Close(true, missing, missing);
            xlApp.Quit();

            // Each COM reference is released after Quit so the Excel process can exit. The unrated
            // sheet is released only when it was created.
            Marshal.ReleaseComObject(sheetTournament);
            if (matPlus && sheetUnrated != null) Marshal.ReleaseComObject(sheetUnrated);
            Marshal.ReleaseComObject(sheetNonActive);
            Marshal.ReleaseComObject(sheetHalf);
            Marshal.ReleaseComObject(sheetRating);
            Marshal.ReleaseComObject(workbook);
            Marshal.ReleaseComObject(xlApp);
            // Clearing xlApp tells the finally block that Excel has already been shut down on this
            // path.
            xlApp = null;

            X2XBase.KillExcelProcesses(exc1);

            UpdateProgress("[07] - Excel file created: " + xlsPath, 100);
         }
         catch (Exception ex)
         {
            // The message joins the short exception text with the full ToString output, and
            // progress goes back to 0.
            UpdateProgress("[08] - EXCEPTION THROWN: " + ex.Message + "Exception thrown: " + ex?.ToString(), 0);
            return 1;
         }
         finally
         {
            // An export that ended early still has its own Excel instance running.
            if (xlApp != null)
            {
               // Errors while quitting an Excel instance that may already be broken are swallowed,
               // so cleanup cannot replace the method's result with a new exception.
               try
               {
                  xlApp.DisplayAlerts = false;
                  xlApp.Quit();
                  Marshal.ReleaseComObject(xlApp);
               }
               catch (Exception)
               {
               }
               // This runs whenever the method left before the normal shutdown, such as after
               // cancellation or an exception, and hands the same process list to
               // X2XBase.KillExcelProcesses.
               X2XBase.KillExcelProcesses(exc1);
            }
         }
         // This is reached only after a normal save, because cancellation and the catch block
         // return earlier.
         return 0;
      }
   }
}
