/*
 * Checks every rated tournament that a director either ran or selected problems for, using the
 * CheckDirectorQuery stored in settings under args.Tag. The query's ID identifies the director.
 * Tournaments are listed newest end date first, and each one is loaded in full so a
 * ProblemReportItemList can count its problems and flag the bad ones. Totals, the count of
 * tournaments that are not OK and a percentage are then derived, along with the director's usage
 * record. Each service is taken from the DSM and released right after use.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using MMUtil;
using MMUtil.Helpers.Strings;

using IXVIRO.Common.Problems;

using IXVIRO.Models.DB.Directors;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Helpers.Queries;
using IXVIRO.Models.Helpers.Telemetry;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Stats.Items;

using IXVIRO.Services.DB.Directors;
using IXVIRO.Services.DB.Tournaments;
using IXVIRO.Services.DB.Usages;

using T = IXVIRO.Services.DB.Tournaments.ITournamentService;
using D = IXVIRO.Services.DB.Directors.IDirectorService;
using U = IXVIRO.Services.DB.Usages.IUsageService;

namespace IXVIRO.Common.Stats
{
    [XmlRoot("CD")]
    public class CheckDirectorStats: StatsBase
    {
        #region Constructors

        public CheckDirectorStats(): base()
        {
        }

        public CheckDirectorStats(WCfg cfg, StatsArgs args): base(cfg, args)
        {
        }

        #endregion

        #region Public properties

        [XmlElement(ElementName = "Q")]
        public CheckDirectorQuery Query { get; set; } = new CheckDirectorQuery();

        [XmlArray(ElementName = "L")]
        [XmlArrayItem(ElementName = "I")]
        public List<CheckDirectorItem> Items { get; set; } = new List<CheckDirectorItem>();

        [XmlAttribute(AttributeName = "T")]
        public int Total { get; set; }

        [XmlAttribute(AttributeName = "B")]
        public int Bad { get; set; }

        [XmlAttribute(AttributeName = "P")]
        public int Percent { get; set; }

        [XmlAttribute(AttributeName = "D")]
        public string DirectorName { get; set; }

        [XmlElement(ElementName = "U")]
        public UsageItemList Usage { get; set; } = new UsageItemList();

        #endregion

        #region Public methods

        public override string GetReportName(StatsArgs args)
        {
            // GetReportName reads the configuration, so it needs an instance built with a WCfg;
            // Tag must name a CheckDirectorQuery, or the cast throws.
            CheckDirectorQuery q = (CheckDirectorQuery)_cfg.Settings.Queries[args.Tag];
            return "CheckDirector-" + q.ID;
        }

        public override void Initialize(StatsArgs args)
        {
            Query = (CheckDirectorQuery)_cfg.Settings.Queries[args.Tag];
            D ds = _cfg.DSM.Get<D>();
            Director d = ds.Get(Query.ID);
            _cfg.DSM.Release<D>();
            DirectorName = d.Name;

            // Only tournaments with a positive coefficient count, whether the director was
            // tournament director or problems selector.
            List<TournamentInfo> tss = _cfg.Tournaments.Items.Where(x =>
                (x.DirectorID == d.ID || x.ProblemsSelectorID == d.ID) && x.Coefficient > 0).OrderByDescending(x => 
                x.EndDate).ToList();
            foreach (var ts in tss)            
            {
                // The tournament service is acquired and released once per tournament, keeping
                // each Get paired with its Release.
                XTournament x = new XTournament(_cfg.DSM.Get<T>().Get(ts.ID));
                _cfg.DSM.Release<T>();

                var pril = ProblemReportItemList.Create(_cfg, x);
                Items.Add(new CheckDirectorItem()
                {
                    ID = ts.ID, Date = new WDate(ts.StartDate), Name = ts.Name,
                    Total = pril.Items.Count, Bad = pril.BadCount,
                    OK = pril.OK, Problems = pril
                });
            }

            Total = tss.Count;
            // Bad counts tournaments, not problems: one whose report is not OK counts once,
            // however many bad problems it has.
            Bad = Items.Count(x => x.OK == false);
            // Example: 2 bad out of 7 gives 28.57, rounded to 29. Math.Round rounds midpoints to
            // even, so 1 of 8 (12.5) gives 12. With no tournaments the percentage is 0 rather than
            // a division by zero.
            Percent = Total > 0 ? (int)System.Math.Round((double)(Bad * 100.0f / Total), 0) : 0;

            U us = _cfg.DSM.Get<U>();
            Usage = us.Get(d.ID);
            _cfg.DSM.Release<U>();
        }
        #endregion
    }
}
