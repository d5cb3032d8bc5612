/*
 * Fills the virtual performances report from a tournament. Initialize works on a clone of the
 * tournament and sets localized headers and display flags from the configuration. It then copies
 * the selected rounds plus one tag entry per problem, and builds one trimmed SolverResult and one
 * SolverInfo per visible solver the report includes. Finally it ranks the copied results. Rounds
 * and solver round results are cut the same way, either the single round AfterRound or the first
 * AfterRound rounds, so their positions correspond. Solver and rating data come from services
 * obtained from _cfg.DSM and released after use.
 */
using MMUtil.Translation;
using IXVIRO.Models;
using IXVIRO.Models.DB.Rounds;
using IXVIRO.Services.DB.Solvers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using IXVIRO.Models.ConfigData.Settings;
using IXVIRO.Models.DB.Ratings;
using IXVIRO.Models.DB.SolverResultNS;
using IXVIRO.Services.DB.SolverRatings;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.Teams;
using IXVIRO.Models.Enums;
using IXVIRO.Models.RatingEngines.Items;

namespace IXVIRO.Common
{
    [XmlRoot("VP")]
    public class VirtualPerformancesReport : TourneyReportBase
    {
        public VirtualPerformancesReport()
        {
            Solvers = new List<SolverInfo>();
            Results = new SolverResultList();
            Rounds = new MRoundInfoList();
            PTagLengths = new List<ProblemTagInfo>();
        }

        [XmlAttribute(AttributeName = "CO")]
        public string Coefficient { get; set; }

        public int MaxPoints { get; set; }

        public int MaxTime { get; set; }

        public bool MergeRoundResults { get; set; }

        public bool ShowRatingChange { get; set; }

        public bool TrackTotalsOnly { get; set; }

        public bool UnofficialSolvers { get; set; }

        [XmlArray(ElementName = "TI")]
        [XmlArrayItem(ElementName = "P")]
        public List<ProblemTagInfo> PTagLengths { get; set; }

        [XmlElement(ElementName = "ROU")]
        public MRoundInfoList Rounds { get; set; }

        public SolverResultList Results { get; set; }

        [XmlArray(ElementName = "SOL")]
        [XmlArrayItem(ElementName = "I")]
        public List<SolverInfo> Solvers { get; set; }

