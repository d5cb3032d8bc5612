/*
 * Reports how many diagrams lack a YACPDB reference, where a missing reference is a yacpdb value
 * of -1 or NULL. Initialize first runs global counts over the Diagram table for all problems, for
 * twins and for the missing subsets of both. It then lists each tourney that has at least one
 * missing diagram, with its diagram counts and a short sample of the missing diagrams'
 * stipulations. The tourney service is held in a field between InitializeServices and
 * ReleaseServices, so it is only available during Initialize. The results are ordered newest
 * tourney first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using MMUtil.Helpers.Strings;

using IXVIRO.Models.DB.STPDB;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Stats.Problems;
using IXVIRO.Services.DB.Diagrams;
using IXVIRO.Services.DB.Tourneys;

namespace IXVIRO.Common.Stats
{
    [XmlRoot("MY")]
    public class MissingYacpdbsStats: StatsBase
    {
        #region Services

        /// <summary>
        /// Set by InitializeServices and used only inside Initialize's loop to fetch tourney name,
        /// country and start date.
        /// </summary>
        private ITourneyService _tourneySvc = null;

        #endregion

        #region Constructors

        public MissingYacpdbsStats()
        {
            // Both constructors create the list, so Items is never null on a new instance.
            Items = new List<MissingYacpdbsItem>();
        }

        public MissingYacpdbsStats(WCfg cfg, StatsArgs args): base(cfg, args)
        {
            Items = new List<MissingYacpdbsItem>();
        }

        #endregion

        #region Public properties

        [XmlAttribute(AttributeName = "T")]
        public int TotalTourneys { get; set; }

        [XmlAttribute(AttributeName = "NP")]
        public int NumberOfProblems { get; set; }

        [XmlAttribute(AttributeName = "NPMY")]
        public int NumberOfProblemsMissingYacpdb { get; set; }

        [XmlAttribute(AttributeName = "NT")]
        public int NumberOfTwins { get; set; }

        [XmlAttribute(AttributeName = "NTMY")]
        public int NumberOfTwinsMissingYacpdb { get; set; }

        [XmlAttribute(AttributeName = "SP")]
        public int SumOfProblems { get; set; }

        [XmlAttribute(AttributeName = "SM")]
        public int SumOfMissingYacpdb { get; set; }

        [XmlArray(ElementName = "L")]
        [XmlArrayItem(ElementName = "I")]
        public List<MissingYacpdbsItem> Items { get; set; }

        #endregion

        #region Public methods

        public override void Initialize(StatsArgs args)
        {
            InitializeServices();
            
            string sql = "SELECT COUNT(*) FROM Diagram";
            NumberOfProblems = _cfg.DB.ExecIntQuery(sql);

            // -1 and NULL both count as missing, and every missing-count query below repeats the
            // same condition.
            sql = "SELECT COUNT(*) FROM Diagram WHERE (yacpdb=-1 OR yacpdb IS NULL)";
            NumberOfProblemsMissingYacpdb = _cfg.DB.ExecIntQuery(sql);

            // A diagram whose problem_id is longer than two characters is counted as a twin here.
            sql = "SELECT COUNT(*) FROM Diagram WHERE LENGTH(problem_id) > 2";
            NumberOfTwins = _cfg.DB.ExecIntQuery(sql);

            sql = "SELECT COUNT(*) FROM Diagram WHERE LENGTH(problem_id) > 2 AND  (yacpdb=-1 OR yacpdb IS NULL)";
            NumberOfTwinsMissingYacpdb = _cfg.DB.ExecIntQuery(sql);

            // Only tourneys with at least one missing diagram get a row, so tourneys with full
            // coverage are left out.
            sql = "SELECT DISTINCT(tourney_id) FROM Diagram WHERE (yacpdb=-1 OR yacpdb IS NULL)";
            List<string> tids = _cfg.DB.ExecStrArrayQuery(sql);
            
            TotalTourneys = _cfg.DB.ExecIntQuery("SELECT COUNT(*) FROM Tourney");

            foreach (string tid in tids)
            {
                Tourney t = _tourneySvc.Get(tid);
                // Single quotes are doubled so the ID can sit inside a SQL string literal: "A'B"
                // becomes "A''B". A null ID becomes an empty string.
                string qtid = (tid ?? string.Empty).Replace("'", "''");
                
                sql = "SELECT COUNT(*) FROM Diagram WHERE tourney_id='" + qtid + "'";
                int cd = _cfg.DB.ExecIntQuery(sql);

                sql = "SELECT COUNT(*) FROM Diagram WHERE tourney_id='" + qtid + "' AND (yacpdb=-1 OR yacpdb IS NULL)";
                int cm = _cfg.DB.ExecIntQuery(sql);

                string stips = string.Empty;
                if (cm > 0)
                {
                    sql = "SELECT stipulation FROM Diagram WHERE tourney_id='" + qtid + "' AND (yacpdb=-1 OR yacpdb IS NULL)";
                    List<string> ss = _cfg.DB.ExecStrArrayQuery(sql);
                    // At most five stipulations are shown, joined with "|". Example: seven missing
                    // diagrams give "s1|s2|s3|s4|s5|...". The suffix depends on cm, the missing
                    // count, not on how many rows the query returned.
                    stips = string.Join("|", ss.Take(5));
                    if (cm > 5)
                    {
                        stips += "|...";
                    }
                }

                Items.Add(new MissingYacpdbsItem()
                {
                    ID = tid, Name = t.Name, Country = t.Country, StartDate = t.StartDate, 
                    NumberOfDiagrams = cd, NumberOfMissingYacpdbs = cm, Stipulations = stips
                });
            }

            // These sums cover only the listed tourneys, so SumOfProblems can be smaller than
            // NumberOfProblems, which counts every diagram.
            SumOfProblems = Items.Sum(x => x.NumberOfDiagrams);
            SumOfMissingYacpdb = Items.Sum(x => x.NumberOfMissingYacpdbs);

            // Newest start date first, with the name breaking ties.
            Items = Items.OrderByDescending(x => x.StartDate).ThenBy(x => x.Name).ToList();

            ReleaseServices();
        }

        #endregion

        #region Private methods

        private void InitializeServices()
        {
            _tourneySvc = _cfg.DSM.Get<ITourneyService>();
        }

        private void ReleaseServices()
        {
            _cfg.DSM.Release<ITourneyService>();
        }

        public override string GetReportName(StatsArgs args)
        {
            return "MissingYacpdbsStats";
        }

        #endregion
    }
}
