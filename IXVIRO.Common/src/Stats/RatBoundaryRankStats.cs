/*
 * For each stored rating list, records how far down the rated solvers each of 2550, 2450 and 2350
 * reaches, plus the mean rating of the rated top 100, with the lists ordered from the highest id
 * down.
 */
using MMUtil;
using MMUtil.Helpers;
using IXVIRO.Models;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Reports;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Services.DB;
using IXVIRO.Services.DB.Ratings;
using IXVIRO.UI;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;

namespace IXVIRO.Common.Stats
{
   [XmlRoot("BR")]
   public class RatBoundaryRankStats : StatsBase
   {
      [XmlArray(ElementName = "L"), XmlArrayItem(ElementName = "I")]
      public List<RatBoundaryRankItem> Items { get; set; } = new List<RatBoundaryRankItem>();

      public RatBoundaryRankStats() { }
      public RatBoundaryRankStats(WCfg cfg, StatsArgs args) : base(cfg, args) { }

      public override string GetReportName(StatsArgs args)
      {
         return "RatBoundaryRankStats";
      }

      public override void Initialize(StatsArgs args)
      {
         var IDs = _cfg.DB.ExecIntArrayQuery($"SELECT id FROM RatingList ORDER BY id");
         var svc = _cfg.DSM.Get<IRatingService>();
         foreach (var id in IDs)
         {
            var rl = svc.Get(id);

            Items.Add(new RatBoundaryRankItem
            {
               ID = $"{id / 100}.{id % 100:00}",
               Rank2550 = rl.Solvers.Items.Where(x => x.Type == ERatingType.Rated && x.Rating >= 2550).Select(x => x.Rank).DefaultIfEmpty().Max(),
               Rank2450 = rl.Solvers.Items.Where(x => x.Type == ERatingType.Rated && x.Rating >= 2450).Select(x => x.Rank).DefaultIfEmpty().Max(),
               Rank2350 = rl.Solvers.Items.Where(x => x.Type == ERatingType.Rated && x.Rating >= 2350).Select(x => x.Rank).DefaultIfEmpty().Max(),
               Top100Avg = rl.Solvers.Items.Where(x => x.Type == ERatingType.Rated && x.Rank <= 100).Average(y => y.Rating).ToString("0.00")
            });
         }

         _cfg.DSM.Release<IRatingService>();

         Items = Items.OrderByDescending(x => x.ID).ToList();

         return;
      }
   }

}
