/*
 * Static helpers for tournaments, run against a WCfg whose DSM hands out data services through
 * Get<T>() and takes them back through Release<T>(); most methods fetch a service, use it briefly
 * and release it. One group turns tournaments and stored tourney events into per-day calendar
 * events and sorts them. Another group renames open tournament IDs to match events, records
 * director usage, saves problems and diagrams, and builds new IDs. A third group builds
 * TournamentInfo summaries and filters them, either with a query tree whose conditions go through
 * ProcessTournamentInfoConditionItem or with an FGroup of include and exclude items. The rest open
 * print previews and scan a tournament's rounds, solutions and solver points for issues.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using IXVIRO.Models;
using IXVIRO.Models.DB.Directors;
using IXVIRO.Models.DB.Locations;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Helpers;
using IXVIRO.Models.ConfigData.Events;
using IXVIRO.Models.DB.SolverResultNS;
using IXVIRO.Models.Helpers.Conditions;
using IXVIRO.Models.DB.LocalTournaments;
using IXVIRO.Models.ConfigData.Issues;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Helpers.Telemetry;
using IXVIRO.Models.ConfigData.Print;
using IXVIRO.Models.Filters.F;
using IXVIRO.Models.Enums.F;
using IXVIRO.Models.DB.Rounds;
using IXVIRO.Models.DB.Leagues.LegueTileNS;
using MMProblem;
using IXVIRO.Models.DB.Leagues.LeagueTypeTileNS;
using IXVIRO.Common.Print;
using MMUtil;
using MMUtil.Query;
using IXVIRO.Common.Problems;
using IXVIRO.Models.DB.Ratings;
using IXVIRO.Models.DB.STPDB;
using IXVIRO.Services.DB.Diagrams;
using IXVIRO.Services.DB.Directors;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Services.DB.Tournaments;
using IXVIRO.Services.DB.Tourneys;
using IXVIRO.Services.DB.LeagueDetails;
using IXVIRO.Common.ArgsNS;
using IXVIRO.Services.DB.TourneyEvents;
using IXVIRO.Services.DB.SolverRatings;
using IXVIRO.Services.DB.Usages;
using IXVIRO.Util;

namespace IXVIRO.Common
{
    public static class TournamentUtil
    {
        /// <summary>
        /// Combines the two entry flags into one status. Problems No gives NonEntered whatever the
        /// solutions flag is. Problems Yes with solutions No gives PartialEntered, and with
        /// solutions Yes gives EnteredAndParsed. The ProblemsStatus filter in
        /// ProcessTournamentInfoConditionItem compares against this result.
        /// </summary>
        public static EProblemsStatus StatusOfProblemsAndSolutions(EProblemsEntered problems, ESolutionsEntered solutions)
        {
            switch (problems)
            {
                case EProblemsEntered.No:
                    return EProblemsStatus.NonEntered;
                case EProblemsEntered.Yes:
                    switch (solutions)
                    {
                        case ESolutionsEntered.No:
                            return EProblemsStatus.PartialEntered;
                        case ESolutionsEntered.Yes:
                            return EProblemsStatus.EnteredAndParsed;
                        default:
                            // Reached when problems are Yes but the solutions flag holds a value
                            // other than Yes or No.
                            return EProblemsStatus.Entered;
                    }
                default:
                    // Any problems value other than No or Yes is reported as Inconsistent,
                    // whatever the solutions flag is.
                    return EProblemsStatus.Inconsistent;
            }
        }

        /// <summary>
        /// Moves a tournament record to a new ID: load under oldID, rewrite the ID, save, then
        /// delete the old record. t is used without a null check, so oldID must exist.
        /// </summary>
        public static void ChangeTournamentID(WCfg cfg, string oldID, string newID)
        {
            var tservice = cfg.DSM.Get<ITournamentService>();
            var t = tservice.Get(oldID);
            t.UpdateID(newID);
            tservice.Save(t);
            // The delete runs only after Save has returned. If saving throws, the record stays
            // under its old ID.
            tservice.Delete(oldID);
            cfg.DSM.Release<ITournamentService>();
        }

        /// <summary>
        /// Renames open tournaments to the ID of their matching tourney event when the match is
        /// one-to-one. Pass one skips every tournament that matches more than one event, together
        /// with those events. Pass two does the same for events that match more than one
        /// tournament. Pass three renames the pairs that are left. For example, tournament T
        /// matching events E1 and E2 marks T, E1 and E2 as skipped, so nothing is renamed. A
        /// tournament with no matching event is left as it is.
        /// </summary>
        public static void FixOpenTournamentIDs(WCfg cfg, LogObj lo = null)
        {
            // collect info about open tournaments
            var tourneys = cfg.DSM.Get<ITournamentService>().GetOpenIDs();
            cfg.DSM.Release<ITournamentService>();

            // lo is optional; with no log object passed, the writes are skipped.
            lo?.Write("# of open tournaments: " + tourneys.IDs.Count);

            // The date window below is taken from this list, so an empty list ends the method
            // here.
            if (tourneys.IDs.Count == 0)
                return;

            // collect info about open tourney events
            var startDate = tourneys.IDs.Min(x => x.StartDate);
            // One window from the earliest start to the latest end of all open tournaments, so a
            // single query returns every event that could match any of them.
            var endDate = tourneys.IDs.Max(x => x.EndDate);

            var events = cfg.DSM.Get<ITourneyEventService>().Get(startDate, endDate);
            cfg.DSM.Release<ITourneyEventService>();

            lo?.Write(string.Format("# of open events ({0:dd.MM.yyyy}-{1:dd.MM.yyyy}): {2}", startDate, endDate, events.IDs.Count));

            // With no events in the window there is nothing to match against.
            if (events.IDs.Count == 0)
                return;

            // Pass one: a tournament with more than one matching event is ambiguous. The
            // tournament and all events it matches are excluded from renaming.
            foreach (var t in tourneys.IDs)
            {
                if (events.NumberOfMatches(t) > 1)
                {
                    t.Skip = true;

                    foreach (var e in events.IDs)
                        if (t.IsSameTournament(e))
                            e.Skip = true;
                }
            }

            // Pass two, the mirror of pass one: an event matching more than one tournament is
            // excluded, along with all of those tournaments.
            foreach (var e in events.IDs)
            {
                if (tourneys.NumberOfMatches(e) > 1)
                {
                    e.Skip = true;

                    foreach (var t in tourneys.IDs)
                        if (e.IsSameTournament(t))
                            t.Skip = true;
                }
            }

            // Pass three walks only the unskipped pairs and renames each tournament that
            // IsSameTournament links to an event.
            foreach (var t in tourneys.IDs.Where(x => !x.Skip))
            {
                foreach (var e in events.IDs.Where(x => !x.Skip))
                {
                    // Pairs that already share an ID need no change.
                    if (t.ID != e.ID)
                    {
                        if (t.IsSameTournament(e))
                        {
                            lo?.Write("Changed the tournament ID: " + t.ID + " => " + e.ID);
                            ChangeTournamentID(cfg, t.ID, e.ID);
                        }
                    }
                }
            }
        }

        #region TelemetryData

        /// <summary>
        /// Posts every pending usage item of the tournament, then empties the list, so a later call
        /// does not post the same items again.
        /// </summary>
        public static void UpdateDirectorTelemetryData(WCfg cfg, Tournament mt)
        {
            foreach (var ui in mt.UsageList.Items)
                UpdateDirectorTelemetryData(cfg, ui);

            mt.UsageList.Items.Clear();
        }

        /// <summary>
        /// Posts one usage item, then updates the director named by ui.ID when the item is newer.
        /// The update runs when the stored version is missing or lower, or when the stored use date
        /// is missing or earlier. Because these tests are joined with OR, an item with a later date
        /// but a lower version still replaces the stored version with the item's.
        /// </summary>
        public static void UpdateDirectorTelemetryData(WCfg cfg, UsageItem ui)
        {
            // Update Usage
            cfg.DSM.Get<IUsageService>().Post(ui);
            cfg.DSM.Release<IUsageService>();

            // Update Director
            var dservice = cfg.DSM.Get<IDirectorService>();
            // d is used without a null check, so a director with ui.ID must exist.
            var d = dservice.Get(ui.ID);

            if (d.StmbVersion == null || d.StmbVersion < ui.Version || d.UsedOn.IsMissing || d.UsedOn.Date < ui.Date)
            {
                d.UsingIXVIRO = EYesNoFlag.Yes;
                // Cloned, so the director record does not hold the same version object as the
                // usage item.
                d.StmbVersion = (MMVersion) ui.Version.Clone();
                d.UsedOn = new WDate(ui.Date);
                dservice.Put(d);
            }

            cfg.DSM.Release<IDirectorService>();
        }
        #endregion

        #region Create Events

        /// <summary>
        /// Expands each TournamentInfo into calendar events. A single-day tournament gives one
        /// event with SortIndex 5 + Index. A multi-day tournament gives one single-day event per
        /// selected day offset, named "Name (k)". The final day gets SortIndex 0 and earlier days
        /// (offset + 1) × 10, each plus Index. For a two-day tournament with Index 0, day one gets
        /// 10 and day two gets 0. So on one date a final day (0) sorts before single-day events
        /// (5), and those sort before first or middle days (10, 20, …).
        /// </summary>
        public static MEventList CreateEvents(WCfg cfg, TournamentInfoList til)
        {
            var evs = new MEventList();

            var ts = cfg.DSM.Get<ITournamentService>();
            var lds = cfg.DSM.Get<ILeagueDetailsService>();

            foreach (var ti in til.Items)
            {
                // Events stay unmarked only when problems are entered and the tournament is not a
                // twin. Every other case is gray.
                var evFlag = (ti.ProblemsEntered == EProblemsEntered.Yes && !ti.Twin) ? EEVentFlags.Unmarked : EEVentFlags.Gray;
                // The main league type is looked up once per tournament and shared by all of its
                // per-day events.
                var leagueTypeId = lds.GetMainLeagueType(ti.ID);

                // Single-day tourneys
                if (ti.StartDate == ti.EndDate)
                    evs.Items.Add(new TourneyEvent
                    {
                        StartDate = ti.StartDate,
                        EndDate = ti.EndDate,
                        Name = ti.Name,
                        Country = ti.Country,
                        DirectorID = ti.DirectorID,
                        LeagueTypeId = leagueTypeId,
                        LocationID = ti.LocationID,
                        TourneyID = ti.ID,
                        IsRated = (ti.Coefficient > 0),
                        TagID = cfg.Tags[ti.Tag].ID,
                        SortIndex = (byte) (5 + ti.Index),
                        Flags = evFlag
                    });
                else
                {
                    // Multi-day tourneys

                    var numDays = ti.EndDate.Subtract(ti.StartDate).Days + 1;
                    // Offsets count from the start date. A two-day tournament uses both days
                    // without reading the stored tournament. When EndDate is before StartDate,
                    // numDays is zero or less and no events are made.
                    var tourneyDays = new List<int> { 0, 1 }; // default: 1,2

                    // Only tournaments longer than two days read their stored day list. ts.Get is
                    // used without a null check, so the tournament must exist in the service.
                    if (numDays > 2)
                        tourneyDays = (ts.Get(ti.ID)).TourneyDays;

                    // k counts only the included days, so the names run without gaps. For offsets
                    // {0, 2} of a three-day tournament, the events are "Name (1)" on day one and
                    // "Name (2)" on day three.
                    var k = 0;

                    for (var i = 0; i < numDays; i++)
                    {
                        if (tourneyDays.Contains(i))
                        {
                            k++;

                            var date = ti.StartDate.AddDays(i);
                            // The byte cast wraps above 255. (offset + 1) × 10 stays in range only
                            // up to offset 24, before Index is added.
                            var ev = new TourneyEvent
                            {
                                StartDate = date,
                                EndDate = date,
                                Name = ti.Name + " (" + k + ")",
                                Country = ti.Country,
                                DirectorID = ti.DirectorID,
                                LeagueTypeId = leagueTypeId,
                                LocationID = ti.LocationID,
                                TourneyID = ti.ID,
                                IsRated = (ti.Coefficient > 0),
                                TagID = cfg.Tags[ti.Tag].ID,
                                SortIndex = (i == numDays - 1) ? (byte) 0 : (byte) ((i + 1) * 10), // n=2: 1,2   n=3: 1,2,3
                                Flags = evFlag
                            };

                            // Separate co-tourneys
                            ev.SortIndex = (byte) (ev.SortIndex + ti.Index);
                            // Index is added after the day value, so co-tourneys held on the same
                            // day are ordered by Index inside the same day slot.
                            evs.Items.Add(ev);
                        }
                    }
                }
            }

            // Both services are held for the whole loop and released together after it.
            cfg.DSM.Release<ILeagueDetailsService>();
            cfg.DSM.Release<ITournamentService>();
            return evs;
        }
        #endregion

        #region Events

        /// <summary>
        /// Builds the full calendar: tournament events from CreateEvents, plus the stored tourney
        /// events, with multi-day stored events split per day like tournaments. Outside master
        /// mode, a stored event is dropped when an event already in the list starts on the same
        /// date with the same tag (other than 1000), director and country. The result is sorted by
        /// date, then SortIndex, then name.
        /// </summary>
        public static MEventList CreateAllEvents(WCfg cfg, TournamentInfoList til)
        {
            var evs = CreateEvents(cfg, til);

            // Other events
            var tevs = cfg.DSM.Get<ITourneyEventService>().Get();
            cfg.DSM.Release<ITourneyEventService>();

            // Cast<TourneyEvent> throws InvalidCastException if the service returns an item of
            // another type.
            foreach (var ei in tevs.Items.Cast<TourneyEvent>())
            {
                var skip = false;

                // Skip a tourney event if...
                if (evs.Items.Exists(x => x.StartDate == ei.StartDate))
                    foreach (TourneyEvent ev in evs.Items.Where(x => x.StartDate == ei.StartDate))
                        if (!cfg.IsMaster && ev.TagID != 1000 && ev.TagID == ei.TagID && ev.DirectorID == ei.DirectorID && ev.Country == ei.Country)
                        {
                            skip = true;
                            break;
                        }

                if (!skip)
                {
                    // Single-day stored events are added as the loaded object itself, with 5 added
                    // to their own SortIndex, which matches the single-day offset used for
                    // tournaments.
                    if (ei.StartDate == ei.EndDate)
                    {
                        ei.SortIndex += 5;
                        evs.Items.Add(ei);
                    }
                    else
                    {
                        var numDays = ei.EndDate.Subtract(ei.StartDate).Days + 1;
                        // The event's own TourneyDays is used as it stands; unlike CreateEvents,
                        // there is no default of the first two days here.
                        var tourneyDays = ei.TourneyDays;
                        var k = 0;

                        for (var i = 0; i < numDays; i++)
                        {
                            if (tourneyDays.Contains(i))
                            {
                                k++;

                                var date = ei.StartDate.AddDays(i);
                                // Each included day gets its own clone, so date, name and
                                // SortIndex can differ per day. The day offset is added to the
                                // stored SortIndex instead of replacing it.
                                var ev = (MEventBase) ei.Clone();
                                ev.SortIndex += ((i == numDays - 1) ? (byte) 0 : (byte) ((i + 1) * 10)); // n=2: 1,2   n=3: 1,2,3
                                ev.StartDate = date;
                                // Each per-day copy ends on its own day, like the tournament
                                // events above.
                                ev.EndDate = date;
                                ev.Name = ei.Name + " (" + k + ")";

                                // The per-day copies replace the multi-day original, which is not
                                // added itself.
                                evs.Items.Add(ev);
                            }
                        }
                    }
                }
            }

            // Final sorting
            evs.Items = evs.Items.OrderBy(x => x.StartDate).ThenBy(x => x.SortIndex).ThenBy(x => x.Name).ToList();

            return evs;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Returns true when the rating period containing the start date has an ID above
        /// cfg.MaxRatingPeriod. For example, with a maximum of 100, a start date in period 101
        /// gives true and one in period 100 gives false.
        /// </summary>
        public static bool AreRatingsMissing(WCfg cfg, XTournament xt)
        {
            var maxRatingPeriod = cfg.MaxRatingPeriod;

            if (RatingPeriod.GetRatingPeriod(xt.StartDate).ID > maxRatingPeriod)
                return true;

            return false;
        }
        #endregion

        #region Problem

        /// <summary>
        /// Returns a new list copied from p.HeaderLines, so the problem's own lines are left
        /// unchanged. The translated, lower-cased ORIGINAL text in parentheses is appended when
        /// p.Original is set and WUtil finds no such marker already; the VERSION text is handled
        /// the same way.
        /// </summary>
        public static List<string> ProblemHeaderLines(MMUtil.Translation.XStrManager sm, MSTMProblem p)
        {
            var headerLines = new List<string>(p.HeaderLines);

            if (p.Original && !WUtil.HeaderContainsOriginal(headerLines))
                headerLines.Add("(" + sm[MMUtil.Translation.EM.O_ORIGINAL].ToLower() + ")");

            if (p.Version && !WUtil.HeaderContainsVersion(headerLines))
                headerLines.Add("(" + sm[MMUtil.Translation.EM.VERSION].ToLower() + ")");

            return headerLines;
        }
        
        #endregion

        #region DBP Creation

        /// <summary>
        /// Builds the DBP structures for the tournament, saves its first tourney, then saves each
        /// of its diagrams. DBPUtil.CreateDBP must return at least one tourney, because Items[0] is
        /// read without a check.
        /// </summary>
        public static void UpdateProblems(WCfg cfg, XTournament xt)
        {
            var stpdb = DBPUtil.CreateDBP(cfg, xt);

            var tourney = stpdb.Tourneys.Items[0];
            var tservice = cfg.DSM.Get<ITourneyService>();
            tservice.Save(tourney);
            cfg.DSM.Release<ITourneyService>();

            // The diagram list is looked up by the ID of the tourney just saved.
            var diagrams = stpdb.Diagrams[tourney.ID];
            var dservice = cfg.DSM.Get<IDiagramService>();

            foreach (var d in diagrams.Items)
            {
                // When a diagram with this problem ID plus "A" already exists for the tourney,
                // this diagram is saved under that suffixed ID instead. For example, problem "12"
                // is saved as "12A" when "12A" exists. Only the single suffix "A" is checked.
                if (dservice.Exists(d.TourneyID, d.ProblemID + "A"))
                    d.ProblemID += "A";

                dservice.Save(d);
            }
            cfg.DSM.Release<IDiagramService>();
        }
        
        #endregion

        #region ID

        /// <summary>
        /// Takes the first six characters of a random GUID's default text form, which are hex
        /// digits, and upper-cases them (for example "3F2A9C"). This gives about 16.7 million
        /// possible IDs. A new GUID is drawn until the tournament service reports the ID as unused.
        /// </summary>
        public static string NewID(WCfg cfg)
        {
            string newID;
            var ts = cfg.DSM.Get<ITournamentService>();

            do
                newID = Guid.NewGuid().ToString().Substring(0, 6).ToUpper();
            while (!ts.IsNew(newID));

            cfg.DSM.Release<ITournamentService>();
            return newID;
        }

        /// <summary>
        /// The tag name must be exactly "ISC" or start with "ISC-". For example, "ISC-2" qualifies
        /// and "ISCX" does not. cfg.Tags must hold t.TagID, because the lookup result is used
        /// directly.
        /// </summary>
        public static bool IsISC(WCfg cfg, Tournament t)
        {
            var tag = cfg.Tags[t.TagID].Name;
            return tag == "ISC" || tag.StartsWith("ISC-");
        }
        #endregion

        #region Info

        /// <summary>
        /// Returns null when no tournament has the ID. Otherwise Summarize runs on the loaded
        /// tournament before it is returned.
        /// </summary>
        public static Tournament Create(WCfg cfg, string id)
        {
            var ts = cfg.DSM.Get<ITournamentService>();
            var t = ts.Get(id);
            cfg.DSM.Release<ITournamentService>();

            if (t == null)
                return null;

            t.Summarize();
            return t;
        }

        /// <summary>
        /// Releases the service right after the single query; the list returned is the one the
        /// service built.
        /// </summary>
        public static TournamentList GetTournamentList(WCfg cfg, RatingPeriod period)
        {
            var l = cfg.DSM.Get<ITournamentService>().GetRatingPeriodTournaments(period.ID);
            cfg.DSM.Release<ITournamentService>();
            return l;
        }
        
        #endregion

        #region Filters

        /// <summary>
        /// With no query, returns a new list holding the same TournamentInfo objects, so callers
        /// can reorder or trim it without touching til.Items.
        /// </summary>
        public static List<TournamentInfo> ApplyFilters(TournamentInfoList til, MMQuery<ConditionItem> query)
        {
            if (query == null)
            {
                var tmp = til.Items;
                var tmp2 = new List<TournamentInfo>(tmp.Count);
                tmp2.AddRange(tmp);
                return tmp2;
            }

            var args = new OpenTournamentArgs { List = til.Items };

            // The query tree is evaluated with ProcessTournamentInfoConditionItem as the leaf
            // handler; each leaf returns the IDs of the items that match it.
            var ids = QueryNode<ConditionItem, string>.Evaluate(query, ProcessTournamentInfoConditionItem, args, null);

            // Items are kept in til's own order; the order of the IDs returned by the query does
            // not matter.
            return til.Items.Where(x => ids.Contains(x.ID)).ToList();
        }


        /// <summary>
        /// Shows the category only for tournaments that have one (cat not -1) and whose league
        /// string contains "WSC" anywhere. For example, 2 with "WSC|X" gives "2"; -1, or a league
        /// string without "WSC", gives "-".
        /// </summary>
        public static string GetWscCategoryStr(int cat, string leagueTypeStr)
        {
            if (cat != -1 && leagueTypeStr.Contains("WSC"))
                return cat.ToString();

            return "-";
        }


        /// <summary>
        /// Returns a list of IDs of filtered TournamentInfo objects
        /// </summary>
        public static List<string> ProcessTournamentInfoConditionItem(ConditionItem c, EventArgs args)
        {
            // args must be OpenTournamentArgs; any other type makes the cast throw. Every handled
            // branch returns the IDs of the matching items, and IsNot is the exact complement of
            // Is. A field or operator pair not handled breaks out of the switches to the final
            // throw.
            var list = ((OpenTournamentArgs) args).List;

            switch (c.Condition)
            {
                case ListCondition lc:
                {
                    switch (lc.Field)
                    {
                        case EConditionField.WscCategory:
                        {
                            switch (lc.Operator)
                            {
                                case EConditionOperator.Is:
                                    // Items are compared through GetWscCategoryStr, so a "-" in
                                    // the values selects tournaments that show no WSC category.
                                    return list.Where(x => lc.Values.Contains(GetWscCategoryStr(x.Category, x.LeagueTypeStr))).ToList().ConvertAll(x => x.ID);
                                case EConditionOperator.IsNot:
                                    return list.Where(x => !lc.Values.Contains(GetWscCategoryStr(x.Category, x.LeagueTypeStr))).ToList().ConvertAll(x => x.ID);
                            }

                            break;
                        }

                        case EConditionField.Coefficient:
                        {
                            switch (lc.Operator)
                            {
                                case EConditionOperator.Is:
                                    // The coefficient is formatted with one decimal under the
                                    // current culture: 1.5 becomes "1.5", or "1,5" where a comma
                                    // is the decimal separator. A zero coefficient also matches
                                    // "-". IsNot excludes an item when either of these would
                                    // match.
                                    return list.Where(x => lc.Values.Contains(x.Coefficient.ToString("0.0")) || (x.Coefficient == 0 && lc.Values.Contains("-"))).ToList().ConvertAll(x => x.ID);
                                case EConditionOperator.IsNot:
                                    return list.Where(x => !lc.Values.Contains(x.Coefficient.ToString("0.0")) && (x.Coefficient != 0 || !lc.Values.Contains("-"))).ToList().ConvertAll(x => x.ID);
                            }

                            break;
                        }

                        case EConditionField.Country:
                        {
                            switch (lc.Operator)
                            {
                                case EConditionOperator.Is:
                                    return list.Where(x => lc.Values.Contains(x.Country)).ToList().ConvertAll(x => x.ID);
                                case EConditionOperator.IsNot:
                                    return list.Where(x => !lc.Values.Contains(x.Country)).ToList().ConvertAll(x => x.ID);
                            }

                            break;
                        }

                        case EConditionField.Category:
                        {
                            switch (lc.Operator)
                            {
                                case EConditionOperator.Is:
                                    // The whole league string is tested, which for TournamentInfo
                                    // is the "|"-joined list built from every league type.
                                    return list.Where(x => lc.Values.Contains(x.LeagueTypeStr)).ToList().ConvertAll(x => x.ID);
                                case EConditionOperator.IsNot:
                                    return list.Where(x => !lc.Values.Contains(x.LeagueTypeStr)).ToList().ConvertAll(x => x.ID);
                            }

                            break;
                        }

                        case EConditionField.Location:
                        {
                            switch (lc.Operator)
                            {
                                case EConditionOperator.Is:
                                    return list.Where(x => lc.Values.Contains(x.Location)).ToList().ConvertAll(x => x.ID);
                                case EConditionOperator.IsNot:
                                    return list.Where(x => !lc.Values.Contains(x.Location)).ToList().ConvertAll(x => x.ID);
                            }

                            break;
                        }

                        case EConditionField.ProblemsType:
                        {
                            switch (lc.Operator)
                            {
                                case EConditionOperator.Is:
                                    // The problems type is matched by its enum name.
                                    return list.Where(x => lc.Values.Contains(x.ProblemsType.ToString())).ToList().ConvertAll(x => x.ID);
                                case EConditionOperator.IsNot:
                                    return list.Where(x => !lc.Values.Contains(x.ProblemsType.ToString())).ToList().ConvertAll(x => x.ID);
                            }

                            break;
                        }

                        case EConditionField.Tag:
                        {
                            switch (lc.Operator)
                            {
                                case EConditionOperator.Is:
                                    return list.Where(x => lc.Values.Contains(x.Tag)).ToList().ConvertAll(x => x.ID);
                                case EConditionOperator.IsNot:
                                    return list.Where(x => !lc.Values.Contains(x.Tag)).ToList().ConvertAll(x => x.ID);
                            }

                            break;
                        }

                        case EConditionField.Year:
                        {
                            switch (lc.Operator)
                            {
                                case EConditionOperator.Is:
                                    // Years come from EndDate here, while the FGroup Year filter
                                    // in the other ApplyFilters uses StartDate.
                                    return list.Where(x => lc.Values.Contains(x.EndDate.Year.ToString())).ToList().ConvertAll(x => x.ID);
                                case EConditionOperator.IsNot:
                                    return list.Where(x => !lc.Values.Contains(x.EndDate.Year.ToString())).ToList().ConvertAll(x => x.ID);
                            }

                            break;
                        }
                    }

                    break;
                }
                case StringComparisonCondition scc:
                {
                    if (scc.Field == EConditionField.Name)
                        switch (scc.Operator)
                        {
                            case EConditionOperator.StringContains:
                                // Every name operator upper-cases both the name and the condition
                                // value, so all of them ignore letter case.
                                return list.Where(x => x.Name.ToUpper().Contains(scc.Value.ToUpper())).ToList().ConvertAll(x => x.ID);
                            case EConditionOperator.StringEndsWith:
                                return list.Where(x => x.Name.ToUpper().EndsWith(scc.Value.ToUpper())).ToList().ConvertAll(x => x.ID);
                            case EConditionOperator.StringIs:
                                return list.Where(x => x.Name.ToUpper() == scc.Value.ToUpper()).ToList().ConvertAll(x => x.ID);
                            case EConditionOperator.StringMatches:
                                return list.Where(x => Regex.IsMatch(x.Name.ToUpper(), scc.Value.ToUpper())).ToList().ConvertAll(x => x.ID);
                            case EConditionOperator.StringNotIs:
                                return list.Where(x => x.Name.ToUpper() != scc.Value.ToUpper()).ToList().ConvertAll(x => x.ID);
                            case EConditionOperator.StringStartsWith:
                                return list.Where(x => x.Name.ToUpper().StartsWith(scc.Value.ToUpper())).ToList().ConvertAll(x => x.ID);
                            default:
                                // On the Name field, any other string operator throws here. A
                                // StringComparisonCondition on another field breaks out to the
                                // final throw.
                                throw new InvalidProgramException("[EX-0E458149] Unexpected: " + scc.Operator);
                        }

                    break;
                }
                case StringIDCondition sic:
                {
                    switch (sic.Field)
                    {
                        case EConditionField.Director:
                        {
                            switch (sic.Operator)
                            {
                                case EConditionOperator.StringIs:
                                    return list.Where(x => x.DirectorID == sic.ID).ToList().ConvertAll(x => x.ID);
                                case EConditionOperator.StringNotIs:
                                    return list.Where(x => x.DirectorID != sic.ID).ToList().ConvertAll(x => x.ID);
                            }

                            break;
                        }

                        case EConditionField.ProblemsSelector:
                        {
                            switch (sic.Operator)
                            {
                                case EConditionOperator.StringIs:
                                    return list.Where(x => x.ProblemsSelectorID == sic.ID).ToList().ConvertAll(x => x.ID);
                                case EConditionOperator.StringNotIs:
                                    return list.Where(x => x.ProblemsSelectorID != sic.ID).ToList().ConvertAll(x => x.ID);
                            }

                            break;
                        }

                        case EConditionField.ProblemsStatus:
                        {
                            // sic.ID holds an EProblemsStatus name or number. Enum.Parse throws
                            // when it is neither.
                            var force = (EProblemsStatus) Enum.Parse(typeof(EProblemsStatus), sic.ID);

                            switch (sic.Operator)
                            {
                                case EConditionOperator.StringIs:
                                    return list.Where(x => StatusOfProblemsAndSolutions(x.ProblemsEntered, x.SolutionsEntered) == force).ToList().ConvertAll(x => x.ID);
                                case EConditionOperator.StringNotIs:
                                    return list.Where(x => StatusOfProblemsAndSolutions(x.ProblemsEntered, x.SolutionsEntered) != force).ToList().ConvertAll(x => x.ID);
                            }

                            break;
                        }
                    }

                    break;
                }
            }

            // Reached by every condition type, field or operator combination not handled above.
            throw new InvalidProgramException("[EX-59869702] UNEXPECTED");
        }


        /// <summary>
        /// Starts from all items when IncludeAll is set, or from none otherwise, then applies the
        /// items in order. An include adds matches from the full list, and an exclude removes
        /// matches from the current result. Later items therefore win: include country X, then
        /// exclude director D, leaves X's tournaments not run by D. A later include can put back
        /// items that an earlier exclude removed.
        /// </summary>
        public static List<TournamentInfo> ApplyFilters(TournamentInfoList til, FGroup fg)
        {
            var tis = fg.IncludeAll ? til.Items.ToList() : new List<TournamentInfo>();

            foreach (var item in fg.Items)
            {
                switch (item.Type)
                {
                    case FItemTypeEnum.Country:
                    {
                        // Values is one upper-cased string, and Contains is a substring test
                        // against it. For example, "AUT,GER" matches a country of "GER". The
                        // country itself is not upper-cased.
                        var values = ((FList) item).Values.ToUpper();

                        if (item.Include)
                            tis.AddRange(til.Items.Where(x => values.Contains(x.Country)).ToList());
                        else
                            foreach (var ti in til.Items.Where(x => values.Contains(x.Country)).ToList())
                                tis.RemoveAll(x => Equals(x, ti));
                    }
                        break;

                    case FItemTypeEnum.Director:
                    {
                        var fd = (FDirector) item;

                        if (item.Include)
                            tis.AddRange(til.Items.Where(x => x.DirectorID == fd.ID).ToList());
                        else
                            foreach (var ti in til.Items.Where(x => x.DirectorID == fd.ID).ToList())
                                tis.RemoveAll(x => Equals(x, ti));
                    }
                        break;

                    case FItemTypeEnum.League:
                    {
                        var values = ((FList) item).Values.ToUpper();

                        if (item.Include)
                            tis.AddRange(til.Items.Where(x => values.Contains(x.LeagueTypeStr)).ToList());
                        else
                            foreach (var ti in til.Items.Where(x => values.Contains(x.LeagueTypeStr)).ToList())
                                tis.RemoveAll(x => Equals(x, ti));
                    }
                        break;

                    case FItemTypeEnum.Location:
                    {
                        var values = ((FList) item).Values.ToUpper();

                        // Unlike country and league, the location is upper-cased before the
                        // substring test.
                        if (item.Include)
                            tis.AddRange(til.Items.Where(x => values.Contains(x.Location.ToUpper())).ToList());
                        else
                            foreach (var ti in til.Items.Where(x => values.Contains(x.Location.ToUpper())).ToList())
                                tis.RemoveAll(x => Equals(x, ti));
                    }
                        break;

                    case FItemTypeEnum.ProblemsSelector:
                    {
                        // A ProblemsSelector item is read as an FDirector, and its ID is matched
                        // against ProblemsSelectorID.
                        var fd = (FDirector) item;

                        if (item.Include)
                            tis.AddRange(til.Items.Where(x => x.ProblemsSelectorID == fd.ID).ToList());
                        else
                            foreach (var ti in til.Items.Where(x => x.ProblemsSelectorID == fd.ID).ToList())
                                tis.RemoveAll(x => Equals(x, ti));
                    }
                        break;

                    case FItemTypeEnum.Tag:
                    {
                        // Tags are split on commas and compared whole and case-insensitively.
                        // Unlike the substring tests above, "A" does not match a tag "AB".
                        var vl = ((FList) item).Values.ToUpper().Split(',').ToList();

                        if (item.Include)
                            tis.AddRange(til.Items.Where(x => vl.Contains(x.Tag, StringComparer.CurrentCultureIgnoreCase)).ToList());
                        else
                            foreach (var ti in til.Items.Where(x => vl.Contains(x.Tag, StringComparer.CurrentCultureIgnoreCase)).ToList())
                                tis.RemoveAll(x => Equals(x, ti));
                    }
                        break;

                    case FItemTypeEnum.TwinTourneys:
                    {
                        // Twin tourneys are picked by a coefficient of zero, not by the Twin flag.
                        if (item.Include)
                            tis.AddRange(til.Items.Where(x => x.Coefficient == 0).ToList());
                        else
                            foreach (var ti in til.Items.Where(x => x.Coefficient == 0).ToList())
                                tis.RemoveAll(x => Equals(x, ti));
                    }
                        break;

                    case FItemTypeEnum.Year:
                    {
                        var values = ((FList) item).Values.ToUpper();

                        // Years are taken from StartDate here.
                        if (item.Include)
                            tis.AddRange(til.Items.Where(x => values.Contains(x.StartDate.Year.ToString())).ToList());
                        else
                            foreach (var ti in til.Items.Where(x => values.Contains(x.StartDate.Year.ToString())).ToList())
                                tis.RemoveAll(x => Equals(x, ti));
                    }
                        break;
                }
            }

            // Items that several includes added more than once appear once, and the newest end
            // date comes first.
            return tis.Distinct().ToList().OrderByDescending(x => x.EndDate).ToList();
        }
        #endregion

        #region Load

        /// <summary>
        /// Builds a new TournamentInfo and fills it through UpdateInfo.
        /// </summary>
        public static TournamentInfo FromTournament(WCfg cfg, Tournament tourney)
        {
            var info = new TournamentInfo();
            UpdateInfo(cfg, info, tourney);
            return info;
        }

        /// <summary>
        /// Copies a Tournament's display data into info, resolving director and assistant names and
        /// the location from cfg. Only official results are counted as solvers. The rating period
        /// shows as year.month without zero padding, so month 3 gives "Y.3". The location shows "*"
        /// when the tournament has several locations.
        /// </summary>
        public static void UpdateInfo(WCfg cfg, TournamentInfo info, Tournament tourney)
        {
            // The director name list is built for the tournament's start date, and both names
            // below are looked up in it.
            var namesList = DirectorUtil.Create(cfg, tourney.StartDate, true);

            // A missing assistant shows "-".
            info.Assistant = tourney.AssistantID == null ? "-" : namesList[tourney.AssistantID].ConfigName;

            var tourneyCountry = tourney.TagCountry;
            LocationList locations = cfg.Locations;
            var location = locations[tourney.LocationID];

            // Non-ISC tournaments
            if (!char.IsLetter(tourneyCountry[0]))
            {
                // When the tag country does not start with a letter, the country of the
                // tournament's location is used instead. The first character is read by index, so
                // TagCountry must not be empty.
                tourneyCountry = location.CountryID;
            }

            info.Country = tourneyCountry;
            info.Director = namesList[tourney.DirectorID].ConfigName;
            info.EndDate = tourney.EndDate;
            info.ID = tourney.ID;
            info.Index = (ushort) tourney.Index;

            var ts = cfg.DSM.Get<ITournamentService>();
            info.LeagueTypeStr = ts.GetLeaguesStr(tourney.ID); // all league types
            cfg.DSM.Release<ITournamentService>();

            info.Location = tourney.MultipleLocations ? "*" : location.Name;
            info.Name = tourney.Name;
            // Results marked Unofficial are left out of the solver count.
            info.NumberOfSolvers = tourney.IndividualResults.Items.Count(x => !x.Unofficial);
            info.ProblemsType = tourney.ProblemsType;

            var rateMonth = RatingList.DateFromID(tourney.RatingPeriodID);
            info.RatingPeriodID = $"{rateMonth.Year}.{rateMonth.Month}";

            info.StartDate = tourney.StartDate;
            info.Tag = cfg.Tags[tourney.TagID].Name;
            info.Twin = tourney.Twin;

            var xt = new XTournament(tourney);
            // Winners come from an XTournament wrapper built around the same tournament.
            info.Winners = xt.Winners(cfg);

            // Results count as entered only when there is at least one result and AllPointsEntered
            // is true.
            var areResultsEntered = tourney.IndividualResults != null && tourney.IndividualResults.Items.Count > 0 && tourney.IndividualResults.AllPointsEntered;
            info.Coefficient = tourney.Coefficient;
            info.Difficulty = tourney.Difficulty;
            info.ProblemsEntered = tourney.ProblemsEntered;
            info.ResultsEntered = areResultsEntered;
            info.SolutionsEntered = tourney.SolutionsEntered;
            info.Top10AverageRating = tourney.IndividualResults.TopTenAverageRating;
            info.Category = tourney.WscCategory;
        }

        /// <summary>
        /// Asks the database for the IDs of tournaments that ended on or before floorDate, have
        /// final results 'Y' and a category other than 'U00'. floorDate is passed in the integer
        /// form that MConvert.Date2Int gives. The IDs select matching TournamentInfo items from
        /// cfg.Tournaments. The SQL ORDER BY has no effect on the result; SortList sets the final
        /// order.
        /// </summary>
        public static TournamentInfoList CreateList(WCfg cfg, DateTime floorDate)
        {
            var ids = cfg.DB.ExecStrArrayQuery(
                "SELECT id FROM Tournament\n" +
                "WHERE end_dt<=" + MConvert.Date2Int(floorDate) + "\n" +
                "AND final_results='Y'\n" +
                "AND category<>'U00'\n" +
                "ORDER By end_dt"
            );

            var til = new TournamentInfoList { Items = cfg.Tournaments.Items.Where(x => ids.Contains(x.ID)).ToList() };
            til.SortList();
            return til;
        }

        /// <summary>
        /// Attaches a solver (S) and a rating (SR) to each individual result. Both are loaded in
        /// one batch each for all solver IDs, ratings as of the start date. A solver that the
        /// service lacks can be filled from xd when xd is an XDSolversBase. A result without a
        /// rating gets a placeholder.
        /// </summary>
        public static void LoadExtendedProps(WCfg cfg, Tournament mt, XDTournamentBase xd = null)
        {
            var ids = mt.IndividualResults.Items.ConvertAll(x => x.SolverID);

            var solvers = cfg.DSM.Get<ISolverService>().Get3(ids, true);
            cfg.DSM.Release<ISolverService>();

            var srs = cfg.DSM.Get<ISolverRatingService>().Get(mt.StartDate, ids);
            cfg.DSM.Release<ISolverRatingService>();
            // The placeholder ratings below use the period that contains the tournament's start
            // date.
            var ratingPeriod = RatingPeriod.GetRatingPeriod(mt.StartDate).ID;

            foreach (var r in mt.IndividualResults.Items)
            {
                r.S = solvers[r.SolverID];

                // The fallback applies only when xd carries its own solver list.
                if (r.S == null && xd != null && xd is XDSolversBase)
                {
                    var solver = ((XDSolversBase) xd).Solvers[r.SolverID];

                    // The country is taken from the solver's country history at the tournament's
                    // start date, not the current one.
                    r.S = new Solver3
                    {
                        ID = solver.ID,
                        FirstName = solver.FirstName,
                        LastName = solver.LastName,
                        OriginalFirstName = solver.OriginalFirstName,
                        OriginalLastName = solver.OriginalLastName,
                        Birthdate = solver.Birthdate,
                        DeathDate = solver.DeathDate,
                        Country = solver.CountryHist[mt.StartDate],
                        Gender = solver.Gender
                    };
                }

                r.SR = srs[r.SolverID];

                // The placeholder has rating 0, type Default, no change or expiry, and rank
                // Int32.MinValue, which is below every real rank number.
                if (r.SR == null)
                    r.SR = new SolverRating
                    {
                        RatingListID = ratingPeriod,
                        SolverID = r.SolverID,
                        Rank = Int32.MinValue,
                        Rating = 0,
                        Type = ERatingType.Default,
                        RatingChange = null,
                        RatingExpirationDate = null,
                        Move = 0,
                        HighestRating = null,
                        HighestRatingTournamentID = null
                    };
            }
        }
        #endregion

        #region Printing

        /// <summary>
        /// Opens the solutions preview and returns the problem numbers that PrintSolutions reports
        /// as problematic. Any exception is caught and gives an empty list, the same result as a
        /// run with nothing to report.
        /// </summary>
        public static List<int> PrintSolutions(WCfg cfg, XTournament xt)
        {
            try
            {
                var ps = new PrintSolutions(cfg, xt);
                ps.ShowPreview();
                return ps.ProblematicProblems;
            }
            catch
            {
                return new List<int>();
            }
        }

        /// <summary>
        /// A null tournament does nothing. Exceptions during building or preview are caught and
        /// dropped.
        /// </summary>
        public static void PrintDiagrams(WCfg cfg, XTournament xt)
        {
            if (xt == null) return;

            try
            {
                var pd = new PrintDiagrams(cfg, xt);
                pd.ShowPreview();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns default or tournament custom print settings
        /// </summary>
        public static PrintSettings GetPrintSettings(WCfg cfg, Tournament mt)
        {
            // The tournament's own settings are used only when its UseDefaultPrintSettings flag is
            // off.
            return mt.UseDefaultPrintSettings ? cfg.Settings.PrintSettings : mt.PrintSettings;
        }

        /// <summary>
        /// Sheets are shown only for a tournament with problems entered and ShowPrintSheets set.
        /// Exceptions are caught and dropped.
        /// </summary>
        public static void PrintSheets(WCfg cfg, XTournament xt)
        {
            if (xt == null || xt.ProblemsEntered == EProblemsEntered.No || !xt.ShowPrintSheets)
                return;

            try
            {
                var ps = new PrintSheets(cfg, xt);
                ps.ShowPreview();
            }
            catch
            {
            }
        }
        #endregion

        #region League

        /// <summary>
        /// Joins the tournament's league codes with "|", then appends the codes of every local
        /// tournament that is not hidden, each marked with "*". For example, tiles A and B plus a
        /// local tournament with A give "A|B|A*".
        /// </summary>
        public static string GetLeagueStr(LeagueTileList tournamentTiles, LocalTournamentList localTournaments)
        {
            // league type codes of the tournament
            var leaguesList = tournamentTiles.Items.ConvertAll(x => x.Code);

            // add league types of local tournaments
            // ReSharper disable once LoopCanBePartiallyConvertedToQuery
            foreach (var lt in localTournaments.Items)
            {
                // Hidden local tournaments add nothing.
                if (!lt.Flags.HasFlag(ELTFlags.Hidden))
                    foreach (var lg in lt.Tiles.Items)
                    {
                        var value = lg.Code + "*";   // local leagues are marked with "*" in the league list
                        // Only the starred codes are checked for duplicates, so two local
                        // tournaments with the same code add it once. The tournament's own codes
                        // are kept as listed.
                        if (!leaguesList.Contains(value))
                            leaguesList.Add(value);
                    }
            }

            return string.Join("|", leaguesList);
        }
        #endregion

        #region Issues

        /// <summary>
        /// True when the points rise strictly from each entry to the next. Empty and one-element
        /// lists give true. For example, [1, 2, 2] gives false because of the equal pair.
        /// </summary>
        private static bool CheckArr(List<float> points)
        {
            for (var i = 0; i < points.Count - 1; i++)
            {
                if (points[i] >= points[i + 1])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Collects problems and point issues for a tournament, with the wait cursor shown while it
        /// runs. Issues about a single problem are added as soon as they are found. Findings that
        /// are listed by sheet ID are gathered into lists and added at the end as one combined
        /// issue per kind, so they follow the per-problem issues.
        /// </summary>
        public static MIssueList ScanIssues(WCfg cfg, Tournament t)
        {
            Cursor.Current = Cursors.WaitCursor;

            var iss = new MIssueList();

            // Without entered problems, the only issue reported is that problems are missing.
            if (t.ProblemsEntered == EProblemsEntered.No)
                iss.Add(new MIssue { Type = EIssueType.ProblemsEntered_No });
            else
            {
                var emptyBoards = new List<string>();
                var noSolutions = new List<string>();
                var usedBefore = new List<string>();
                var youngerProblems = new List<string>();
                var suspectUndermoves = new List<string>();

                // The round index j is also used to read each solver's RoundResults, so solver
                // results must follow the same round order.
                for (var j = 0; j < t.Rounds.Items.Count; j++)
                {
                    var round = t.Rounds.Items[j];

                    for (var i = 0; i < round.NumberOfProblems; i++)
                    {
                        var rp = round[i];
                        var problem = rp.Problem;
                        // Stipulations are upper-cased first, so "#n" counts as "#N" for the
                        // suspect-undermove check.
                        var st = problem.Stipulation.ToUpper();

                        // Entries read like "7{+=}": the sheet ID with the original stipulation in
                        // braces.
                        if (st == "+=" || st == "EG" || st.EndsWith("#N"))
                            suspectUndermoves.Add(rp.SheetID + "{" + problem.Stipulation + "}");

                        // stipulation check
                        if (rp.Stipulation != problem.Stipulation)
                            iss.Add(new MIssue { Type = EIssueType.DifferentStipulation, Description = "#" + rp.SheetID + ": " + rp.Stipulation + " ≠ " + problem.Stipulation });

                        // empty problem
                        if (problem.EmptyBoard)
                            emptyBoards.Add(rp.SheetID);
                        else
                        {
                            // origin check
                            var problemId = CO.ProblemIdStr(round.FirstProblemID + i, GetPrintSettings(cfg, t).ProblemIDType);
                            // The problem ID comes from the round's first problem ID plus i,
                            // written in the ID style of the tournament's print settings.
                            var rpi = ProblemReportItem.Create(cfg, problemId, rp.Problem, t.StartDate);

                            // The brace holds how often the problem was used before, for example
                            // "7{3x}".
                            if (rpi.UsedBefore)
                                usedBefore.Add(rp.SheetID + "{" + rpi.UsedBeforeItems.Count + "x}");

                            if (rpi.Young)
                                youngerProblems.Add(rp.SheetID + "{" + rpi.Age + "}");

                            int rating;
                            int? origRating;
                            DBPUtil.Search(cfg, problem.FEN, t.StartDate, out rating, out origRating);
                        }

                        // no solution
                        if (problem.Solution.Empty)
                        {
                            noSolutions.Add(rp.SheetID);
                            // A problem with no solution skips every point check, including the
                            // solver check.
                            continue;
                        }

                        // The possible scores start at 0. For example, with PointsPerProblem 5 and
                        // variation points [1, 2, 5], the possible scores are {0, 1, 2, 5}.
                        var possiblePoints = new List<float> { 0 };  // zero points is always ok

                        // solution exists
                        if (rp.VariationsPoints.Count > 0)
                        {
                            // points don't grow as they must
                            if (!CheckArr(rp.VariationsPoints))
                            {
                                iss.Add(new MIssue { Type = EIssueType.InvalidSolutionPoints, Description = "#" + rp.SheetID + ": " + string.Join("|", rp.VariationsPoints) });
                                // When the variation points do not rise strictly, the remaining
                                // checks for this problem are skipped.
                                continue;
                            }

                            possiblePoints.AddRange(rp.VariationsPoints);
                        }
                        else
                        {
                            // Without per-variation points, the possible scores come from the
                            // solution's own point list.
                            var s = problem.SolutionPoints();

                            // only points per problem are checked
                            if (s.Type != EPointsType.PerProblem)
                                continue;

                            // if last point per problem = task points(maybe 10 or 100)
                            if (s.Points[s.Points.Count - 1] == t.Rounds.PointsPerProblem)
                                possiblePoints.AddRange(s.Points);
                            else
                            {
                                // calculate sums
                                var sums = new DistSum(s.Points);
                                // When the last solution point is not the full score, the possible
                                // scores are taken from DistSum's Sums for those points.
                                possiblePoints.AddRange(sums.Sums);
                            }
                        }

                        // if solution contains invalid points
                        if (possiblePoints[possiblePoints.Count - 1] != t.Rounds.PointsPerProblem)
                            iss.Add(new MIssue
                            {
                                Type = EIssueType.SolutionMaxPoints,
                                Description = "#" + rp.SheetID + ": " + possiblePoints[possiblePoints.Count - 1].ToString("0.00")
                            });
                        else
                        {
                            // The last possible score matched PointsPerProblem. With per-variation
                            // points entered, their count must also equal the number of variations
                            // in the solution.
                            if (rp.VariationsPoints.Count > 0)
                            {
                                // check the number of variations
                                var s = problem.SolutionPoints();

                                if (s.Type == EPointsType.PerVariation && rp.VariationsPoints.Count != s.NumberOfVariations)
                                    iss.Add(new MIssue { Type = EIssueType.PerVariationCountMatch, Description = $"#{rp.SheetID}: {rp.VariationsPoints.Count} ≠ {s.NumberOfVariations}" });
                            }

                            // One solver service is held for the whole solver loop. It is used
                            // only to look up names for the issues reported.
                            var sservice = cfg.DSM.Get<ISolverService>();

                            // iterate over solvers
                            foreach (var r in t.IndividualResults.Items)
                            {
                                // j and i select this problem's result in each solver's round
                                // results.
                                var rr = r.RoundResults.Items[j];
                                var pp = rr.Problems[i].Points;

                                // A solver's points must equal one of the possible scores exactly.
                                // With {0, 1, 2, 5}, a score of 3 is reported.
                                if (!possiblePoints.Contains(pp))
                                {
                                    var solver = sservice.Get(r.SolverID);
                                    iss.Add(new MIssue { Type = EIssueType.InvalidPointsForSolver, Description = "[" + r.SolverID + "] - " + solver.Name + " - #" + rr.Problems[i].ProblemID + "[" + rp.Stipulation + "] : " + pp });
                                }
                            }

                            cfg.DSM.Release<ISolverService>();
                        }
                    }
                }

                // Each combined issue lists its sheet IDs with "#" and " | ", for example "#3 |
                // #7".
                if (emptyBoards.Count > 0)
                    iss.Add(new MIssue { Type = EIssueType.EmptyBoards, Description = string.Join(" | ", emptyBoards.ConvertAll(x => "#" + x)) });

                if (noSolutions.Count > 0)
                    iss.Add(new MIssue { Type = EIssueType.NoSolutions, Description = string.Join(" | ", noSolutions.ConvertAll(x => "#" + x)) });

                if (usedBefore.Count > 0)
                    iss.Add(new MIssue { Type = EIssueType.UsedBefore, Description = string.Join(" | ", usedBefore.ConvertAll(x => "#" + x)) });

                if (youngerProblems.Count > 0)
                    iss.Add(new MIssue { Type = EIssueType.YoungerProblem, Description = string.Join(" | ", youngerProblems.ConvertAll(x => "#" + x)) });

                if (suspectUndermoves.Count > 0)
                    iss.Add(new MIssue { Type = EIssueType.SuspectUndermove, Description = string.Join(" | ", suspectUndermoves.ConvertAll(x => "#" + x)) });
            }

            // The default cursor is restored just before the issues are returned.
            Cursor.Current = Cursors.Default;
            return iss;
        }
        #endregion
    }
}
