/*
 * Builds the per-solver statistics report for the solver given in SolverArgs. After the header
 * labels are set, SInfo is filled with the solver's profile, rating and tournament data, including
 * charts. Norms are then turned into rows and merged, and earned titles are folded into the same
 * list newest first. Email is filled in only in server mode; otherwise both email fields keep "-".
 */
using IXVIRO.Models;
using IXVIRO.Models.DB.Ratings;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Reports;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Stats.Norms;
using IXVIRO.Models.Stats.Solvers;
using IXVIRO.Models.Stats.Tourneys;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Services.DB.SolverRatings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace IXVIRO.Common.Stats
{
    [XmlRoot("SS")]
    public class SolverStats : StatsBase
    {
        [XmlAttribute(AttributeName = "EH")]
        public string EmailHeader { get; set; } = "-";

        [XmlAttribute(AttributeName = "EM")]
        public string Email { get; set; } = "-";

        [XmlArray(ElementName = "L"), XmlArrayItem(ElementName = "I")]
        public List<MergedNormSubItem> Norms { get; set; } = new List<MergedNormSubItem>();

        public SolverStatsItem SInfo { get; set; } = new SolverStatsItem();

        public SolverStats()
        {
        }

        public SolverStats(WCfg cfg, StatsArgs args) : base(cfg, args)
        {
        }

        public override string GetReportName(StatsArgs args)
        {
            // Example: a solver ID of 123 gives the report name "123-SolverStats"; args must be a
            // SolverArgs or the cast throws.
            return ((SolverArgs)args).ID + "-SolverStats";
        }

        public override void Initialize(StatsArgs args)
        {
            var rm = args.RM;

            Headers = new List<HeaderMap>(24)
            {
                new HeaderMap("Birthday", rm[MMUtil.Translation.EM.BIRTHDAY]),                
                new HeaderMap("Cat", rm[MMUtil.Translation.EM.CATEGORY]),                
                new HeaderMap("Change", rm[MMUtil.Translation.EM.CHANGE]),
                new HeaderMap("Chart", rm[MMUtil.Translation.EM.CHART]),
                new HeaderMap("Country", rm[MMUtil.Translation.EM.COUNTRY]),
                new HeaderMap("CurrentRating", rm[MMUtil.Translation.EM.CURRENT_RATING]),
                new HeaderMap("Date", rm[MMUtil.Translation.EM.DATE]),
                new HeaderMap("EndDate", rm[MMUtil.Translation.EM.END_DATE]),
                new HeaderMap("ExpirationDate", rm[MMUtil.Translation.EM.EXPIRATION_DATE]),
                new HeaderMap("HighestRating", rm[MMUtil.Translation.EM.HIGHEST_RATING]),
                new HeaderMap("Max", rm[MMUtil.Translation.EM.MAX]),
                new HeaderMap("Name", rm[MMUtil.Translation.EM.NAME]),
                new HeaderMap("Norm", rm[MMUtil.Translation.EM.NORM]),
                new HeaderMap("Norms", rm[MMUtil.Translation.EM.NORMS]),
                new HeaderMap("PerfRat", rm[MMUtil.Translation.EM.PERF_RAT]),
                new HeaderMap("Rank", rm[MMUtil.Translation.EM.RANK]),
                new HeaderMap("RankHistory", rm[MMUtil.Translation.EM.RANK_HISTORY]),
                new HeaderMap("Rating", rm[MMUtil.Translation.EM.RATING]),
                new HeaderMap("RatingHistory", rm[MMUtil.Translation.EM.RATING_HISTORY]),
                new HeaderMap("RatingType", rm[MMUtil.Translation.EM.RATING_TYPE]),
                new HeaderMap("Title", rm[MMUtil.Translation.EM.TITLE]),
                new HeaderMap("TitlesGained", rm[MMUtil.Translation.EM.TITLES_EARNED]),
                new HeaderMap("Tournament", rm[MMUtil.Translation.EM.TOURNEY]),
                new HeaderMap("Tournaments", rm[MMUtil.Translation.EM.TOURNAMENTS])
            };
            var a = (SolverArgs)args;
            var s = _cfg.DSM.Get<ISolverService>().Get(a.ID);
            _cfg.DSM.Release<ISolverService>();
            // Passing true requests chart creation; a.Dir may be null, in which case SInfo falls
            // back to the STATS folder under the reports directory.
            SInfo.Initialize(_cfg, s, a.RM, true, a.Dir);
            var ns = new List<NormSubItem>();
            var ts = _cfg.Tournaments;
            // Runs on s before s.Norms is read below, so its effect on the solver is seen by the
            // norm loop.
            SolverUtil.AppendNewlyGainedNorms(_cfg, s);

            if (_cfg.Mode == EMode.Server)
            {
                EmailHeader = args.RM[MMUtil.Translation.EM.EMAIL];
                Email = String.IsNullOrWhiteSpace(s.Email) ? "-" : s.Email;
            }

            // Sorting only by year keeps the original order of norms within the same year, because
            // OrderByDescending is stable.
            foreach (var norm in s.Norms.Items.OrderByDescending(x => x.Date.Year))
            {
                var t = ts[norm.TourneyID];
                var tid = norm.TourneyID;
                string id = null;

                // A known tournament gets a readable label of tag, country, location and end year
                // joined by dashes, plus its ID. An unknown one keeps its raw ID with dots turned
                // into dashes (for example "A.B.C" becomes "A-B-C") and no ID. So Tournament is
                // always set, but TournamentId may be null.
                if (t != null)
                {
                    tid = $"{t.Tag}-{t.Country}-{t.Location}-{t.EndDate.Year}";
                    id = t.ID;
                }
                else
                {
                    tid = tid.Replace(".", "-");
                }
                var item = new NormSubItem { Date = new MMUtil.WDate(norm.Date.Date), Golden = norm.Golden, Norm = norm.Norm, Tournament = tid, TournamentId = id };
                ns.Add(item);
            }
            Norms = MergedNormSubItem.MergeNorms(ns);

            // Titles become rows holding only a date string and a title. The combined list is then
            // re-sorted newest first by parsing DateStr back through WDate. Without titles, the
            // merged norm order is kept as returned.
            if (s.Titles.Items.Count > 0)
            {
                foreach (var title in s.Titles.Items)
                {
                    Norms.Add(new MergedNormSubItem
                    {
                        DateStr = new MMUtil.WDate(title.Date.Date).Value,
                        Title = title.Title
                    });
                }
                Norms = Norms.OrderByDescending(x => new MMUtil.WDate { Value = x.DateStr }.Date).ToList();
            }
        }
    }
}
