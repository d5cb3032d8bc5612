/*
 * Two cooperating classes produce solver statistics and a head-to-head comparison.
 * SolverStatsItem.Initialize copies a solver's profile, picks the rating list to show and collects
 * final tournament results newest first. For regular-rated solvers it also builds a rating and
 * rank history and can write two chart images. SolverStatsDiffs.Initialize takes two already
 * initialized items, counts who placed higher in the tournaments both entered, and writes a pie
 * chart plus combined rating and rank charts to the STATS folder under the reports directory.
 * Short XML names on the properties control how both serialize.
 */
using MMUtil.Translation;
using IXVIRO.Models;
using IXVIRO.Models.DB.Ratings;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Stats.Tourneys;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Services.DB.SolverRatings;
using IXVIRO.Services.DB.Tournaments;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace IXVIRO.Common.Stats
{
    public class SolverStatsDiffs
    {
        public SolverStatsDiffs()
        {
        }

        /// <summary>
        /// Number of tournaments in which both solvers have results; BetterA, Tied and BetterB
        /// always add up to it, since each shared tournament increments exactly one of them.
        /// </summary>
        [XmlAttribute]
        public int Total { get; set; }

        [XmlAttribute]
        public int BetterA { get; set; }

        [XmlAttribute]
        public int Tied { get; set; }

        [XmlAttribute]
        public int BetterB { get; set; }

        /// <summary>
        /// True when either solver has no rating history points; in that case the two comparison
        /// line charts are not written.
        /// </summary>
        [XmlAttribute]
        public bool NoRatingCharts { get; set; }

        public List<string> TournamentIDs { get; set; }

        /// <summary>
        /// Both items must already be initialized, since this reads their Tournaments and
        /// RatingHistory lists. The counters are only incremented, so calling this twice on one
        /// instance adds to the earlier counts.
        /// </summary>
        public void Initialize(WCfg cfg, SolverStatsItem itemA, SolverStatsItem itemB, XStrManager rm)
        {
            // Shared IDs keep the order of itemA.Tournaments, which InitializeTournaments sorts
            // newest first.
            TournamentIDs = itemA.Tournaments
                .Where(x => itemB.Tournaments.Exists(y => y.ID == x.ID))
                .ToList()
                .ConvertAll(x => x.ID);
            Total = TournamentIDs.Count;
            foreach (var id in TournamentIDs)
            {
                var rankA = itemA.Tournaments.First(x => x.ID == id).Rank;
                var rankB = itemB.Tournaments.First(x => x.ID == id).Rank;
                // An unofficial result (-1) ranks below any official placing.
                if (rankA == -1)
                {
                    rankA = int.MaxValue;
                }
                if (rankB == -1)
                {
                    rankB = int.MaxValue;
                }
                // A lower rank number is the better placing. For example, A ranked 3 against an
                // unofficial B counts for A, and two unofficial results count as a tie.
                if (rankA < rankB)
                {
                    BetterA++;
                }
                else if (rankA > rankB)
                {
                    BetterB++;
                }
                else
                {
                    Tied++;
                }
            }
            var labels = new List<string>();
            labels.Add(rm[EM.SOLVER_A] + " - " + BetterA);
            labels.Add(rm[EM.SOLVER_B] + " - " + BetterB);
            // data is the same list object as labels, not a copy, so the tied label added below
            // also reaches the pie chart.
            var data = labels;
            var dataValues = new List<object> { BetterA, BetterB };
            var dataColors = new List<Color> { Color.Blue, Color.Red };
            if (Tied > 0)
            {
                labels.Add(rm[EM.TIED] + " - " + Tied);
                dataValues.Add(Tied);
                dataColors.Add(Color.Gold);
            }
            // The pie file name joins both IDs; for example, solvers 12 and 34 give
            // "12-VS-34-PIE.jpg". It is written whether or not the rating charts follow.
            var pieFile = Path.Combine(cfg.ReportsDir, "STATS", itemA.ID + "-VS-" + itemB.ID + "-PIE.jpg");
            Common.Charts.Charts.CreatePieChart(pieFile, rm[EM.BATTLE] + " (" + Total + " " + rm[EM.TOURNAMENTS] + ")", data, dataValues, dataColors);
            // The rank chart uses each item's RatingHistory, which is empty for solvers without a
            // regular rating and is left newest first by InitializeRatingHistory.
            var historyDatesA = new List<DateTime>();
            var historyRankA = new List<int>();
            foreach (var item in itemA.RatingHistory)
            {
                historyDatesA.Add(item.Date);
                historyRankA.Add(item.Rank);
            }
            var historyDatesB = new List<DateTime>();
            var historyRankB = new List<int>();
            foreach (var item in itemB.RatingHistory)
            {
                historyDatesB.Add(item.Date);
                historyRankB.Add(item.Rank);
            }
            RatingUtil.GetSolverRatingHistory(cfg, itemA.ID, out var datesA, out var ratingsA);
            RatingUtil.GetSolverRatingHistory(cfg, itemB.ID, out var datesB, out var ratingsB);
            // Both fetched series need at least one point. The rating chart uses these series,
            // while the rank chart uses the lists built above.
            NoRatingCharts = (ratingsA.Count == 0 || ratingsB.Count == 0);
            if (!NoRatingCharts)
            {
                var ratingFile = Path.Combine(cfg.ReportsDir, "STATS", itemA.ID + "-VS-" + itemB.ID + "-PerfRat.jpg");
                Common.Charts.Charts.CreateRatingHistory(cfg.CommonSettings.ChartsIntervalInMonths, ratingFile, rm[EM.RATING_HISTORY], rm[EM.DATE], rm[EM.RATING], datesA, ratingsA, datesB, ratingsB);
                ratingFile = Path.Combine(cfg.ReportsDir, "STATS", itemA.ID + "-VS-" + itemB.ID + "-Rank.jpg");
                Common.Charts.Charts.CreateRankHistory(cfg.CommonSettings.ChartsIntervalInMonths, ratingFile, rm[EM.RANK_HISTORY], rm[EM.DATE], rm[EM.RANK], historyDatesA, historyRankA, historyDatesB, historyRankB);
            }
        }
    }

    /// <summary>
    /// Per-solver data shared by the single-solver report and the comparison; Initialize must run
    /// before its lists are read. CurrentRating starts at float.MinValue and is replaced only for
    /// Irating solvers, or when charts are created for a regular-rated solver whose fetched rating
    /// series has points.
    /// </summary>
    public class SolverStatsItem
    {
        [XmlElement(ElementName = "CR")]
        public float CurrentRating { get; set; } = float.MinValue;

        [XmlElement(ElementName = "CRD")]
        public MMUtil.WDate CurrentRatingDate { get; set; } = new MMUtil.WDate();

        [XmlArray(ElementName = "TR"), XmlArrayItem(ElementName = "I")]
        public List<TourneyItem> Tournaments { get; set; } = new List<TourneyItem>();

        [XmlArray(ElementName = "RH"), XmlArrayItem(ElementName = "I")]
        public List<RatingHistoryItem> RatingHistory { get; set; } = new List<RatingHistoryItem>();

        public SolverStatsItem()
        {
        }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute(AttributeName = "PN")]
        public string PhotoName { get; set; }

        public string Name { get; set; }

        [XmlAttribute(AttributeName = "GN")]
        public Models.Enums.EGender Gender { get; set; }

        public string CountryName { get; set; }

        [XmlAttribute(AttributeName = "FD")]
        public string FIDEID { get; set; }

        public string Title { get; set; }

        public ERatingType RatingType { get; set; }

        public string RatingTypeStr { get; set; }

        public string ExpDate { get; set; }

        [XmlAttribute(AttributeName = "BT")]
        public char BirthdayType { get; set; }

        [XmlAttribute(AttributeName = "BD")]
        public string Birthday { get; set; }

        public Models.DB.Titles.TitleHistories.TitleHistory Titles { get; set; }

        [XmlElement(ElementName = "RDT")]
        public MMUtil.WDate RatingDate { get; set; }

        [XmlElement(ElementName = "SR")]
        public Models.DB.Ratings.SolverRating SolverRating { get; set; }

        [XmlElement(ElementName = "HRD")]
        public MMUtil.WDate HighestRatingDate { get; set; }

        private void InitializeTournaments(WCfg cfg)
        {
            // Loads the tournaments this solver has results in. Single quotes in the ID are
            // doubled so it stays within the SQL string literal, and a null ID becomes an empty
            // string.
            var tourneys = cfg.DSM.Get<ITournamentService>().GetBySql("SELECT tournament_id FROM SolverResult WHERE solver_id='" + (ID ?? string.Empty).Replace("'", "''") + "'");
            cfg.DSM.Release<ITournamentService>();
            foreach (var item in tourneys.Items)
            {
                // Only tournaments with final results and an individual result for this solver
                // become rows.
                if (!item.FinalResults)
                {
                    continue;
                }
                var sr = item.IndividualResults[ID];
                if (sr == null)
                {
                    continue;
                }
                var perfRating = "-";
                var ratingChange = "-";
                // Perf rating is shown only outside the Main category and for official results;
                // for example, 1523.6 becomes "1524". Classic and not-rated solvers get an " h"
                // suffix and no rating change. Other types show the rounded rating change when one
                // is present.
                var isStdRat = item.Category != TournamentCategory.Main;
                if (isStdRat && !sr.Unofficial)
                {
                    perfRating = ((float)sr.PerfRating.Value).ToString("0");
                    if (sr.SR.Type == ERatingType.Classic || sr.SR.Type == ERatingType.NotRated)
                    {
                        perfRating += " h";
                    }
                    else if (sr.RatingChange.HasValue)
                    {
                        ratingChange = ((float)sr.RatingChange.Value).ToString("0");
                    }
                }
                // Rank stores -1 for unofficial results and RankFrom otherwise.
                Tournaments.Add(new TourneyItem
                {
                    ID = item.ID,
                    EndDateStr = string.Format("{0:dd.MM.yyyy}", item.EndDate),
                    EndDate = item.EndDate,
                    Rank = sr.Unofficial ? -1 : sr.RankFrom,
                    Name = item.Name,
                    PerformanceRating = perfRating,
                    RatingChange = ratingChange
                });
            }
            // Rows end up newest first by end date.
            Tournaments = Tournaments.OrderByDescending(x => x.EndDate).ToList();
        }

        /// <summary>
        /// Fills the fields from s in a fixed order: profile, rating list, tournaments, then rating
        /// history. The history step reads SolverRating and ID, so both must be set before it runs.
        /// A null statsDir means the STATS folder under the reports directory.
        /// </summary>
        public void Initialize(WCfg cfg, Solver s, MMUtil.Translation.XStrManager rm, bool createCharts, string statsDir)
        {
            if (statsDir == null)
            {
                statsDir = Path.Combine(cfg.ReportsDir, "STATS");
            }
            ID = s.ID;
            Titles = new Models.DB.Titles.TitleHistories.TitleHistory(s.Titles);
            Name = SolverUtil.FormattedName(cfg.Settings, s);
            Gender = s.Gender;
            PhotoName = SolverUtil.GetSolverPhotoName(s, cfg.PhotosDir, DateTime.MaxValue);
            // DateTime.MaxValue asks the history for its latest entry, so the current country is
            // used; the photo lookup passes the same value.
            CountryName = cfg.Countries[s.CountryHist[DateTime.MaxValue]].Name;
            Title = SolverUtil.TitleStr(s, true);
            FIDEID = string.IsNullOrWhiteSpace(s.FIDEID) ? "-" : s.FIDEID;
            BirthdayType = 'N';
            Birthday = "-";
            // Full birthdates are shown only in server mode, and only the year elsewhere. Short
            // dates always give the year, and any other type leaves "-".
            switch (s.Birthdate.Type)
            {
                case MMUtil.EWDateType.NormalV:
                    if (cfg.Mode == EMode.Server)
                    {
                        Birthday = s.Birthdate.Value;
                    }
                    else
                    {
                        Birthday = s.Birthdate.Year.ToString();
                    }
                    break;

                case MMUtil.EWDateType.ShortV:
                    Birthday = s.Birthdate.Year.ToString();
                    break;
            }

            // If a rating list exists dated three months after the latest one, it is used instead.
            // Either way rl stays set, and its date becomes RatingDate.
            var rl = RatingUtil.LatestRatingList(cfg);
            var rList = RatingUtil.GetRatingList(cfg, rl.Date.AddMonths(3));
            if (rList is not null)
            {
                rl = rList;
            }
            SolverRating = rl[ID];
            RatingDate = new MMUtil.WDate(rl.Date);
            HighestRatingDate = new MMUtil.WDate();
            // The highest rating and its date are looked up only when the solver appears in the
            // chosen list; otherwise HighestRatingDate stays an empty WDate.
            if (SolverRating is not null)
            {
                SolverRating.HighestRating = RatingUtil.SolverHighestRating(cfg, ID, DateTime.MaxValue, out var rl1);
                HighestRatingDate = SolverUtil.GetHighestRatingDate(cfg, rl1, out var _);
            }
            // A solver absent from the list counts as not rated. Only the Irating case sets
            // CurrentRating here, and only Regular gets an expiration date, formatted as
            // day.month.year.
            RatingType = SolverRating == null ? ERatingType.NotRated : SolverRating.Type;
            ExpDate = "-";
            switch (RatingType)
            {
                case ERatingType.Classic:
                    RatingTypeStr = rm[EM.ELO_RATING];
                    break;

                case ERatingType.Irating:
                    RatingTypeStr = rm[EM.I_RATING];
                    CurrentRating = SolverRating.Rating;
                    CurrentRatingDate = new MMUtil.WDate(rl.Date);
                    break;

                case ERatingType.NotRated:
                    RatingTypeStr = "-";
                    break;

                case ERatingType.Regular:
                    RatingTypeStr = rm[EM.RATING];
                    ExpDate = string.Format("{0:dd.MM.yyyy}", SolverRating.RatingExpirationDate);
                    break;
            }
            InitializeTournaments(cfg);
            InitializeRatingHistory(cfg, rm, createCharts, statsDir);
        }

        /// <summary>
        /// Runs only for regular-rated solvers; all others keep an empty RatingHistory.
        /// </summary>
        private void InitializeRatingHistory(WCfg cfg, XStrManager rm, bool createCharts, string statsDir)
        {
            if (SolverRating == null || SolverRating.Type != ERatingType.Regular)
            {
                return;
            }
            var hist = cfg.DSM.Get<ISolverRatingService>().GetHistory(ID);
            cfg.DSM.Release<ISolverRatingService>();
            foreach (var item in hist.Items)
            {
                if (item.Type != ERatingType.Regular)
                {
                    continue;
                }
                var rd = RatingList.DateFromID(item.RatingListID);
                RatingHistory.Add(new RatingHistoryItem
                {
                    Date = rd,
                    DateStr = string.Format("{0:dd.MM.yyyy}", rd),
                    Rating = item.Rating,
                    Rank = item.Rank
                });
            }
            // Changes are computed in ascending order. Rank 10 followed by 7 gives RankChange 3,
            // and ratings 1490.0 followed by 1502.4 give RatingChange 12. The first entry keeps
            // its default changes.
            RatingHistory = RatingHistory.OrderBy(x => x.Date).ToList();
            for (int i = 1; i < RatingHistory.Count; i++)
            {
                RatingHistory[i].RankChange = RatingHistory[i - 1].Rank - RatingHistory[i].Rank;
                RatingHistory[i].RatingChange = (int)Math.Round(RatingHistory[i].Rating - RatingHistory[i - 1].Rating, 0);
            }
            if (createCharts)
            {
                var dates = new List<DateTime>();
                var ranks = new List<int>();
                foreach (var item in RatingHistory)
                {
                    dates.Add(item.Date);
                    ranks.Add(item.Rank);
                }
                var ratingFile = Path.Combine(statsDir, ID + "-PerfRat.jpg");
                RatingUtil.GetSolverRatingHistory(cfg, ID, out var dates2, out var ratings2);
                // The last point of the fetched series becomes CurrentRating; dates2 is indexed
                // with the ratings count so both lists are read at the same position.
                if (ratings2.Count > 0)
                {
                    CurrentRating = ratings2[ratings2.Count - 1];
                    CurrentRatingDate = new MMUtil.WDate(dates2[ratings2.Count - 1]);
                }
                Common.Charts.Charts.CreateRatingHistory(cfg.CommonSettings.ChartsIntervalInMonths, ratingFile, rm[EM.RATING_HISTORY], rm[EM.DATE], rm[EM.RATING], dates2, ratings2);
                ratingFile = Path.Combine(statsDir, ID + "-Rank.jpg");
                // The rank chart uses the ascending lists built above, while the rating chart uses
                // the separately fetched series.
                Common.Charts.Charts.CreateRankHistory(cfg.CommonSettings.ChartsIntervalInMonths, ratingFile, rm[EM.RANK_HISTORY], rm[EM.DATE], rm[EM.RANK], dates, ranks);
            }
            // The final order is newest first, and SolverStatsDiffs receives it that way.
            RatingHistory = RatingHistory.OrderByDescending(x => x.Date).ToList();
        }
    }
}
