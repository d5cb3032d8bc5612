/*
 * Fills Items with the rating lists returned by the rating service's Get2, unchanged.
 */
using System.Collections.Generic;
using IXVIRO.Models.DB.Ratings;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Reports;
using System.Xml.Serialization;
using IXVIRO.Services.DB.Ratings;

namespace IXVIRO.Common.Stats
{
   [XmlRoot("RL")]
   public class RatingListsStats : StatsBase
   {
      [XmlArray(ElementName = "L"), XmlArrayItem(ElementName = "I")]
      public List<RatingList2> Items { get; set; } = new List<RatingList2>();

      public RatingListsStats() { }

      public RatingListsStats(WCfg cfg, StatsArgs args) : base(cfg, args) { }

      public override string GetReportName(StatsArgs args)
      {
         return "RatingLists";
      }

      public override void Initialize(StatsArgs args)
      {
         var svc1 = _cfg.DSM.Get<IRatingService>();
         // Items is replaced, not appended to, and the service is released right after, the same
         // Get/Release pairing the other reports use.
         Items = svc1.Get2();
         _cfg.DSM.Release<IRatingService>();
      }
   }
}
