/*
 * Counts rated solvers per country for each rating type in the rating list returned by
 * RatingUtil.GetRatingList. Each rating entry's solver ID is resolved to the solver's country, and
 * the entry is filed under its rating type and that country. Each resulting list is sorted in
 * place. Items stays null until Initialize runs.
 */
using System.Collections.Generic;
using MMUtil.Helpers.Strings;
using IXVIRO.Common.Core;
using IXVIRO.Models;
using IXVIRO.Models.Countries;
using IXVIRO.Models.DB.Countries;
using IXVIRO.Models.Reports;
using IXVIRO.Models.Stats.Countries;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Enums;
using IXVIRO.Services.DB.Countries;
using TM = MMUtil.Translation.EM;
using S = IXVIRO.Services.DB.Countries.ICountryService;

namespace IXVIRO.Common.Stats
{
    public class CountrySolversStats: StatsBase
    {
        #region Constructors

        public CountrySolversStats() : base()
        {
        }

        public CountrySolversStats(WCfg cfg, StatsArgs args): base(cfg, args)
        {
        }
        #endregion

        #region Public properties
        public CountrySolverItemListList Items { get; set; }
        #endregion

        #region Public methods

        public override string GetReportName(StatsArgs args)
        {
            return "CountrySolversStats";
        }

        public override void Initialize(StatsArgs args)
        {
            Headers = new List<HeaderMap>(3)
            {
                new HeaderMap("Country", args.RM[TM.Country]),
                new HeaderMap("Symbol", args.RM[TM.Symbol]),
                new HeaderMap("Total", args.RM[TM.Total]),
            };

            Items = new CountrySolverItemListList();

            var l = RatingUtil.GetRatingList(_cfg, null);
            var svrs = _cfg.DSM.Get<Services.DB.Solvers.ISolverService>().Get3();
            _cfg.DSM.Release<Services.DB.Solvers.ISolverService>();

            // One Add per rating entry, so a solver listed under several rating types is counted
            // once in each type's list.
            foreach (var s in l.Solvers.Items)
            {
                // The country symbol comes from the solver record, not the rating entry, so the
                // country shown is the one currently stored for the solver.
                Country c = _cfg.Countries[svrs[s.SolverID].Country];
                Items.Add(s.Type, c);
            }

            // Sorting happens only after every entry is added, so the order applies to the final
            // totals.
            foreach (var v in Items.Items)
            {
                v.Sort();
            }
        }
        #endregion

    }
}
