/*
 * Builds the list of reports that can be produced for one tournament, each entry carrying a
 * display name, a report type, the round it covers and an Importance number used for ordering.
 * Create is the entry point. It calls GetListOfRoundRelatedReports, which asks
 * GetTourneyReportTypes which result categories apply and then emits one entry per category per
 * round. AddOtherCommonReports then appends league, title, problem and participant reports to that
 * same list. Finally Create sorts the entries according to the user setting. Display names are
 * assembled from localized strings in cfg.XSM, looked up by index.
 */
#region

using IXVIRO.Classes;
using IXVIRO.Common.Rules;
using IXVIRO.Models;
using IXVIRO.Models.DB.Leagues.LeagueNS;
using IXVIRO.Models.DB.SolverResultNS;
using IXVIRO.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

#endregion

namespace IXVIRO.Common
{
    /// <summary>
    /// Holds the generated report entries. Instances are normally obtained through the static
    /// Create method rather than built and filled by hand.
    /// </summary>
    public class ReportInfoList
    {
        #region Constructors

        public ReportInfoList()
        {
            // Starts empty so the builder methods can call Add directly without a null check.
            Items = new List<ReportInfo>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Has a setter because Create replaces the list with a sorted copy.
        /// </summary>
        public List<ReportInfo> Items { get; set; }

        #endregion

        #region Enums

        /// <summary>
        /// Category offsets are doubled when added to a round's importance, so categories sit 2
        /// apart. That leaves the odd value in between for the single-round copy, which gets +1.
        /// The largest offset is 2 × 14 = 28.
        /// </summary>
        private enum ImportanceCategoryEnum
        {
            IndividualResults = 0,
            VirtualPerformances = 1,
            TeamResults = 2,
            JuniorResults = 3,
            SeniorResults = 4,
            WomenResults = 5,
            IndividualResultsNational = 6,
            JuniorsNational = 7,
            SeniorsNational = 8,
            WomenNational = 9,
            IndividualResultsForeign = 10,
            JuniorsForeign = 11,
            SeniorsForeign = 12,
            WomenForeign = 13,
            CustomCategory = 14,
            League = 15
        }

        /// <summary>
        /// Fixed Importance values given to reports that are not tied to a round, as opposed to the
        /// round-based values computed in GetListOfRoundRelatedReports.
        /// </summary>
        private enum ImportanceEnum
        {
            Duplicates = 200,
            Info = 100,
            Locations = 101,
            RulesValidation = 110,
            Norms = 120,
            WSCPoints = 130,
            SerbianSolvingLeague = 140,
            BrazilianSolvingLeague = 145,
            ProblemsDifficulty = 150,
            Participants = 160,
            Problems = 170,
            Solutions = 180,
            Yacpdb = 190
        }

        #endregion

        #region Methods

        #region Private methods

        /// <summary>
        /// Returns the result categories to offer, in the order they will be listed within each
        /// round. Individual is always first. National and foreign splits appear only when norms
        /// holds. country2 returns the location's country, which callers use when building names.
        /// </summary>
        private static List<EReportType> GetTourneyReportTypes(WCfg cfg, XTournament xt, out string country2)
        {
            var reportTypes = new List<EReportType> {EReportType.Individual};

            var location = cfg.DSM.Get<Services.DB.Locations.ILocationService>().Get(xt.LocationID);
            // The service is released right after the single lookup it is used for.
            cfg.DSM.Release<Services.DB.Locations.ILocationService>();

            var country = location.CountryID;
            country2 = country;
            var norms = xt.TagID == 1001 && xt.LocationID != 1000;
            // If no individual result has a solver whose country differs from the location's
            // country, nobody would be foreign, so the national/foreign split is turned off. This
            // also happens when there are no results at all.
            if (xt.IndividualResults.Items.Where(x => x.S.Country != country).ToList().Count == 0)
            {
                norms = false;
            }

            if (norms)
            {
                reportTypes.Add(EReportType.IndividualNational);
                reportTypes.Add(EReportType.IndividualForeign);
            }

            // Both team entries are added whenever team competition is on. Unlike the individual
            // split, the national team entry does not depend on norms.
            if (xt.TeamCompetition)
            {
                reportTypes.Add(EReportType.TeamCompetition);
                reportTypes.Add(EReportType.TeamCompetitionNational);
            }

            // Each age or gender category is offered only if at least one solver qualifies. Junior
            // and senior status is judged at the tournament end date. The national and foreign
            // variants additionally need norms and at least one qualifying solver on that side of
            // the country test.
            if (xt.Juniors)
            {
                if (xt.IndividualResults.Items.Where(x => x.S.IsJunior(xt.EndDate)).ToList().Count > 0)
                {
                    reportTypes.Add(EReportType.Juniors);
                }

                if (norms)
                {
                    // kategorija za domace
                    if (xt.IndividualResults.Items.Where(x => x.S.IsJunior(xt.EndDate) && x.S.Country == country).ToList().Count > 0)
                    {
                        reportTypes.Add(EReportType.JuniorsNational);
                    }

                    // kategorija za strane
                    if (xt.IndividualResults.Items.Where(x => x.S.IsJunior(xt.EndDate) && x.S.Country != country).ToList().Count > 0)
                    {
                        reportTypes.Add(EReportType.JuniorsForeign);
                    }
                }
            }

            // Same pattern as juniors, using IsSenior at the end date.
            if (xt.Seniors)
            {
                if (xt.IndividualResults.Items.Where(x => x.S.IsSenior(xt.EndDate)).ToList().Count > 0)
                {
                    reportTypes.Add(EReportType.Seniors);
                }

                if (norms)
                {
                    // kategorija za domace
                    if (xt.IndividualResults.Items.Where(x => x.S.IsSenior(xt.EndDate) && x.S.Country == country).ToList().Count > 0)
                    {
                        reportTypes.Add(EReportType.SeniorsNational);
                    }

                    // kategorija za strane
                    if (xt.IndividualResults.Items.Where(x => x.S.IsSenior(xt.EndDate) && x.S.Country != country).ToList().Count > 0)
                    {
                        reportTypes.Add(EReportType.SeniorsForeign);
                    }
                }
            }

            // Same pattern again, using IsWomen, which does not depend on the date.
            if (xt.Women)
            {
                if (xt.IndividualResults.Items.Where(x => x.S.IsWomen).ToList().Count > 0)
                {
                    reportTypes.Add(EReportType.Women);
                }

                if (norms)
                {
                    // kategorija za domace
                    if (xt.IndividualResults.Items.Where(x => x.S.IsWomen && x.S.Country == country).ToList().Count > 0)
                    {
                        reportTypes.Add(EReportType.WomenNational);
                    }

                    // kategorija za strane
                    if (xt.IndividualResults.Items.Where(x => x.S.IsWomen && x.S.Country != country).ToList().Count > 0)
                    {
                        reportTypes.Add(EReportType.WomenForeign);
                    }
                }
            }

            return reportTypes;
        }

        /// <summary>
        /// Produces one entry per category per reported round, plus one entry per custom category
        /// per round. It can also add single-round copies and one entry for all players by
        /// sections.
        /// </summary>
        private static ReportInfoList GetListOfRoundRelatedReports(WCfg cfg, XTournament xt)
        {
            // ucitaj sve report tipove koje sedte u report option panelu
            var reportTypes = GetTourneyReportTypes(cfg, xt, out string country2);

            var list = new ReportInfoList();

            var xsm = cfg.XSM;
            // n is the number of rounds to report. Completed rounds are capped at the defined
            // round count. For example, 5 rounds with 3 completed gives n = 3; once all points are
            // entered, n becomes 5.
            var n = Math.Min(xt.NumberOfCompletedRounds, xt.Rounds.Items.Count);

            if (xt.AllPointsEntered)
            {
                n = xt.Rounds.Items.Count;
            }

            // National names insert the country followed by a space. Foreign names insert the same
            // text prefixed with "--".
            var round = country2 + " "; // there is extra space for round
            var foreignRound = "--" + country2 + " ";

            for (var def = 0; def < n; def++)
            {
                // lastRound is measured against the total round count, not n. So when n is smaller
                // than the round count, no iteration is treated as the last round.
                var lastRound = def == xt.Rounds.Items.Count - 1;

                // With TrackTotalsOnly, only the final round produces entries. If that round is
                // not yet reached, the loop adds nothing.
                if (!xt.TrackTotalsOnly || lastRound)
                {
                    foreach (var item in reportTypes)
                    {
                        var reportName = (xt.FinalResults ? xsm[41] : xsm[292]) + " ";

                        // Later rounds get smaller values, so they come first when sorting by
                        // importance. With n = 3, round 1 (def 0) gets 600 and round 3 (def 2)
                        // gets 0. Each round's entries stay below 300 above its base.
                        var localImportance = (n - 1 - def) * 300;

                        switch (item)
                        {
                            case EReportType.TeamCompetition:
                                reportName += xsm[40];
                                // For example, TeamResults is 2, which adds 4 to the round base.
                                localImportance += 2 * (int)ImportanceCategoryEnum.TeamResults;
                                break;

                            case EReportType.TeamCompetitionNational:
                                reportName += xsm[40] + " (" + xsm[188] + ")";
                                localImportance += 2 * (int)ImportanceCategoryEnum.TeamResults;
                                break;

                            case EReportType.Juniors:
                                reportName += xsm[152];
                                localImportance += 2 * (int)ImportanceCategoryEnum.JuniorResults;
                                break;

                            case EReportType.Seniors:
                                reportName += xsm[153];
                                localImportance += 2 * (int)ImportanceCategoryEnum.SeniorResults;
                                break;

                            case EReportType.Women:
                                reportName += xsm[154];
                                localImportance += 2 * (int)ImportanceCategoryEnum.WomenResults;
                                break;

                            case EReportType.IndividualNational:
                                reportName += round + xsm[173];
                                localImportance += 2 * (int)ImportanceCategoryEnum.IndividualResultsNational;
                                break;

                            case EReportType.JuniorsNational:
                                reportName += round + xsm[152];
                                localImportance += 2 * (int)ImportanceCategoryEnum.JuniorsNational;
                                break;

                            case EReportType.SeniorsNational:
                                reportName += round + xsm[153];
                                localImportance += 2 * (int)ImportanceCategoryEnum.SeniorsNational;
                                break;

                            case EReportType.WomenNational:
                                reportName += round + xsm[154];
                                localImportance += 2 * (int)ImportanceCategoryEnum.WomenNational;
                                break;

                            case EReportType.IndividualForeign:
                                reportName += foreignRound + xsm[173];
                                localImportance += 2 * (int)ImportanceCategoryEnum.IndividualResultsForeign;
                                break;

                            case EReportType.JuniorsForeign:
                                reportName += foreignRound + xsm[152];
                                localImportance += 2 * (int)ImportanceCategoryEnum.JuniorsForeign;
                                break;

                            case EReportType.SeniorsForeign:
                                reportName += foreignRound + xsm[153];
                                localImportance += 2 * (int)ImportanceCategoryEnum.SeniorsForeign;
                                break;

                            case EReportType.WomenForeign:
                                reportName += foreignRound + xsm[154];
                                localImportance += 2 * (int)ImportanceCategoryEnum.WomenForeign;
                                break;

                            // Individual adds no offset, so its importance equals the round base.
                            case EReportType.Individual:
                                reportName += xsm[173];
                                break;
                        }

                        // Kept without the round suffix so the single-round copy can build its own
                        // name from it.
                        var firstReportName = reportName;
                        // The last round's name carries no round number; earlier rounds get one
                        // formatted from xsm[42].
                        if (!lastRound)
                        {
                            reportName += " ";
                            reportName += string.Format(xsm[42], (def + 1));
                        }

                        var si = new ReportInfo { Name = reportName, Type = item, AfterRound = def + 1, Importance = localImportance };

                        list.Items.Add(si);

                        // The first round never gets a single-round copy. From round 2 on, a copy
                        // is made only if the setting is on.
                        if (def > 0)
                        {
                            if (cfg.Settings.SingleRoundResults)
                            {
                                // The clone keeps the type, the round and any AddParams. The +1
                                // places it right after its cumulative entry. In the last round it
                                // is pushed 160 further. For example, Juniors in the last round of
                                // n = 3 gets 0 + 6 = 6, and its copy gets 7 + 160 = 167.
                                var newItem = (ReportInfo)si.Clone();
                                newItem.SingleRoundResult = true;
                                newItem.Name = firstReportName + " - " + xsm[23] + " " + newItem.AfterRound;
                                ++newItem.Importance;

                                if (lastRound)
                                {
                                    newItem.Importance += 160;
                                }

                                list.Items.Add(newItem);
                            }
                        }
                    }

                    // izvestaj po kategorijama
                    foreach (var cat in xt.Categories.Items)
                    {
                        var desc = xt.FinalResults ? xsm[41] : xsm[292];

                        // Each custom category becomes an individual-results report named after
                        // the category. Its offset is 28, and the category object is serialized to
                        // an XML string in AddParams so the report can rebuild it.
                        var reportName = desc + " " + xsm[173] + " (" + cat.Name + ")";
                        var localImportance = (n - 1 - def) * 300 + 2 * (int)ImportanceCategoryEnum.CustomCategory;

                        var firstReportName = reportName;
                        if (!lastRound)
                        {
                            reportName += " ";
                            reportName += string.Format(xsm[42], (def + 1));
                        }

                        var si = new ReportInfo { Name = reportName, Type = EReportType.Category, AfterRound = def + 1, Importance = localImportance, AddParams = MMUtil.WXmlSerialization.SaveToString(cat) };

                        list.Items.Add(si);

                        if (def > 0)
                        {
                            if (cfg.Settings.SingleRoundResults)
                            {
                                // Single-round copies of category reports follow the same rule and
                                // arithmetic as above.
                                var newItem = (ReportInfo)si.Clone();

                                newItem.SingleRoundResult = true;
                                newItem.Name = firstReportName + " - " + xsm[23] + " " + newItem.AfterRound;
                                ++newItem.Importance;

                                if (lastRound)
                                {
                                    newItem.Importance += 160;
                                }

                                list.Items.Add(newItem);
                            }
                        }
                    }
                }
            }

            // Added once, covering round n with importance 150. It is skipped when only totals are
            // tracked or when no round is reported.
            if (!xt.TrackTotalsOnly && n > 0)
            {
                list.Items.Add(new ReportInfo { Name = xsm[133], Type = EReportType.AllPlayersBySections, AfterRound = n, Importance = 150 });
            }

            return list;
        }

        /// <summary>
        /// Appends the reports that are not split by round into the list built by
        /// GetListOfRoundRelatedReports.
        /// </summary>
        private static void AddOtherCommonReports(ReportInfoList list, WCfg cfg, XTournament xt)
        {
            var xsm = cfg.XSM;
            // League, title and virtual-performance reports require all points entered and an
            // available rating list.
            if (xt.AllPointsEntered && xt.RatingListAvailable(cfg))
            {
                var llist = cfg.DSM.Get<Services.DB.Leagues.ILeagueService>().GetLeaguesByTourneyId(xt.ID, true, false);
                cfg.DSM.Release<Services.DB.Leagues.ILeagueService>();

                foreach (var currentLeague in llist.Items)
                {
                    // A league with more than one section uses the G report types; otherwise the S
                    // types are used. AddParams is pipe-separated: league ID, then the tournament
                    // ID or the end date as dd.MM.yyyy, then the league type code.
                    var danish = currentLeague.Sections.Count > 1;
                    list.Items.Add(new ReportInfo { Name = currentLeague.LType.Name + " - " + xsm[38], Type = danish ? EReportType.LeagueStatisticsG : EReportType.LeagueStatisticsS, Importance = currentLeague.LType.Importance, AddParams = $"{currentLeague.ID}|{xt.ID}|{currentLeague.LType.Code}" });
                    list.Items.Add(new ReportInfo { Name = currentLeague.LType.Name + " - " + xsm[165], Type = danish ? EReportType.LeagueToplistG : EReportType.LeagueToplistS, Importance = currentLeague.LType.Importance, AddParams = $"{currentLeague.ID}|{xt.EndDate:dd.MM.yyyy}|{currentLeague.LType.Code}" });
                }

                // RulesEngineBase.From is called with the tournament before IsRated and the titles
                // report are evaluated.
                RulesEngineBase.From(cfg, xt);
                if (xt.IsRated(false))
                {
                    // The titles report is initialized against its entry, and the entry is listed
                    // only if the report produces any content.
                    var report = new SolvingTitlesReport { Cfg = cfg };
                    var reportInfo = new ReportInfo { Name = xsm[914], Type = EReportType.SolvingTitles, Importance = (int)ImportanceEnum.Norms };

                    report.Initialize(xt, reportInfo);
                    if (report != null && report.Any())
                    {
                        list.Items.Add(reportInfo);
                    }
                }

                if (xt.ShowVirtualPerformanceReport)
                {
                    // AfterRound is set to the full round count.
                    list.Items.Add(new ReportInfo { Name = xsm[567], Type = EReportType.VirtualPerformances, Importance = (int)ImportanceEnum.Norms, AfterRound = xt.Rounds.Items.Count });
                }
            }

            // From here on, entries are added whatever the rating state is.
            list.Items.Add(new ReportInfo { Name = xsm[58], Type = EReportType.Problems, Importance = (int)ImportanceEnum.Info });
            if (xt.MultipleLocations)
            {
                list.Items.Add(new ReportInfo { Name = xsm[210], Type = EReportType.ProblemLocations, Importance = (int)ImportanceEnum.Locations });
            }

            list.Items.Add(new ReportInfo { Name = xsm[344], Type = EReportType.Norms, Importance = (int)ImportanceEnum.RulesValidation });
            // The entitlements report is offered only for tournaments starting on or after the New
            // key date whose entitlement rules are something other than none.
            if (xt.StartDate >= cfg.KeyDates[EKeyDatesKey.New] && xt.GetEntitlementRulesType() != EntitlementRulesType.NoEntitlement)
            {
                list.Items.Add(new ReportInfo { Name = xsm[903], Type = EReportType.AchievedEntitlements, Importance = (int)ImportanceEnum.RulesValidation });
            }

            list.Items.Add(new ReportInfo { Name = xsm[59], Type = EReportType.Participants, Importance = (int)ImportanceEnum.Participants });

            // The YACPDB numbers entry appears only when ProblemsEntered is nonzero.
            if (xt.ProblemsEntered != 0)
            {
                list.Items.Add(new ReportInfo { Name = "YACPDB#", Type = EReportType.YacpdbNumbers, Importance = (int)ImportanceEnum.Yacpdb });
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Builds the complete report list for the tournament and orders it by the user's setting.
        /// A wait cursor is shown while the list is being built.
        /// </summary>
        public static ReportInfoList Create(WCfg cfg, XTournament xt)
        {
            var oldCursor = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            var list = GetListOfRoundRelatedReports(cfg, xt);
            AddOtherCommonReports(list, cfg, xt);

            // sortiraj
            switch (cfg.Settings.SortReportsBy)
            {
                case ESortReportsBy.Importance:
                    list.Items = new List<ReportInfo>(list.Items.OrderBy(x => x.Importance));
                    break;

                case ESortReportsBy.Name:
                    list.Items = new List<ReportInfo>(list.Items.OrderBy(x => x.Name));
                    break;
            }

            // Restores the cursor saved before building began.
            Cursor.Current = oldCursor;

            return list;
        }

        #endregion

        #endregion
    }
}
