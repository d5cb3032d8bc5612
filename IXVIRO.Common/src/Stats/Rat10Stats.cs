/*
 * For each stored rating list, records the ratings found at ranks 10, 20, up to 100 among rated
 * solvers, with the lists ordered from the highest id down.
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
   [XmlRoot("R10")]
   public class Rat10Stats : StatsBase
   {
      [XmlArray(ElementName = "L"), XmlArrayItem(ElementName = "I")]
      public List<Rat10Item> Items { get; set; } = new List<Rat10Item>();

      public Rat10Stats() { }
      public Rat10Stats(WCfg cfg, StatsArgs args) : base(cfg, args) { }

      public override string GetReportName(StatsArgs args)
      {
         return "Rat10";
      }

      public override void Initialize(StatsArgs args)
      {
         var IDs = _cfg.DB.ExecIntArrayQuery($"SELECT id FROM RatingList ORDER BY id");
         var svc = _cfg.DSM.Get<IRatingService>();
         foreach (var id in IDs)
         {
            var rl = svc.Get(id);

            var item = new Rat10Item();
            // An id such as 1907 is shown as "19.07": the quotient by 100, a dot, then the
            // remainder padded to two digits.
            item.ID = $"{id / 100}.{id % 100:00}";
            var ritem = item;

            // Only Rated entries count, highest rating first, so index 0 holds the top rating.
            var ratings = rl.Solvers.Items.Where(x => x.Type == ERatingType.Rated).OrderByDescending(x => x.Rating).ToList().ConvertAll(x => x.Rating);

            for (int i = 10; i <= 100; i += 10)
            {
               // Reads indexes 9, 19, up to 99, giving ten values per list; each list must hold at
               // least 100 rated solvers for index 99 to exist.
               ritem.Items.Add(ratings[i - 1]);
            }

            Items.Add(ritem);

         }

         _cfg.DSM.Release<IRatingService>();

         Items = Items.OrderByDescending(x => x.ID).ToList();

         return;
      }
   }

}
