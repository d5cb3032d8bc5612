/*
 * Helpers for leagues built on the league, director and location services and on direct SQL
 * queries. They look up a league's type, build a text block naming its director and assistants,
 * list the finished tournaments that fall within a league's dates for a tree view, and find the
 * league of the same type that covers a given date. Each service taken from cfg.DSM is released
 * once the method is done with it.
 */
using IXVIRO.Models;
using IXVIRO.Models.DB.Leagues.LeagueNS;
using IXVIRO.Models.DB.Leagues.LeagueTourneyInfoNS;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Helpers;
using IXVIRO.Services.DB.Diagrams;
using IXVIRO.Services.DB.Directors;
using IXVIRO.Services.DB.Leagues;
using IXVIRO.Services.DB.Locations;
using IXVIRO.Util;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVIRO.Common
{
    public static class LeagueUtil
    {
        /// <summary>
        /// Sentinel league ID: NextYearLeagueID passes it through unchanged and returns it when no
        /// league matches.
        /// </summary>
        private const int WO_ID = 10000;

        /// <summary>
        /// An ID of -1 returns LType.Unknown without touching the league service.
        /// </summary>
        public static LType GetLeagueType(WCfg cfg, int leagueID)
        {
            if (leagueID != -1)
            {
                Models.DB.Leagues.LeagueIndexNS.LeagueIndexList leagues = cfg.DSM.Get<ILeagueService>().CreateLeagueIndexList();
                cfg.DSM.Release<ILeagueService>();

                return leagues[leagueID].Type;
            }
            return LType.Unknown;
        }

        public static string GetInfoString(WCfg cfg, League league)
        {
            string directorStr = "Director";
            string assistStr = "Assistants";

            // While the directors are not finalized, both labels are prefixed with "Proposed".
            if (league.DirectorsFinalized == false)
            {
                directorStr = "Proposed " + directorStr;
                assistStr = "Proposed " + assistStr;
            }
            string[] strArray1 = new string[] { "ID", "Name", "Start Date", "End Date", directorStr, assistStr };
            string dstr = "-";
            List<string> lststr = new List<string>();

            IDirectorService ds = cfg.DSM.Get<IDirectorService>();
            // When several rows have the Director role, the last one wins; assistants are
            // collected in order, and any other role is ignored.
            foreach (Models.DB.Leagues.LeagueDirectorNS.LeagueDirector d in league.Directors.Items)
            {
                Models.DB.Directors.Director directorLink = ds.Get(d.DirectorId);

                if (d.Role == DirectorRole.Director)
                {
                    dstr = directorLink.Name;
                }
                else if (d.Role == DirectorRole.Assistant)
                {
                    lststr.Add(directorLink.Name);
                }
            }
            cfg.DSM.Release<IDirectorService>();
            // Assistants are joined with " / ", or shown as "-" when there are none.
            string lst = lststr.Any() ? string.Join(" / ", lststr) : "-";

            string[] strArray2 = new string[] { league.ID.ToString(), league.Name, $"{league.StartDate:dd.MM.yyyy}", $"{league.EndDate:dd.MM.yyyy}", dstr, lst };
            return WUtil.GetInfoString(strArray1, strArray2);
        }

        public static List<LeagueTreeViewTourneysDto> GetLeagueTreeViewTourneys(WCfg cfg, League league, string section)
        {
            List<LeagueTreeViewTourneysDto> treeModels = new();
            LeagueTournamentList tourneysInfo = cfg.DSM.Get<ILeagueService>().GetLeagueTournaments(new(delegate (Models.Services.GetLeagueTournamentsDto x)
            {
                x.UseLeagueId(league.ID);
            }));
            // A tournament can have several link rows, so the IDs are deduplicated and each
            // tournament is processed once with all of its rows.
            List<string> tournaments = tourneysInfo.Items.ConvertAll(x => x.TournamentID).Distinct().ToList();
            cfg.DSM.Release<ILeagueService>();

            foreach (string id in tournaments)
            {
                List<LeagueTournament> infos = tourneysInfo.Items.Where(x => x.TournamentID == id).ToList();
                // Several rows for one tournament are accepted only when every one of them is
                // local; a single non-local row among several throws.
                if (infos.Count > 1 && infos.Exists(x => x.IsLocal == false))
                    throw new Exception($"[EX-6C87148C] Incorrect 'LeagueTournamentLink' records for: Tournament[{id}] / League[{league.ID}]");

                Tournament dbTourney = TournamentUtil.Create(cfg, id);
                LeagueTreeViewTourneysDto t = GetLeagueTreeViewTourney(cfg, league, infos, dbTourney);
                if (t != null) treeModels.Add(t);
            }

            return treeModels;
        }

        private static LeagueTreeViewTourneysDto GetLeagueTreeViewTourney(WCfg cfg, League league, List<LeagueTournament> leagueTournaments, Tournament t)
        {
            // Tournaments without final results, or ending outside the league's start and end
            // dates (inclusive), return null and are left out of the list.
            if (t.FinalResults == false || t.EndDate < league.StartDate || t.EndDate > league.EndDate)
                return null;

            // The country is taken from the location of the first link row.
            int index = leagueTournaments[0].LocationID;
            string country = cfg.DSM.Get<ILocationService>().Get(index).CountryID;
            cfg.DSM.Release<ILocationService>();

            return new LeagueTreeViewTourneysDto() { ID = t.ID, Country = country, Date = t.EndDate, Name = t.Name };
        }

        /// <summary>
        /// Reads the league type of id, converts endDate with MConvert.Date2Int, and picks the
        /// league of that type whose start and end span the date, preferring the latest start. When
        /// nothing matches, WO_ID is returned.
        /// </summary>
        public static int NextYearLeagueID(WCfg cfg, int id, DateTime endDate)
        {
            if (id == WO_ID) return WO_ID;

            int leagueType = cfg.DB.ExecIntQuery($"SELECT league_type_id FROM league WHERE id={id}");
            int date = MConvert.Date2Int(endDate);

            List<int> ids = cfg.DB.ExecIntArrayQuery($"SELECT id FROM League WHERE league_type_id={leagueType} AND start_dt<={date} AND end_dt>={date} ORDER BY start_dt DESC");
            if (ids.Count > 0) return ids[0];
            return WO_ID;
        }
    }
}
