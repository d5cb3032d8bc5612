/*
 * Builds the serializable WSI report that lists a league's WSC info entries as rows with resolved
 * country, place, category and tournament ID. WscInfoReport.Initialize builds one league standings
 * report up front. It then walks the info list, skips entries waiting for review, looks up each
 * entry's category in that report and hands the entry to WscInfoRow.From. From resolves names
 * through the country and location services. Both classes use short XML names, so the serialized
 * document stays compact.
 */
#region Using Directives

using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using IXVIRO.Models;
using IXVIRO.Models.DB.Leagues.LeagueNS;
using IXVIRO.Models.DB.Leagues.LeagueDetailsNS;
using IXVIRO.Models.DB.WscInfos;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Helpers.Documents;
using IXVIRO.Models.Reports.Leagues;

using IXVIRO.Services.DB.LeagueDetails;
using IXVIRO.Services.DB.Locations;
using IXVIRO.Services.DB.Countries;

using System.Linq;
using IXVIRO.Models.DB.Leagues;
using IXVIRO.Models.Results;
using IXVIRO.Services;

#endregion

namespace IXVIRO.Common.Reports.WscInfos
{
    public class WscInfoRow
    {
        #region Public Properties

        [XmlAttribute(AttributeName = "CD")]
        public string Code { get; set; }

        [XmlAttribute(AttributeName = "DT")]
        public string Date { get; set; }

        [XmlAttribute(AttributeName = "CO")]
        public string Country { get; set; }

        [XmlAttribute(AttributeName = "CF")]
        public string CountryFlag { get; set; }

        [XmlAttribute(AttributeName = "SQ")]
        public bool SquaredFlag { get; set; }

        [XmlAttribute(AttributeName = "PL")]
        public string Place { get; set; }

        [XmlAttribute(AttributeName = "EV")]
        public string Event { get; set; }

        [XmlAttribute(AttributeName = "TP")]
        public string Type { get; set; }

        [XmlAttribute(AttributeName = "CT")]
        public string Categoery { get; set; }

        [XmlAttribute(AttributeName = "TI")]
        public string TournamentID { get; set; }

        [XmlElement(ElementName = "DC")]
        public DocumentList Documents { get; set; }

        [XmlAttribute(AttributeName = "CN")]
        public bool Cancelled { get; set; }
        [XmlAttribute(AttributeName = "PS")]
        public bool Postponed { get; set; }

        #endregion

        #region Constructors

        public WscInfoRow() { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Fills Country and CountryFlag in two stages. First they come from OrganizerCountry when
        /// it is not "?". Then, unless LocationId is 1168, they come from the location's own
        /// country, which overrides the organizer values. With OrganizerCountry "?" and LocationId
        /// 1168, the row keeps Country "?" and CountryFlag "-", and Place is the free-text
        /// LocationComment.
        /// </summary>
        public static WscInfoRow From(WCfg cfg, WscInfo wscInfo, string cycleDir, int category)
        {
            string countryFlag = "-";
            var countryService = cfg.DSM.Get<ICountryService>();
            var country = "?";
            if (wscInfo.OrganizerCountry != "?")
            {
                country = countryService.Get(wscInfo.OrganizerCountry).Name;
                countryFlag = wscInfo.OrganizerCountry;
            }

            string place;
            if (wscInfo.LocationId == 1168)
                place = wscInfo.LocationComment;
            else
            {
                var wscPlace = cfg.DSM.Get<ILocationService>().Get(wscInfo.LocationId);
                // The location service is released as soon as its single lookup is done. The
                // country service is still needed for the location's country below, so it is
                // released only after both branches.
                cfg.DSM.Release<ILocationService>();
                place = wscPlace.Name;

                var location = countryService.Get(wscPlace.CountryID);
                country = location.Name;
                countryFlag = location.Symbol;
            }

            cfg.DSM.Release<ICountryService>();

            // A category of 0 means no tournament was matched and becomes "-"; any other value
            // becomes its digits, so 3 gives "3". A blank or whitespace TournamentId likewise
            // becomes "-".
            return new()
            {
                Code = wscInfo.Code,
                Date = wscInfo.DisplayDate,
                Country = country,
                CountryFlag = countryFlag,
                SquaredFlag = CO.sSquaredFlags.Contains(wscInfo.OrganizerCountry),
                Place = place,
                Event = wscInfo.DisplayEvent,
                Type = wscInfo.DisplayType,
                Documents = wscInfo.Documents,
                Categoery = category == 0 ? "-" : category.ToString(),
                TournamentID = string.IsNullOrWhiteSpace(wscInfo.TournamentId) ? "-" : wscInfo.TournamentId,
                Cancelled = wscInfo.Cancelled,
                Postponed = wscInfo.Postponed
            };
        }

        #endregion
    }

