/*
 * Builds a report of every solver who holds a man-title, with each solver's name, country, current
 * title string, photo and the year each title was awarded. Initialize sets the column headers and
 * walks the title service's list of titled solvers, skipping deceased ones unless the TitlesArgs
 * ask for them. For each solver it encodes the award years into a sortable string key. It then
 * orders the list by that key, descending, and marks the first row of each title group for a line
 * break. The service lookups come from the DSM and are released before sorting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using MMUtil.Helpers.Strings;

using IXVIRO.Models;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.Titles.ManTitles;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Reports;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Stats.Titles;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Services.DB.Titles;

using SM = IXVIRO.Services.DB.Titles.ITitleService;
using SS = IXVIRO.Services.DB.Solvers.ISolverService;

using TM = MMUtil.Translation.EM;

namespace IXVIRO.Common.Stats
{
    [XmlRoot("ATS")]
    public class AllTitlesStats: StatsBase
    {
        #region Constructors

        public AllTitlesStats(): base()
        {
        }

        public AllTitlesStats(WCfg cfg, StatsArgs args): base(cfg, args)
        {
        }

        #endregion

        #region Public properties

        [XmlArray(ElementName = "L")]
        [XmlArrayItem(ElementName = "I")]
        public List<Title2Item> Items { get; set; } = new List<Title2Item>();

        [XmlAttribute(AttributeName = "S")]
        public bool ShowPhotos { get; set; }

        #endregion

        #region Public methods

        public override void Initialize(StatsArgs args)
        {
            // Initialize expects TitlesArgs; any other StatsArgs subtype makes this cast throw
            // InvalidCastException.
            TitlesArgs ta = (TitlesArgs)args;

            Headers = new List<HeaderMap>(5)
            {
                new HeaderMap("Country", args.RM[TM.Country]),
                new HeaderMap("Name", args.RM[TM.Name]),
                new HeaderMap("Norms", args.RM[TM.Norms]),
                new HeaderMap("Title", args.RM[TM.Title]),
                new HeaderMap("Titles", args.RM[TM.Titles])
            };

            ShowPhotos = _cfg.Settings.ShowPhotos;
            // The position of each type in this list sets where its year block sits in the sort
            // key, so earlier entries weigh more when sorting. None takes the first block.
            List<ManTitleType> titleTypes = new List<ManTitleType>
            {
                ManTitleType.None,
                ManTitleType.Judge,
                ManTitleType.JudgeDh,
                ManTitleType.JuniorGrandmaster,
                ManTitleType.Grandmaster,
                ManTitleType.InternationalMaster
            };
            SM titleSvc = _cfg.DSM.Get<SM>();
            SS solverSvc = _cfg.DSM.Get<SS>();

            foreach (string key in titleSvc.GetSolversWithTitles())
            {
                Solver m = solverSvc.Get(key);
                // Deceased solvers are kept only when the arguments include them, which also
                // changes the report name in GetReportName.
                if (ta.IncludeDeceased == false && m.Deceased == true)
                {
                    continue;
                }

                Title2Item t = new Title2Item();
                t.ID = m.ID;
                t.Name = SolverUtil.FormattedName(_cfg.Settings, m);
                t.Gender = m.Gender;
                t.Deceased = m.Deceased;
                // Country, title string and photo are all looked up at DateTime.MaxValue, so the
                // three columns refer to the same point in time.
                t.Country = m.CountryHist[DateTime.MaxValue];
                t.Title = m.Titles.GetTitleStr(DateTime.MaxValue, m.Gender);
                t.PhotoName = SolverUtil.GetSolverPhotoName(m, _cfg.PhotosDir, DateTime.MaxValue);

                int yearm = int.MinValue;
                foreach (ManTitle item in m.Titles.Items)
                {
                    // Every title the solver holds is ORed into TitleMask, and each title's award
                    // year is recorded in Years under the title's enum name.
                    t.TitleMask = t.TitleMask | item.Title;
                    int i = titleTypes.IndexOf(item.Title);
                    t.SortNbr += (1 << i).ToString();
                    int year = item.Date.Year;
                    yearm = Math.Max(yearm, year);
                    t.Years.Add(item.Title.ToString(), year.ToString());
                }

                // One block per entry of titleTypes, with "0000" where the title is absent.
                // Example: Judge in 1995 and Grandmaster in 2001 give
                // "0000"+"1995"+"0000"+"0000"+"2001"+"0000". With four-digit years, keys of equal
                // length compare like numbers.
                string years = string.Empty;
                foreach (ManTitleType title in titleTypes)
                {
                    if (t.Years.Items.Exists(x => x.Key == title.ToString()))
                    {
                        // If a title was recorded twice, First uses the year that was added first.
                        years += t.Years.Items.First(x => x.Key == title.ToString()).Value;
                    }
                    else
                    {
                        years += "0000";
                    }
                }
                t.SortNbr = years;

                Items.Add(t);
            }

            // Both services are released only after the loop, because every iteration uses them.
            _cfg.DSM.Release<SS>();
            _cfg.DSM.Release<SM>();

            // Descending key order puts solvers whose earliest-listed title has the latest year
            // first; the name breaks ties.
            Items = Items.OrderByDescending(x => x.SortNbr).ThenBy(x => x.Name).ToList();
            foreach (ManTitleType mtt in titleTypes)
            {
                if (mtt != ManTitleType.None)
                {
                    string titleStr = mtt.ToString();
                    // After sorting, the first row whose title string starts with this type's name
                    // is flagged, so each title group starts a new block. A type with no match
                    // flags nothing.
                    Title2Item m = Items.Exists(x => x.Title.StartsWith(titleStr)) ? 
                        Items.First(x => x.Title.StartsWith(titleStr)) : null;
                    if (m != null)
                    {
                        m.Linebreak = true;
                    }
                }
            }
        }

        public override string GetReportName(StatsArgs args)
        {
            TitlesArgs ta = (TitlesArgs)args;
            string name = "AllTitlesStats";
            if (ta.IncludeDeceased)
            {
                // The "+" suffix keeps the report that includes deceased solvers apart from the
                // one that leaves them out.
                name += "+";
            }
            return name;
        }

        #endregion
    }
}
