/*
 * Produces the Tournament-Templates statistics report, whose only content is the templates taken
 * from the configuration. Initialize stores the object returned by Clone on _cfg.Templates, cast
 * to MTemplates, so the report does not hold the configuration's own instance. The report name
 * never depends on args.
 */
#region Using Directives

using System.Xml.Serialization;

using StringsManager;

using IXVIRO.Common;
using IXVIRO.Models;
using IXVIRO.Models.ConfigData.Templates;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Reports;

using IXVIRO.Services.DB.Templates;

#endregion

namespace IXVIRO.Common.Stats
{
    [XmlRoot("TTS")]
    public class TournamentTemplatesStats : StatsBase
    {
        #region Public Properties

        [XmlElement(ElementName = "T")]
        public MTemplates Templates { get; set; }

        #endregion

        #region Constructors

        public TournamentTemplatesStats() : base() { }

        public TournamentTemplatesStats(WCfg cfg, StatsArgs args) : base(cfg, args) { }

        #endregion

        #region Public Methods

        public override void Initialize(StatsArgs args)
        {
            Templates = (MTemplates)_cfg.Templates.Clone();
        }

        public override string GetReportName(StatsArgs args)
        {
            return "Tournament-Templates";
        }

        #endregion
    }
}
