/*
 * Produces a per-year tournament statistics report. Initialize sets localized column headers and
 * status colors, clones the configured tournament list and formats director and assistant names.
 * It then keeps only tournaments ending in the requested year and fills each one's category and
 * winners from a freshly built tournament object. Both methods cast args to TournamentsArgs, so
 * that is the type they need.
 */
#region Using Directives

using System.Linq;
using System.Xml.Serialization;

using MMProblem.Data;

using MMUtil.Translation;

using StringsManager;

using IXVIRO.Common;
using IXVIRO.Common.Charts;
using IXVIRO.Models;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Stats.Tourneys;

using IXVIRO.Services.DB.LogFiles;
using IXVIRO.Services.DB.Tournaments;

using IXVIRO.Util;

#endregion

namespace IXVIRO.Common.Stats
{
    [XmlRoot("TS")]
    public class TournamentsStats : StatsBase
    {
        #region Public Properties

        [XmlElement(ElementName = "T")]
        public TournamentInfoList Tournaments { get; set; }

        #endregion

        #region Constructors

        public TournamentsStats() : base() { }

        public TournamentsStats(WCfg cfg, StatsArgs args) : base(cfg, args) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// For Year 2023 the name is "TournamentsStats-2023", so each year gets its own report.
        /// </summary>
        public override string GetReportName(StatsArgs args)
        {
            TournamentsArgs targs = (TournamentsArgs)args;

            return $"TournamentsStats-{targs.Year}";
        }

        public override void Initialize(StatsArgs args)
        {
            // The first fourteen entries pair a key with a text from args.RM. The last four pair a
            // status key with a color turned into hex by WUtil.Color2Hex.
            Headers = new()
            {
                new("Assistant", args.RM[EM.Assistant]),
                new("Cat", args.RM[EM.Category]),
                new("Coeff", args.RM[EM.Coef]),
                new("Country", args.RM[EM.Country]),
                new("Date", args.RM[EM.Date]),
                new("Director", args.RM[EM.Director]),
                new("League", args.RM[EM.League]),
                new("Location", args.RM[EM.Location]),
                new("Name", args.RM[EM.Name]),
                new("ProblemsSelectedBy", args.RM[EM.ProblemsSelectionExpert]),
                new("Tag", args.RM[EM.Tag]),
                new("Top10", args.RM[EM.CoefficientHistory]),
                new("Tournaments", args.RM[EM.Tournaments]),
                new("Winner", args.RM[EM.Winner]),
                new("MissingProblems", WUtil.Color2Hex(WC.kIXVIRO_MissingProblems)),
                new("MissingSomeProblems", WUtil.Color2Hex(WC.kIXVIRO_MissingSomeProblems)),
                new("MissingSolutions", WUtil.Color2Hex(WC.kIXVIRO_MissingSolutions)),
                new("MissingSomeSolutions", WUtil.Color2Hex(WC.kIXVIRO_MissingSomeSolutions)),
            };

            Tournaments = (TournamentInfoList)_cfg.Tournaments.Clone();
            foreach (var t in Tournaments.Items)
            {
                // Names are formatted on every cloned tournament before the year filter, so items
                // dropped below are formatted too.
                t.Director = WU.FormattedName(_cfg, t.Director);
                t.Assistant = WU.FormattedName(_cfg, t.Assistant);
            }

            TournamentsArgs tArgs = (TournamentsArgs)args;

            // The filter uses the end date, so a tournament that starts in one year and ends in
            // the next belongs to the later year's report.
            Tournaments.Items = Tournaments.Items.Where(x => x.EndDate.Year == tArgs.Year).ToList();

            foreach (var item in Tournaments.Items)
            {
                XTournament at = new(TournamentUtil.Create(_cfg, item.ID));

                // The category is calculated with the flag false before it is read. Only
                // tournaments whose LeagueStr contains "WSC" get WscCategory; all others get -1.
                at.CalcTourneyCategory(_cfg, false);

                item.Category = at.LeagueStr.Contains("WSC") ? at.WscCategory : -1;
                item.Winners = at.Winners(_cfg);
            }
        }

        #endregion
    }
}
