/*
 * Builds a report of solver pairs from the duplicates table named in the args, filling each pair's
 * names, birthdates and countries from the solver service. The args must be DupsPairsArgs. The
 * table name also becomes the report name, so each table yields its own report.
 */
#region Using Directives

using System;
using System.Xml.Serialization;

using IXVIRO.Models;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.ConfigData.Dups;

using IXVIRO.Services.DB.ExlcludeDuplicates;
using IXVIRO.Services.DB.Solvers;


#endregion

namespace IXVIRO.Common.Stats
{
    [XmlRoot("XD")]
    public class XDupsStats : StatsBase
    {
        #region Public Properties

        [XmlElement(ElementName = "XD")]
        public MXDupsPairList XDups { get; set; } = new();

        [XmlAttribute(AttributeName = "TT")]
        public string Title { get; set; }

        #endregion

        #region Constructors
        public XDupsStats() : base() { }

        public XDupsStats(WCfg cfg, StatsArgs _1) : base(cfg, _1) { }

		#endregion

        #region Public Methods

        public override void Initialize(StatsArgs baseArgs)
        {
            DupsPairsArgs args = (DupsPairsArgs)baseArgs;

            // Only the table name "ExcludeDups" gets the title "Exclude Duplicates Report"; any
            // other name is titled "Duplicates to Resolve".
            Title = args.TableName == "ExcludeDups" ? "Exclude Duplicates Report" : "Duplicates to Resolve";

            IExcludeDuplicateService excludedDuplicateService = _cfg.DSM.Get<IExcludeDuplicateService>();
            XDups = excludedDuplicateService.Get(args.TableName, false);
            _cfg.DSM.Release<IExcludeDuplicateService>();

            ISolverService solverService = _cfg.DSM.Get<ISolverService>();
            // The solver service is held for the whole loop and released after it. When a solver
            // is not found, that side of the pair keeps its name, birthdate and country as loaded.
            // Each country is read from CountryHist at DateTime.MaxValue.
            foreach (var item in XDups.Items)
            {
                var s1 = solverService.Get(item.ID1);
                var s2 = solverService.Get(item.ID2);
                if (s1 != null)
                {
                    item.Name1 = s1.Name;
                    item.DOB1 = s1.Birthdate.Value;
                    item.Country1 = s1.CountryHist[DateTime.MaxValue];
                }

                if (s2 != null)
                {
                    item.Name2 = s2.Name;
                    item.DOB2 = s2.Birthdate.Value;
                    item.Country2 = s2.CountryHist[DateTime.MaxValue];
                }
            }
            _cfg.DSM.Release<ISolverService>();
        }

        public override string GetReportName(StatsArgs args)
        {
            return ((DupsPairsArgs)args).TableName;
        }

        #endregion
    }
}