        public override void Initialize(XTournament t, ReportInfo info)
        {
            base.Initialize();
            XTournament xt = (XTournament)t.Clone();
            xt.Summarize();
            // Passed to the report through the RatingFormat header, so performance ratings show
            // with two decimals or none.
            string perfRatingFormat = Cfg.Settings.ShowRatingWithDecimals ? "#0.00" : "#0";

            //Headers
            BS.Headers = new List<IXVIRO.Models.Reports.HeaderMap>()
            {
                new IXVIRO.Models.Reports.HeaderMap("Assistant", SM[EM.Assistant]),
                new IXVIRO.Models.Reports.HeaderMap("#BestRoundResult", Cfg.Settings.Colors[ColorIndex._5_BestRoundResult].ToString()),
                new IXVIRO.Models.Reports.HeaderMap("Cat", SM[EM.Cat]),
                new IXVIRO.Models.Reports.HeaderMap("Coefficient", SM[EM.Coefficient]),
                new IXVIRO.Models.Reports.HeaderMap("Country", SM[EM.Country]),
                new IXVIRO.Models.Reports.HeaderMap("ID", SM[EM.ID]),
                new IXVIRO.Models.Reports.HeaderMap("Location", SM[EM.Location]),
                new IXVIRO.Models.Reports.HeaderMap("MainJudge", SM[EM.MainJudge]),
                new IXVIRO.Models.Reports.HeaderMap("Name", SM[EM.Name]),
                new IXVIRO.Models.Reports.HeaderMap("Perf. Rat.", SM[EM.Performance_Rating]),
                new IXVIRO.Models.Reports.HeaderMap("Points", SM[EM.Points]),
                new IXVIRO.Models.Reports.HeaderMap("ProblemsSelectedBy", SM[EM.ProblemsSelectedBy]),
                new IXVIRO.Models.Reports.HeaderMap("Rank", SM[EM.Rank]),
                new IXVIRO.Models.Reports.HeaderMap("Rat. Chg.", "+/-"),
                new IXVIRO.Models.Reports.HeaderMap("Rating", SM[EM.Rating]),
                new IXVIRO.Models.Reports.HeaderMap("RatingFormat", perfRatingFormat),
                new IXVIRO.Models.Reports.HeaderMap("Round", SM[EM.Round]),
                new IXVIRO.Models.Reports.HeaderMap("Time", "⏱"),
                new IXVIRO.Models.Reports.HeaderMap("Title", SM[EM.Title]),
                new IXVIRO.Models.Reports.HeaderMap("Total", SM[EM.Total]),
                new IXVIRO.Models.Reports.HeaderMap("Unofficial", SM[EM.Unofficial]),
                new IXVIRO.Models.Reports.HeaderMap("VirtualPerformancesWarning", SM[EM.VirtualPerformancesWarning])
            };

            MergeRoundResults = Cfg.Settings.MergeRoundResults;

            BS.HideSolverID = Cfg.Settings.HideSolverID;
            BS.RatingFromTo = Cfg.Settings.RankingFromTo;
            xt.CalcTourneyCategory(this.Cfg, true);
            Coefficient = xt.Coefficient.ToString("0.0");
            // Rating change is shown only when the report is not for a single round and the
            // coefficient is positive.
            ShowRatingChange = !info.SingleRoundResult && xt.Coefficient > 0;

            Rounds.PointsPerProblem = xt.Rounds.PointsPerProblem;
            // AfterRound is 1-based: in single-round mode, AfterRound 3 keeps only the round at
            // index 2.
            if (info.SingleRoundResult)
            {
                Rounds.Items.Add(xt.Rounds.Items[info.AfterRound - 1]);
            }
            else
            {
                Rounds.Items.AddRange(xt.Rounds.Items.Take(info.AfterRound));
            }

            PTagLengths = new List<ProblemTagInfo>();
            // Adds one entry per problem of the kept rounds, with IDs running from each round's
            // FirstProblemID. For example, a round starting at 7 with 3 problems yields IDs 7, 8
            // and 9.
            foreach (MRoundInfo ri in Rounds.Items)
            {
                for (int j = 0; j < ri.NumberOfProblems; j++)
                {
                    PTagLengths.Add(new ProblemTagInfo()
                    {
                        ID = ri.FirstProblemID + j,
                        Length = ri[j].Stipulation.Length,
                        Alias = CO.ProblemIdStr(ri.FirstProblemID + j, xt.GetPrintSettings(Cfg).ProblemIDType)
                    });
                }
            }

            // The cast to int drops any fractional part of the maximum points.
            MaxPoints = (int)Rounds.MaxPoints;
            MaxTime = Rounds.MaxTime;
            TrackTotalsOnly = xt.TrackTotalsOnly;


            var ri2 = xt.CalculateRating(Cfg, true);
            // Uses the same filter as the loop below, so ratings are requested, as of the
            // tournament start date, for exactly the solvers the loop can read.
            var solverIdsToProcess = xt.IndividualResults.Items.Where(x => SolverUtil.IncludeOnTheReport(Cfg, x, info, xt)) .Select(x=>x.SolverID).ToList();

            var ratings = _cfg.DSM.Get<ISolverRatingService>().Get(xt.StartDate, solverIdsToProcess);
            // The rating service is released as soon as the ratings are fetched, while the solver
            // service stays held until the loop ends.
            _cfg.DSM.Release<ISolverRatingService>();

            var solverSrv = _cfg.DSM.Get<ISolverService>();
            foreach (SolverResult sr in xt.IndividualResults.Items.Where(x => SolverUtil.IncludeOnTheReport(Cfg, x, info, xt)))
            {
                // Invisible solvers are skipped here even though they passed the filter and had
                // ratings requested.
                if (!sr.Visible) continue;
                if (sr.Unofficial) UnofficialSolvers = true;
                // Without a rating item, PerfRating falls back to float.MinValue and RatingChange
                // to null.
                var ratingItem = ri2 == null ? null : ri2[sr.SolverID]; // this might be null for locals
                var rs = new SolverResult()
                {
                    Checked = sr.Checked,
                    SolverID = sr.SolverID,
                    PerfRating = ratingItem?.PerfRat ?? float.MinValue,
                    RatingChange = ratingItem?.ChOfRat,
                    Unofficial = sr.Unofficial,
                    Total = sr.Total,
                    S = solverSrv.Get3(sr.SolverID),
                    SR = ratings[sr.SolverID]
                };

                // When only totals are tracked, the copied Total stays as it is. Otherwise the
                // round results are cut like Rounds above and the total is recomputed from them,
                // with points rounded to two decimals.
                if (!xt.TrackTotalsOnly)
                {
                    if (info.SingleRoundResult)
                    {
                        rs.RoundResults.Items.Add(sr.RoundResults.Items[info.AfterRound - 1]);
                    }
                    else
                    {
                        rs.RoundResults.Items.AddRange(sr.RoundResults.Items.Take(info.AfterRound));
                    }
                    rs.Total.Points = (float)Math.Round(rs.RoundResults.GetPoints(xt.Rounds), 2);
                    rs.Total.Time = rs.RoundResults.Items.Sum(x => x.Time);
                }
                Results.Items.Add(rs);

                String location = "-";
                // A location name is used only for tournaments with multiple locations and a
                // LocationID other than -1 and 1000; otherwise it stays "-".
                if (sr.LocationID != -1 && sr.LocationID != 1000 && xt.MultipleLocations)
                {
                    location = LocalTournamentUtil.Location(Cfg, xt.LocalTournaments[sr.LocationID]).Name;
                }

                var solver = solverSrv.Get(sr.SolverID);
                string country = sr.S.Country;
                // Countries listed by GetFideCountries are reported as "FID".
                if (xt.GetFideCountries().Contains(country)) country = "FID";


                // ConfigName is formatted as of DateTime.MaxValue, while the name suffix and title
                // use the tournament end date.
                SolverInfo si = new SolverInfo()
                {
                    ID = sr.SolverID,
                    ConfigName = SolverUtil.FormattedName(Cfg.Settings, sr.S, DateTime.MaxValue),
                    NameSufix = sr.S.NameSufix(xt.EndDate),
                    Country = country,
                    Location = location,
                    Title = SolverUtil.TitleStr(solver, false, xt.EndDate)
                };
                // Rating fields stay at their defaults for unrated solvers.
                if (rs.IsRated)
                {
                    si.RatingType = rs.SR.Type;
                    si.Rating = rs.SR.Rating;
                    si.RatingRank = rs.SR.Rank;
                }

                // Results and Solvers receive one entry each per kept solver, in the same order.
                Solvers.Add(si);
            }
            _cfg.DSM.Release<ISolverService>();
            // Ranking runs once, after all solvers are added, over the tournament's full round
            // list.
            Results.RankResults(xt.Rounds);
        }
    }
}
