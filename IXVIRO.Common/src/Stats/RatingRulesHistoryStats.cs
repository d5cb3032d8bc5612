/*
 * Reports the rating rules history together with a description of each supported rating engine.
 * RatingRulesHist starts as RatingRulesHistory.Default, and Initialize pairs each supported
 * engine's alias with its description.
 */
using MMUtil;
using MMUtil.Helpers;
using MMUtil.Helpers.Strings;
using MMUtil.Translation;
using IXVIRO.Models;
using IXVIRO.Models.Reports;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.RatingEngines.Rules;
using System.Collections.Generic;
using System.Xml.Serialization;
using IXVIRO.Models.Var;
using IXVIRO.Services.RatingCalculations.Engine;
using IXVIRO.Models.RatingEngines.Params;
using IXVIRO.Common.Logging;
using IXVIRO.Models.Enums;

namespace IXVIRO.Common.Stats
{
   [XmlRoot("RRH")]
   public class RatingRulesHistoryStats : StatsBase
   {
      /// <summary>
      /// Initialize reads SupportedEngines from this property, so whatever it holds at that time
      /// decides which descriptions are produced.
      /// </summary>
      [XmlElement(ElementName = "RRH")]
      public RatingRulesHistory RatingRulesHist { get; set; } = RatingRulesHistory.Default;
      [XmlArray(ElementName = "ED"), XmlArrayItem(ElementName = "I")]
      public List<StringsPair> EngineDescriptions { get; set; } = new List<StringsPair>();
      public RatingRulesHistoryStats() { }
      public RatingRulesHistoryStats(WCfg cfg, StatsArgs args) : base(cfg, args) { }

      public override string GetReportName(StatsArgs args)
      {
         return "RatingRulesHistory";
      }

      public override void Initialize(StatsArgs args)
      {
         Headers = new List<HeaderMap>(new[]
         {
            new HeaderMap($"Alias", args.RM[EM.Alias])
         });


         // An engine is created from each parameter set only to read its Description;
         // EngineDescriptions is not cleared first, so a second Initialize call appends another
         // set.
         foreach (var engineParams in RatingRulesHist.SupportedEngines.Items)
         {
            EngineDescriptions.Add(new StringsPair
            {
               Key = engineParams.Alias,
               Value = EngineBase.Create(engineParams).Description
            });
         }
      }
   }

}
