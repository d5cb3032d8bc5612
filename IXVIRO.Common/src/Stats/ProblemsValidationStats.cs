/*
 * Collects a problems report for each rated tournament that has problems entered, into one list
 * that is normalized at the end.
 */
using MMUtil;
using IXVIRO.Common.Problems;
using IXVIRO.Models;
using IXVIRO.Models.Reports;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Services.DB.Tournaments;
using System.Linq;
using System.Xml.Serialization;

namespace IXVIRO.Common.Stats
{
   [XmlRoot("PV")]
   public class ProblemsValidationStats : StatsBase
   {
      public TournamentProblemsReportList TPL { get; set; } = new TournamentProblemsReportList();

      public ProblemsValidationStats() { }

      public ProblemsValidationStats(WCfg cfg, StatsArgs args) : base(cfg, args) { }

      public override string GetReportName(StatsArgs args)
      {
         return "PROBLEMS-VALIDATION-REPORT";
      }

      public override void Initialize(StatsArgs args)
      {
         // Tournaments whose problems are marked as not entered are skipped before any of them is
         // loaded.
         var tinfos = _cfg.Tournaments.Items.Where(x => x.ProblemsEntered != Models.DB.Tournaments.EProblemsEnteredType.NO);
         foreach(var tinfo in tinfos)
         {
            var t = TournamentUtil.Create(_cfg, tinfo.ID);
            if (t.IsRated())
            {
               var xt = new XTournament(t);
               // The category is computed on the wrapper before the report is built from it.
               xt.CalcTourneyCategory(_cfg, false);

               TPL.Items.Add(TournamentProblemsReport.Create(_cfg, xt));
            }
         }

         // Normalize runs once, after all reports are added.
         TPL.Normalize();
      }
   }
}