    [XmlRoot("WSI")]
    public class WscInfoReport
    {
        #region Public Properties

        [XmlAttribute(AttributeName = "SP")]
        public string SolvingPortal { get; set; }

        [XmlAttribute(AttributeName = "LR")]
        public bool LocalReport { get; set; }

        [XmlAttribute(AttributeName = "RTD")]
        //Relative Root Tournament Directory
        public string RootTourneyDir { get; set; }

        [XmlAttribute(AttributeName = "RID")]
        //Relative Root Images Directory
        public string RootImagesDir { get; set; }

        [XmlAttribute(AttributeName = "Y1")]
        public int Year1 { get; set; }

        [XmlAttribute(AttributeName = "Y2")]
        public int Year2 { get; set; }

        [XmlArray(ElementName = "R")]
        [XmlArrayItem(ElementName = "I")]
        public List<WscInfoRow> Rows { get; set; }

        [XmlAttribute(AttributeName = "DF")]
        public string DirectorsFinalized { get; set; }

        [XmlAttribute(AttributeName = "FR")]
        public bool FinalReport { get; set; }

        [XmlAttribute(AttributeName = "SR")]
        public string StandingsReport { get; set; }

        [XmlElement(ElementName = "DR")]
        public string Director { get; set; }

        [XmlElement(ElementName = "DE")]
        public string DirectorEmail { get; set; }

        [XmlElement(ElementName = "AS")]
        public string Assistants { get; set; }

		#endregion

        #region Constructors

        /// <summary>
        /// StandingsReport defaults to "-" and FinalReport to false, and Initialize leaves both as
        /// they are.
        /// </summary>
        public WscInfoReport()
        {
            Rows = new();
            StandingsReport = "-";
            FinalReport = false;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Rows is recreated, so calling Initialize again replaces the rows rather than appending
        /// to them. Year1 and Year2 come from the league's start and end dates, so a league running
        /// into the next year gives years one apart.
        /// </summary>
        public void Initialize(WCfg cfg, League league, WscInfoList wscInfos)
        {
            Year1 = league.StartDate.Year;
            Year2 = league.EndDate.Year;
            Rows = new();

            string cycleDir = Path.Combine(cfg.Settings.LocalWscDirectory, league.YearAlias);

            var ldss = cfg.DSM.Get<ILeagueDetailsService>();

            CreateLeagueStandingsReportDto request = new()
            {
                LeagueID = league.ID,
                ReportVersion = cfg.Settings.ReportVersion,
            };

            // The standings report is built once per call and reused for every entry. The league
            // details service is released before the row loop starts.
            LeagueStandingsReportDto report = ldss.CreateLeagueStandingsReport(request);

            cfg.DSM.Release<ILeagueDetailsService>();

            foreach (var wscInfo in wscInfos.Items)
            {
                // Entries still waiting for review get no row at all.
                if (wscInfo.Status == WscInfoStatus.WaitingForReview)
                    continue;

                int category = 0;
                // First throws if the report has no tourney with this ID, so every non-blank
                // TournamentId must appear in the league's standings report. Entries without an ID
                // keep category 0.
                if (!string.IsNullOrWhiteSpace(wscInfo.TournamentId))
                    category = report.Tourneys.First(x => x.ID == wscInfo.TournamentId).Category;

                Rows.Add(WscInfoRow.From(cfg, wscInfo, cycleDir, category));
            }
        }

        #endregion
    }
}
