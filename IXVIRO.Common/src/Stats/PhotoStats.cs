/*
 * Builds a per-country report on how complete solver profiles are: birthday, photo, original name,
 * FIDE number and email. Initialize loads the country's solvers from the solver service into
 * Items, sorted by name. It then either narrows Items to those missing a birthday or photo, or
 * fills StatsItems with one total/missing row per field. The "-" and "UNKNWN" markers set while
 * building each item are what the later counts test, so both steps must agree on them.
 * GetReportName and Initialize both expect a PhotoArgs.
 */
using System.Collections.Generic;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Reports;
using MMUtil;
using MMUtil.Translation;
using IXVIRO.Models.Stats.Photos;
using System.Linq;
using System.Xml.Serialization;
using MMProblem;

namespace IXVIRO.Common.Stats
{
   [XmlRoot("PS")]
   public class PhotoStats : StatsBase
   {
      [XmlArray(ElementName = "L"), XmlArrayItem(ElementName = "I")]
      public List<PhotoItem> Items { get; set; } = new List<PhotoItem>();
      [XmlArray(ElementName = "SI"), XmlArrayItem(ElementName = "I")]
      public List<StatsItem> StatsItems { get; set; } = new List<StatsItem>();

      public PhotoStats() { }

      public PhotoStats(WCfg cfg, StatsArgs args) : base(cfg, args) { }

      [XmlAttribute(AttributeName = "SS")]
      public bool ShowStats { get; set; }
      [XmlAttribute(AttributeName = "SP")]
      public bool ShowPhotos { get; set; }

      public override string GetReportName(StatsArgs args)
      {
         // The cast throws if args is not a PhotoArgs; the same country value also selects the
         // solvers in Initialize.
         var psargs = (PhotoArgs)args;

         return $"PhotoStats-{psargs.Country}";
      }

      public override void Initialize(StatsArgs args)
      {
         Headers = new List<HeaderMap>(new[]
         {
            new HeaderMap($"BDay", args.RM[EM.Birthday]),
            new HeaderMap($"Category", args.RM[EM.Category]),
            new HeaderMap($"Email", args.RM[EM.Email]),
            new HeaderMap($"ID", args.RM[EM.ID]),
            new HeaderMap($"Name", args.RM[EM.Fullname]),
            new HeaderMap($"OriginalName", args.RM[EM.OriginalName]),
            new HeaderMap($"Photo", args.RM[EM.Photo]),
            new HeaderMap($"Title", args.RM[EM.Title]),
            new HeaderMap($"Total", args.RM[EM.Total]),
         });

         var margs = (PhotoArgs)args;

         ShowPhotos = _cfg.Settings.ShowPhotos;

         var svc = _cfg.DSM.Get<IXVIRO.Services.DB.Solvers.ISolverService>();
         // The list query gives summary items only; each solver that matches the country is then
         // loaded in full by ID below.
         var solvers = svc.Get3(null, true).Items.Where(x => x.Country == margs.Country);

         foreach (var solver in solvers)
         {
            var s = svc.Get(solver.ID);
            // The year-only reduction is applied to the clone, not to s.Birthdate itself, and only
            // when Level is below 1.
            var bday = (WDate)s.Birthdate.Clone();
            if (args.Level < 1)
            {
               bday.ConvertToYearOnly();
            }

            // Missing or hidden values become "-" so the stats rows can count them; the birthday
            // is kept only in Competition mode.
            var item = new PhotoItem
            {
               BDay = _cfg.Mode == Models.Enums.EMode.Competition ? bday : new WDate(),
               Email = _cfg.Settings.ShowEmail ? string.IsNullOrWhiteSpace(s.Email) ? "-" : s.Email : "-",
               ID = s.ID,
               Name = s.Name,
               OriginalName = s.OName ?? "-",
               PhotoName = SolverUtil.GetSolverPhotoName(s, _cfg.PhotosDir, System.DateTime.MaxValue),
               Title = SolverUtil.TitleStr(s),
               FIDEID = s.FIDEID ?? "-",
               Deceased = s.Deceased
            };
            Items.Add(item);
         }

         _cfg.DSM.Release<IXVIRO.Services.DB.Solvers.ISolverService>();
         Items = Items.OrderBy(x => x.Name).ToList();
         // Stats rows are shown only at Level 2 or above and never in missing-only mode, so Level
         // 1 gives full dates but no stats.
         ShowStats = !_cfg.Settings.MissingBDaysAndPhotos && args.Level > 1;

         if (_cfg.Settings.MissingBDaysAndPhotos)
         {
            Items = Items.Where(x => x.BDay.IsMissing || x.PhotoName == "UNKNWN").ToList();
         }
         else
         {
            StatsItems.Add(new StatsItem
            {
               Category = args.RM[EM.Birthday],
               Total = Items.Count,
               Missing = Items.Count(x => x.BDay.IsMissing)
            });
            StatsItems.Add(new StatsItem
            {
               Category = args.RM[EM.Photos],
               Total = Items.Count,
               Missing = Items.Where(x => x.PhotoName == "UNKNWN").ToList().Count
            });
            StatsItems.Add(new StatsItem
            {
               Category = args.RM[EM.OriginalName],
               Total = Items.Count,
               Missing = Items.Count(x => x.OriginalName == "-")
            });
            // FIDE coverage counts living solvers only, in both columns: 10 items with 2 deceased
            // and 3 living without an ID give Total 8, Missing 3.
            StatsItems.Add(new StatsItem
            {
               Category = "FIDE#",
               Total = Items.Count(x => !x.Deceased),
               Missing = Items.Where(x => !x.Deceased).Count(x => x.FIDEID == "-")
            });
            // When ShowEmail is off every Email is "-", so Missing equals Total here.
            StatsItems.Add(new StatsItem
            {
               Category = args.RM[EM.Email],
               Total = Items.Count,
               Missing = Items.Count(x => x.Email == "-")
            });
         }
      }
   }
}
