/*
 * Produces the TranslationStats report, a list of per-language translation status items serialized
 * under L and I. Initialize replaces the default empty list with _cfg.SM.TranslationStatus and
 * ignores its args, and the report name is fixed.
 */
#region Using Directives

using System.Collections.Generic;
using System.Xml.Serialization;

using StringsManager;

using IXVIRO.Models.Stats.Args;

using IXVIRO.Services.DB.LogFiles;
using IXVIRO.Services;

#endregion

namespace IXVIRO.Common.Stats
{
    [XmlRoot("TS")]
    public class TranslationStats: StatsBase
    {
        #region Public Properties

        [XmlArray(ElementName = "L")]
        [XmlArrayItem(ElementName = "I")]
        public List<CLangStatus> Items { get; set; } = new();

        #endregion

        #region Constructors

        public TranslationStats() : base() { }

        public TranslationStats(WCfg cfg, StatsArgs args) : base(cfg, args) { }

        #endregion

        #region Public Methods

        public override string GetReportName(StatsArgs args)
        {
            return "TranslationStats";
        }

        public override void Initialize(StatsArgs args)
        {
            // Nothing is filtered or sorted here; the order is whatever TranslationStatus returns.
            Items = _cfg.SM.TranslationStatus;
        }
        #endregion
    }
}
