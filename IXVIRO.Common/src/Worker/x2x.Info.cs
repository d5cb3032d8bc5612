/*
 * Writes a two-column key/value sheet of tournament information from an InfoReport, with
 * translated labels in column 1 and values in column 2. SetRow writes one pair and advances a
 * shared row counter through its ref parameter. After the 24 pairs the counter stands at 25, and
 * that row is the bottom of the formatted ranges and the footer row.
 */
using System;
using System.IO;

using Os = IXVIRO.Services.OutputService;
using WSvc = IXVIRO.Services.WorkerService;

namespace IXVIRO.Common.Worker
{
    public class X2XInfo : X2XBase
    {
        private readonly InfoReport mReport;

        public X2XInfo(WCfg cfg, InfoReport report)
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
        /// <summary>
        /// row is passed by ref so that each call writes one row lower than the last.
        /// </summary>
        private void SetRow(ref int row, string key, string val)
        {
            this[row, 1] = key;
            this[row++, 2] = val;
        }
        protected override void CreateWorksheet(int _)
        {
            SetWorksheetName(mReport.TBS.Info.Name);
            int r = 1;
            SetRow(ref r, mReport["Date"], mReport.Date);
            SetRow(ref r, mReport["Name"], mReport.Name);
            SetRow(ref r, mReport["Country"], mReport.Country);
            SetRow(ref r, mReport["Location"], mReport.Location);
            SetRow(ref r, mReport["Type"], mReport.Type);
            SetRow(ref r, mReport["Top10"], mReport.Top10);
            SetRow(ref r, mReport["Top5"], mReport.Top5);
            SetRow(ref r, mReport["NumberOfSolvers"],
                mReport.NumberOfSolvers.ToString());
            SetRow(ref r, mReport["NumberOfTeams"],
                mReport.NumberOfTeams.ToString());
            SetRow(ref r, mReport["Coefficient"], mReport.Coefficient);
            SetRow(ref r, mReport["StatusOfResults"], mReport.StatusOfResults);
            SetRow(ref r, mReport["League"], mReport.League);
            SetRow(ref r, mReport["WSCCategory"], mReport.WSCCategory);
            SetRow(ref r, mReport["Director"], mReport.TBS.Director.Name);
            SetRow(ref r, mReport["ProblemsSelectedBy"], mReport.TBS.Selector.Name);
            SetRow(ref r, mReport["Assistant"], mReport.TBS.Assistant.Name);
            SetRow(ref r, mReport["Website"], mReport.Website);
            SetRow(ref r, mReport["Tag"], mReport.Tag);
            SetRow(ref r, mReport["ID"], mReport.ID);
            SetRow(ref r, mReport["DataVersion"], mReport.DataVersion);
            SetRow(ref r, mReport["ToolVersion"], mReport.ToolVersion);
            SetRow(ref r, mReport["Status"], mReport.Status);
            SetRow(ref r, mReport["CreatedBy"], mReport.CreatedBy);
            SetRow(ref r, mReport["Language"], mReport.Language);

            // The formatting ranges run from row 1 to r, which is already one past the last
            // written pair.
            AllBorders(1, 1, 2, r);
            Bold(1, 1, 1, r);
            // Labels are right-aligned and values left-aligned, so each pair meets at the column
            // border.
            HAlign(1, 1, 1, r, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignRight);
            BackColor(1, 1, 1, r, System.Drawing.Color.Cyan);
            HAlign(2, 1, 2, r, Microsoft.Office.Interop.Excel.XlHAlign.xlHAlignLeft);
            AutoFitColumns(1, 2);
            CreatedByZALTEREL(r, 2);
        }
    }
}
