/*
 * Builds an in-memory database entry for one tournament, made of its problem diagrams plus a
 * single tourney record, and searches stored diagrams by position to list the tournaments that
 * used it. AddTourney checks the tournament and the user's confirmation, then stores what
 * CreateDBP returns under the tournament's ID. CreateDBP turns every position of every problem
 * into a Diagram and calls CreateDBTournament for the header record. Search resolves each
 * diagram's tourney through the tourney service and returns the matches sorted. Every service
 * taken from cfg.DSM with Get is handed back with Release once the method is done with it.
 */
using MMProblem;
using MMProblem.Problem;
using MMUtil;
using IXVIRO.Common;
using IXVIRO.Models;
using IXVIRO.Models.DB.Locations;
using IXVIRO.Models.DB.Rounds;
using IXVIRO.Models.DB.STPDB;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Stats.Problems;
using IXVIRO.Models.Validations;
using IXVIRO.Models.Varints;
using IXVIRO.Services.DB.Diagrams;
using IXVIRO.Services.DB.Locations;
using IXVIRO.Services.DB.Tourneys;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace IXVIRO.Common
{
    public static class DBPUtil
    {
        /// <summary>
        /// Returns without change for a null tournament or one whose problems are not all entered;
        /// if the ID is already stored, any answer other than OK leaves the existing entry
        /// untouched.
        /// </summary>
        public static void AddTourney(WCfg cfg, Stpdb dbp, XTournament t)
        {
            if (t == null || t.ProblemsEntered != EProblemsEntered.All)
                return;

            if (dbp.Tourneys[t.ID] != null && MessageBox.Show($"{t.Title(cfg)}\n\nThe problems from this tournament are already on the database!\nDo you want to refresh them?", "WARNING", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK)
                return;

            // The indexer assignment replaces any earlier entry for this ID with a freshly built
            // one.
            dbp[t.ID] = CreateDBP(cfg, t);
        }

        public static Stpdb CreateDBP(WCfg cfg, XTournament t)
        {
            DiagramList diagramList = new DiagramList();

            foreach (MRoundInfo ri in t.Rounds.Items)
            {
                for (int i = 0; i < ri.NumberOfProblems; i++)
                {
                    MSTMProblem mp = ri[i].Problem;
                    List<string> positions = mp.GetPositions();

                    // Problem numbers are zero-padded to two digits, so FirstProblemID 5 with i =
                    // 2 gives "07"; numbers of three digits keep all of them.
                    string problemID = $"{ri.FirstProblemID + i:D02}";
                    for (int j = 0; j < positions.Count; j++)
                    {
                        // The first position keeps the plain number, and each later one gets a
                        // letter from 'B' upward (code 66 + j - 1), so a problem 07 with three
                        // positions yields 07, 07B and 07C.
                        string id = problemID;
                        if (j > 0)
                        {
                            int chIndex = 66 + j - 1;
                            id = $"{id}{(char)chIndex}";
                        }
                        diagramList.Items.Add(Diagram.Create(positions[j], mp.Stipulation, t.ID, id));
                    }
                }
            }

            // The result holds exactly one tourney record plus all diagrams collected above.
            return new Stpdb()
            {
                Tourneys = new TourneyList() { Items = new List<IXVIRO.Models.DB.STPDB.Tourney>(1) { CreateDBTournament(cfg, t) } },
                Diagrams = diagramList
            };
        }

        public static List<UsedProblemSubItem> Search(WCfg cfg, string fen, DateTime date, out int sortNbr, out int? yacpdb)
        {
            DiagramList diagrams = cfg.DSM.Get<IDiagramService>().GetByFen(fen, date);
            cfg.DSM.Release<IDiagramService>();

            return Search(cfg, diagrams, out sortNbr, out yacpdb);
        }

        /// <summary>
        /// sortNbr ends as the largest start-date integer among the matched tourneys, or 0 when the
        /// list is empty; yacpdb takes the first non-null YACPDB in diagram order and stays null
        /// otherwise.
        /// </summary>
        public static List<UsedProblemSubItem> Search(WCfg cfg, DiagramList diagrams, out int sortNbr, out int? yacpdb)
        {
            yacpdb = null;
            sortNbr = 0;
            List<UsedProblemSubItem> ups = new List<UsedProblemSubItem>();

            ITourneyService ts = cfg.DSM.Get<ITourneyService>();
            foreach (var d in diagrams.Items)
            {
                IXVIRO.Models.DB.STPDB.Tourney t = ts.Get(d.TourneyID);
                // The integer form of the start date serves both as this row's sort key and as the
                // running maximum returned in sortNbr.
                int standardSortNbr = t.StartDate.ToInt();
                sortNbr = Math.Max(sortNbr, standardSortNbr);

                StringBuilder sb = new StringBuilder($"{t.Name} [{d.ProblemID} - {d.Stipulation}]");
                if (t.Type == ETourneyType.STPDatabase)
                    sb.Append($" [Pieter Vandamme STPDB]");

                // Tourneys that are not local show "-"; local ones show the tournament's problems
                // selector, falling back to its director when no selector is set.
                string selector = "-";
                if (t.Type == ETourneyType.Local)
                {
                    selector = cfg.Tournaments[d.TourneyID].ProblemsSelector;
                    if (selector == null)
                        selector = cfg.Tournaments[d.TourneyID].Director;
                }

                if (yacpdb == null)
                {
                    if (d.YACPDB != null)
                        yacpdb = d.YACPDB;
                }

                ups.Add(new UsedProblemSubItem()
                {
                    DateStr = t.StartDate.Value,
                    Country = t.Country,
                    Name = sb.ToString(),
                    Selector = selector,
                    SortNumber = standardSortNbr,
                    TourneyID = t.ID
                });
            }

            // Newest first by sort number, with equal numbers ordered by name.
            ups = ups.OrderByDescending(x => x.SortNumber).ThenBy(x => x.Name).ToList();

            cfg.DSM.Release<ITourneyService>();
            return ups;
        }

        /// <summary>
        /// The country comes from TagCountry when its first character is a letter and from the
        /// location otherwise; AdditionalInfo is "*" for a tournament with several locations and
        /// the location name for one location. StartDate is filled from the tournament's EndDate,
        /// and Search sorts on that value.
        /// </summary>
        public static IXVIRO.Models.DB.STPDB.Tourney CreateDBTournament(WCfg cfg, XTournament t)
        {
            Location l = cfg.DSM.Get<ILocationService>().Get(t.LocationID);
            cfg.DSM.Release<ILocationService>();

            string country = char.IsLetter(t.TagCountry[0]) ? t.TagCountry : l.CountryID;

            IXVIRO.Models.DB.Directors.DirectorNames d = cfg.DSM.Get<IXVIRO.Services.DB.Directors.IDirectorService>().GetNames(t.DirectorID);
            cfg.DSM.Release<IXVIRO.Services.DB.Directors.IDirectorService>();

            IXVIRO.Models.DB.STPDB.Tourney result = new IXVIRO.Models.DB.STPDB.Tourney()
            {
                Type = ETourneyType.Local,
                ID = t.ID,
                Name = t.Name,
                Country = country,
                Tag = cfg.Tags[t.Tag(cfg)].ID,
                Director = d.Name,
                AdditionalInfo = t.MultipleLocations ? "*" : l.Name,
                StartDate = new WDate(t.EndDate)
            };

            return result;
        }
    }
}
