/*
 * Exports every solver to a single worksheet with one header row and one row per solver. The first
 * column is a running number. Borders are drawn over the full range before the loop fills it, and
 * progress is reported as the rows are written.
 */
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Services.DB.Solvers;
using System.IO;

namespace IXVIRO.Common.Worker
{
    public class X2XSolvers : X2XBase
    {
        public X2XSolvers(WCfg cfg) : base(cfg)
        { }

        public override string XlsPath => Path.Combine(_cfg.OutboxDir, "SOLVERS.xls");

        protected override void CreateWorksheet(int _1)
        {
            var list = _cfg.DSM.Get<ISolverService>().GetAll();
            _cfg.DSM.Release<ISolverService>();

            int count = list.Items.Count;

            int column = 1;
            this[1, column++] = "#";

            this[1, column++] = "ID";
            this[1, column++] = "Title";
            this[1, column++] = "Latin Name";
            this[1, column++] = "Original Name";
            this[1, column++] = "Gender";
            this[1, column++] = "Country";
            this[1, column++] = "Birthday";
            this[1, column++] = "Death Date";
            this[1, column++] = "FIDE#";
            int maxColumn = column - 1;

            // The header row plus one row per solver, so 25 solvers give rows 1 to 26.
            int maxRow = count + 1;

            AllBorders(1, 1, maxColumn, maxRow);

            for (int i = 0; i < count; i++)
            {
                Solver pos = list.Items[i];

                int row = i + 2;
                column = 1;
                this[row, column++] = (i + 1).ToString();

                this[row, column++] = pos.ID;
                this[row, column++] = SolverUtil.TitleStr(pos);
                this[row, column++] = pos.Name;
                // Missing original names and FIDE IDs are written as "-".
                this[row, column++] = pos.OName ?? "-";
                // Only the first letter of the gender enum's name is kept. An empty name would
                // make Substring throw.
                this[row, column++] = pos.Gender.ToString().Substring(0, 1);
                // The country history is read at DateTime.MaxValue, the latest date it can be
                // asked for.
                this[row, column++] = pos.CountryHist[System.DateTime.MaxValue];
                this[row, column++] = pos.Birthdate.ToString();
                this[row, column++] = pos.DeathDate.ToString();
                this[row, column++] = pos.FIDEID ?? "-";

                // Progress is reported after every tenth solver. With 25 solvers, updates come at
                // 10 (40%) and 20 (80%), and no update is sent for the final row.
                if ((i + 1) % 10 == 0)
                {
                    int percentage = ((i + 1) * 100) / count;
                    UpdateProgress($" {i + 1} / {count} [{percentage}%]", percentage);
                }
            }

            AutoFitColumns(1, maxColumn);
        }
    }
}
