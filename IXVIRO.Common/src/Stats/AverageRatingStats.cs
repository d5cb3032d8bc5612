/*
 * Ranks countries by the average of their N highest qualifying ratings in the latest rating list,
 * where N comes from TopNArgs. Initialize sets the headers and loads the solvers keyed by ID,
 * which gives each rating entry a country. It collects the distinct countries of qualifying
 * entries and leaves out any country with fewer than N such entries. For the rest it keeps the top
 * N solvers with their formatted names, ratings and ranks. The results are sorted by average,
 * highest first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Stats.Solvers;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Reports;

using IXVIRO.Services.DB.Solvers;

using TM = MMUtil.Translation.EM;
using SM = IXVIRO.Services.DB.Ratings.IRatingService;
using IXVIRO.Models;

namespace IXVIRO.Common.Stats
{
    public class AverageRatingStats: StatsBase
    {
        public AverageRatingStats()
        {
        }

        public AverageRatingStats(WCfg cfg, StatsArgs args): base(cfg, args)
        {
        }

        #region Public properties

        public List<CountryAverageRatingItem> Items { get; set; } = new List<CountryAverageRatingItem>();

        #endregion

        #region Public methods

        public override string GetReportName(StatsArgs args)
        {
            TopNArgs ta = (TopNArgs)args;
            return "AverageRatingStats-" + ta.Number.ToString();
        }

        public override void Initialize(StatsArgs args)
        {
            Items = new List<CountryAverageRatingItem>();
            // Items is rebuilt from scratch, so calling Initialize again does not add rows twice.
            TopNArgs ta = (TopNArgs)args;

            Models.DB.Ratings.RatingList rl = RatingUtil.LatestRatingList(_cfg);
            
            List<string> symbols = new List<string>();
            
            Headers = new List<HeaderMap>(7)
            {
                new HeaderMap("Average", args.RM[TM.Average]),
                new HeaderMap("Country", args.RM[TM.Country]),
                new HeaderMap("Name", args.RM[TM.Solver]),
                new HeaderMap("Rank", args.RM[TM.Rank]),
                new HeaderMap("Rating", args.RM[TM.Rating]),
                new HeaderMap("Symbol", args.RM[TM.Symbol]),
                new HeaderMap("Title", string.Format(args.RM[TM.TopN], ta.Number))
            };

            ISolverService ss = _cfg.DSM.Get<ISolverService>();
            var svrs = ss.Get3();
            _cfg.DSM.Release<ISolverService>();

            // Countries are gathered in the order they first appear among qualifying entries.
            // Other rating types play no part in this report.
            foreach (var r in rl.Solvers.Items.Where(x => x.Type == ERatingType.Qualifying))
            {
                string s = svrs[r.SolverID].Country;
                if (!symbols.Contains(s))
                {
                    symbols.Add(s);
                }
            }

            foreach (var symbol in symbols)
            {
                var v = rl.Solvers.Items.Where(x => (x.Type == ERatingType.Qualifying) && (svrs[x.SolverID].Country == symbol)).ToList<Models.DB.Ratings.SolverRating>();
                // A country must have at least N qualifying solvers. Example: with N=3 and ratings
                // 2500, 2400, 2300, 2200, the top three give an average of 2400, but a country
                // with only two rated solvers is dropped.
                if (v.Count >= ta.Number)
                {
                    // The average uses the unrounded ratings. The "0.00" format only affects the
                    // displayed per-solver value.
                    v = v.OrderByDescending(x => x.Rating).Take(ta.Number).ToList();
                    var svrItems = new List<SolverNameRatingItem>();
                    foreach (var sr in v)
                    {
                        svrItems.Add(new SolverNameRatingItem()
                        {
                            Name = SolverUtil.FormattedName(_cfg.Settings, svrs[sr.SolverID], DateTime.MaxValue),
                            Rating = sr.Rating.ToString("0.00"), Rank = sr.Rank
                        });
                    }

                    Items.Add(new CountryAverageRatingItem()
                    {
                        Symbol = symbol, Name = _cfg.Countries[symbol].Name,
                        AverageRating = v.Average(x => x.Rating),
                        Items = svrItems
                    }) ;
                }
            }

            // Equal averages are ordered by the country's name.
            Items = Items.OrderByDescending(x => x.AverageRating).ThenBy(x => x.Name).ToList();
        }

        #endregion
    }
}
