/*
 * Draws the tourney status pie chart and sets no serialized data of its own. Initialize counts
 * non-twin tournaments by problem and solution entry state and writes tourneys.jpg into the STATS
 * folder under ReportsDir. ForceRefresh is overridden to return true.
 */
#region Using Directives

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Drawing;

using IXVIRO.Common.Charts;
using IXVIRO.Models;
using IXVIRO.Models.Enums;

using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Reports;
using IXVIRO.Models.Stats.Args;

using IXVIRO.Services.DB.Tournaments;

#endregion

namespace IXVIRO.Common.Stats
{
    [XmlRoot("TS")]
    public class TourneysStats: StatsBase
    {
        #region Public Properties

        public override bool ForceRefresh => true;

        #endregion

        #region Constructors

        public TourneysStats() : base() { }

        public TourneysStats(WCfg cfg, StatsArgs args) : base(cfg, args) { }

        #endregion

        #region Public Methods

        public override string GetReportName(StatsArgs args)
        {
            return "Tourneys";
        }

        public override void Initialize(StatsArgs args)
        {
            // Twin tournaments are left out of every count and of the title total. The first count
            // covers any problems state other than Full, and the other three split tournaments by
            // solutions state. One tournament can therefore fall into two slices, and the slices
            // need not add up to the total in the title.
            int nT = _cfg.Tournaments.Items.Count(x => !x.Twin && x.ProblemsEntered != EProblemsEntered.Full);
            int nS = _cfg.Tournaments.Items.Count(x => !x.Twin && x.SolutionsEntered == ESolutionsEntered.Full);
            int nSm = _cfg.Tournaments.Items.Count(x => !x.Twin && x.SolutionsEntered == ESolutionsEntered.None);
            int nSSm = _cfg.Tournaments.Items.Count(x => !x.Twin && x.SolutionsEntered == ESolutionsEntered.Partially);

            // Labels, values and colors are matched by position, so the four lists must keep the
            // same order. For example, with 3 tournaments lacking problems, the first slice is
            // labeled "Problems not entered [3]" and drawn in the missing-problems color.
            List<string> labels = new()
            {
                "Problems not entered [" + nT + "]",
                "All solutions entered [" + nS + "]",
                "Missing solutions [" + nSm + "]",
                "Partially entered solutions [" + nSSm + "]",
            };

            List<object> dataSource = new()
            {
                nT,
                nS,
                nSm,
                nSSm,
            };

            List<Color> colors = new()
            {
                WC.kIXVIRO_MissingProblems,
                WC.kIXVIRO_SolutionsEntered,
                WC.kIXVIRO_MissingSolutions,
                WC.kIXVIRO_MissingSomeSolutions,
            };

            Charts.Charts.CreatePieChart(Path.Combine(_cfg.ReportsDir, "STATS", "tourneys.jpg"), "Solutions Status [" +
                _cfg.Tournaments.Items.Count(x => !x.Twin) + "]", labels, dataSource, colors);
        }

        #endregion
    }
}
