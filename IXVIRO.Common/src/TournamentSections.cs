/*
 * Builds the serializable data sections of a tournament report from a tournament and the
 * configuration. TournamentBaseSection.Init copies header-level facts such as staff, filter text,
 * title and display flags. IndividualResultsSection.Init summarizes the tournament, keeps only the
 * rounds the ReportInfo asks for, copies and re-totals each included solver's results, attaches
 * ratings and per-solver display data as SolverInfo entries, and then ranks the copied results.
 * Both Init methods return HeaderMap pairs, each a fixed key with a translated or literal label.
 * The short names in the Xml attributes define the serialized format, so changing them changes the
 * XML the report is written as.
 */
using MMUtil.Translation;
using IXVIRO.Models;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Setting.Colors;
using IXVIRO.Models.Setting.Filters;
using IXVIRO.Models.Setting.PrintSettings;
using IXVIRO.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace IXVIRO.Common
{
    public class TournamentBaseSection
    {
        /// <summary>
        /// Info starts as an empty ReportInfo so a new or deserialized section never holds a null
        /// Info before Init replaces it.
        /// </summary>
        public TournamentBaseSection()
        {
            Info = new ReportInfo();
        }

        [XmlElement(ElementName = "AS")]
        public PersonItem Assistant { get; set; }

        [XmlElement(ElementName = "DR")]
        public PersonItem Director { get; set; }

        /// <summary>
        /// Holds the text form of the tournament's filter, or "*" when there is none.
        /// </summary>
        [XmlElement(ElementName = "FL")]
        public string Filter { get; set; }

        [XmlAttribute(AttributeName = "HC")]
        public bool HideCountry { get; set; }

        [XmlElement(ElementName = "IN")]
        public ReportInfo Info { get; set; }

        [XmlAttribute(AttributeName = "MR")]
        public bool MissingRatings { get; set; }

        [XmlElement(ElementName = "SL")]
        public PersonItem Selector { get; set; }

        [XmlElement(ElementName = "TT")]
        public string Title { get; set; }

        [XmlAttribute(AttributeName = "SF")]
        public bool ShowFIDEID { get; set; }

        [XmlAttribute(AttributeName = "SHL")]
        public bool ShowLocation { get; set; }

        /// <summary>
        /// Fills the section from the tournament. The returned header list is empty unless ratings
        /// are missing, in which case it holds one "MissingRatings" entry.
        /// </summary>
        public List<Models.Reports.HeaderMap> Init(WCfg cfg, ReportInfo info, XTournament xt)
        {
            List<Models.Reports.HeaderMap> list = new List<Models.Reports.HeaderMap>();
            Assistant = PersonItem.From(cfg, xt.AssistantID);
            Director = PersonItem.From(cfg, xt.DirectorID);
            Filter filter = cfg.Settings.TFilters[xt.ID];
            // The cast to object forces a reference null check and bypasses any == operator that
            // Filter may overload.
            Filter = ((object)filter == null) ? "*" : WCfgS.ToString(cfg, filter);
            HideCountry = xt.HideCountry;
            // Info refers to the caller's ReportInfo object, so the name fix on the next line also
            // changes the caller's info.Name.
            Info = info;
            Info.Name = X2XBase.EnsureValidWorksheetName(Info.Name);
            MissingRatings = TournamentUtil.AreRatingsMissing(cfg, xt);

            if (MissingRatings)
                list.Add(new Models.Reports.HeaderMap("MissingRatings", cfg[EM._588]));
            Selector = PersonItem.From(cfg, xt.ProblemsSelectedBy);
            Title = xt.Title(cfg);
            ShowFIDEID = cfg.Settings.ShowFIDEID;
            // Locations are shown only when the setting is on and the tournament actually has more
            // than one location.
            ShowLocation = cfg.Settings.ShowLocations && xt.MultipleLocations;

            return list;
        }

    } //TournamentBaseSection

    /// <summary>
    /// Holds the rounds, per-solver results and solver display data for an individual results
    /// report, trimmed to the rounds that the ReportInfo covers.
    /// </summary>
    public class IndividualResultsSection
    {
        /// <summary>
        /// Collections are created here because Init adds directly to Rounds.Items and
        /// Results.Items instead of replacing them.
        /// </summary>
        public IndividualResultsSection()
        {
            PTagLengths = new List<ProblemTagInfo>();
            Results = new Models.DB.SolverResultNS.SolverResultList();
            Rounds = new Models.DB.Rounds.MRoundInfoList();
            Solvers = new List<SolverInfo>();
        }

        [XmlAttribute(AttributeName = "MP")]
        public int MaxPoints { get; set; }

        [XmlAttribute(AttributeName = "MT")]
        public int MaxTime { get; set; }

        [XmlAttribute(AttributeName = "MRR")]
        public bool MergeRoundResults { get; set; }

        [XmlArray(ElementName = "TI")]
        [XmlArrayItem(ElementName = "P")]
        public List<ProblemTagInfo> PTagLengths { get; set; }

        [XmlElement(ElementName = "RST")]
        public Models.DB.SolverResultNS.SolverResultList Results { get; set; }

        [XmlElement(ElementName = "ROU")]
        public Models.DB.Rounds.MRoundInfoList Rounds { get; set; }

        [XmlAttribute(AttributeName = "SRC")]
        public bool ShowRatingChange { get; set; }

        [XmlArray(ElementName = "SLV")]
        [XmlArrayItem(ElementName = "I")]
        public List<SolverInfo> Solvers { get; set; }

        [XmlAttribute(AttributeName = "TTO")]
        public bool TrackTotalsOnly { get; set; }

        [XmlAttribute(AttributeName = "US")]
        public bool UnofficialSolvers { get; set; }

        public List<Models.Reports.HeaderMap> Init(WCfg cfg, XTournament xt, ReportInfo info)
        {
            xt.Summarize();
            string fmt;
            // The format string is not applied here. It travels in the header list under the
            // "RatingFormat" key, giving two decimals when the setting is on.
            if (cfg.Settings.ShowRatingWithDecimals)
                fmt = "#0.00";
            else
                fmt = "#0";

            XStrManager sm = cfg.XSM;
            // Most labels are translated strings. "Rat. Chg." and "Time" use literal symbols, and
            // "#BestRoundResult" carries a color value as text instead of a label.
            List<Models.Reports.HeaderMap> list = new List<Models.Reports.HeaderMap>()
            {
                new Models.Reports.HeaderMap("Assistant",   sm[EM._245]),
                new Models.Reports.HeaderMap("Cat",         sm[EM._172]),
                new Models.Reports.HeaderMap("Country",     sm[EM._4]),
                new Models.Reports.HeaderMap("ID",          sm[EM._10]),
                new Models.Reports.HeaderMap("Location",    sm[EM._13]),
                new Models.Reports.HeaderMap("MainJudge",   sm[EM._244]),
                new Models.Reports.HeaderMap("Name",        sm[EM._14]),
                new Models.Reports.HeaderMap("Perf. Rat.",  sm[EM._17]),
                new Models.Reports.HeaderMap("Points",      sm[EM._38]),
                new Models.Reports.HeaderMap("ProblemsSelectedBy", sm[EM._436]),
                new Models.Reports.HeaderMap("Rank",        sm[EM._19]),
                new Models.Reports.HeaderMap("Rat. Chg.",   "+/-"),
                new Models.Reports.HeaderMap("Rating",      sm[EM._21]),
                new Models.Reports.HeaderMap("RatingFormat", fmt),
                new Models.Reports.HeaderMap("Round",       sm[EM._23]),
                new Models.Reports.HeaderMap("Time",        "⏱"),
                new Models.Reports.HeaderMap("Title",       sm[EM._27]),
                new Models.Reports.HeaderMap("Total",       sm[EM._37]),
                new Models.Reports.HeaderMap("Unofficial",  sm[EM._146]),
                new Models.Reports.HeaderMap("#BestRoundResult",  cfg.Settings.Colors[ColorIndex.EffortBestRoundResult].ToString())
            };

            MergeRoundResults = cfg.Settings.MergeRoundResults;
            Rounds.PointsPerProblem = xt.Rounds.PointsPerProblem;
            // AfterRound counts from 1. In single-round mode only that round is kept, so
            // AfterRound 3 reads Items[2] and must therefore be at least 1. Otherwise the first
            // AfterRound rounds are kept, so 3 keeps rounds 1 to 3.
            if(info.SingleRoundResult)
            {
                Rounds.Items.Add(xt.Rounds.Items[info.AfterRound - 1]);
            }
            else
            {
                Rounds.Items.AddRange(xt.Rounds.Items.Take(info.AfterRound));
            }
            // These maxima come from the section's own Rounds, which now holds only the selected
            // rounds. The cast truncates MaxPoints to a whole number.
            MaxPoints = (int) Rounds.MaxPoints;
            MaxTime = Rounds.MaxTime;

            // Adds one entry per problem of each selected round, numbered consecutively from the
            // round's FirstProblemID. A round starting at 7 with 3 problems gives IDs 7, 8 and 9,
            // each with the length of its stipulation text.
            PTagLengths = new List<ProblemTagInfo>();
            foreach(Models.DB.Rounds.MRoundInfo ri in Rounds.Items)
            {
                for(int k = 0; k < ri.NumberOfProblems; k++)
                {
                    PTagLengths.Add(new ProblemTagInfo 
                    {
                        ID = ri.FirstProblemID + k,
                        Length = ri[k].Stipulation.Length,
                        Alias = CO.ProblemIdStr(ri.FirstProblemID + k, xt.GetPrintSettings(cfg).ProblemIDType)
                    });
                }
            }

            // A rating change is shown only for a cumulative report of a rated tournament that has
            // a positive coefficient and is not purely theoretical.
            ShowRatingChange = !info.SingleRoundResult 
                        && xt.ProblemsType != EProblemsType.OnlyTheoretical 
                        && !xt.Unrated 
                        && xt.Coefficient > 0;
            TrackTotalsOnly = xt.TrackTotalsOnly;

            // Set the ratings the solvers will have on the date of the latest round
            Models.RatingEngines.Items.RatingItemList ritl = null;
            // When the tournament is not rated, ritl stays null. Each result then gets PerfRating
            // Single.MinValue and a null RatingChange.
            if (xt.IsRated(false))
            {
                ritl = cfg.DSM.Get<Services.RatingCalculations.IRatingCalculationService>()
                    .CalculateRating(xt, info.AfterRound);
                // Every service taken from cfg.DSM with Get is handed back with Release once it is
                // no longer needed.
                cfg.DSM.Release<Services.RatingCalculations.IRatingCalculationService>();
            }

            // Collects the IDs with the same filter that the loop below uses, so that all ratings
            // at the tournament start date are fetched in one call.
            List<string> idList = xt.IndividualResults.Items
                .Where(x => SolverUtil.IncludeOnTheReport(cfg, x, info, xt))
                .ToList()
                .ConvertAll(x => x.SolverID);
            Models.DB.Ratings.SolverRatingList srl = cfg.DSM.Get<Services.DB.SolverRatings.ISolverRatingService>()
                .Get(xt.StartDate, idList);
            cfg.DSM.Release<Services.DB.SolverRatings.ISolverRatingService>();

            Services.DB.Solvers.ISolverService ss = cfg.DSM.Get<Services.DB.Solvers.ISolverService>();
            // The inclusion filter runs again here. Results that are not visible are skipped
            // afterwards, even though their ratings were already fetched.
            foreach(Models.DB.SolverResultNS.SolverResult result in xt.IndividualResults.Items
                .Where(x => SolverUtil.IncludeOnTheReport(cfg, x, info, xt)))
            {
                if (!result.Visible) continue;

                // Becomes true once any included, visible result is unofficial and is never reset
                // within Init.
                if (result.Unofficial)
                    UnofficialSolvers = true;
                Models.RatingEngines.Items.RatingItem ri = ritl?[result.SolverID];
                Models.DB.SolverResultNS.SolverResult @select = new Models.DB.SolverResultNS.SolverResult()
                {
                    Checked = result.Checked,
                    SolverID = result.SolverID,
                    PerfRating = ri?.PerfRat ?? Single.MinValue,
                    RatingChange = ri?.ChOfRat ?? null,
                    Unofficial = result.Unofficial,
                    Total = result.Total
                };
                // SR may be null when no rating was found for the solver, and the rating block
                // below checks for that.
                @select.S = ss.Get3(@select.SolverID);
                @select.SR = srl[@select.SolverID];
                // When only totals are tracked, the copied Total is kept as is. Otherwise the
                // round results are trimmed like the rounds and points and time are recomputed
                // from them, with points rounded to two decimals (7.4567 becomes 7.46).
                if (!xt.TrackTotalsOnly)
                {
                    if (info.SingleRoundResult)
                        @select.RoundResults.Items.Add(result.RoundResults.Items[info.AfterRound - 1]);
                    else
                        @select.RoundResults.Items.AddRange(result.RoundResults.Items.Take(info.AfterRound));
                    @select.Total.Points = (float)Math.Round(@select.RoundResults.GetPoints(xt.Rounds), 2);
                    @select.Total.Time = @select.RoundResults.Items.Sum(x => x.Time);
                }
                Results.Items.Add(@select);

                string loc = "-";
                // The location stays "-" when LocationID is -1 or 1000, when the tournament has a
                // single location, or when no local tournament matches the ID.
                if (result.LocationID != -1 && result.LocationID != 1000)
                    if (xt.MultipleLocations && xt.LocalTournaments.Items.Exists(x => x.LocationID == result.LocationID))
                        loc = LocalTournamentUtil.Location(cfg, xt.LocalTournaments[result.LocationID]).Name;

                Models.DB.Solvers.Solver s = ss.Get(result.SolverID);
                // The country is taken from the solver's country history at the tournament start
                // date and is shown as "FID" when it is one of the tournament's FIDE countries.
                string country = s.CountryHist[xt.StartDate];
                if (xt.GetFideCountries().Contains(country))
                    country = "FID";

                // The formatted name uses the start date, while the name suffix and title use the
                // end date.
                SolverInfo si = new SolverInfo()
                {
                    ID = result.SolverID,
                    ConfigName = SolverUtil.FormattedName(cfg.Settings, result.S, xt.StartDate),
                    NameSufix = result.S.NameSufix(xt.EndDate),
                    Country = country,
                    Location = loc,
                    Title = SolverUtil.TitleStr(s, false, xt.EndDate)
                };
                // Rating fields are filled only for a rating record that exists and is not
                // Unrated. Otherwise they keep their default values.
                if (@select.SR != null && @select.SR.Type != ERatingType.Unrated)
                {
                    si.RatingType = @select.SR.Type;
                    si.Rating = @select.SR.Rating;
                    si.RatingRank = @select.SR.Rank;
                }
                Solvers.Add(si);
            } // foreach
            cfg.DSM.Release<Services.DB.Solvers.ISolverService>();

            // Ranking runs only after every included result has been added.
            Results.RankResults(xt.Rounds);

            return list;
        } // Init

    } //IndividualResultsSection

    /// <summary>
    /// Display data for one solver row. Init adds one entry for each visible, included result.
    /// </summary>
    public class SolverInfo
    {
        /// <summary>
        /// FIDEID starts empty because IndividualResultsSection.Init never sets it.
        /// </summary>
        public SolverInfo()
        {
            FIDEID = String.Empty;
        }

        [XmlAttribute]
        public string ID { get; set; }

        [XmlAttribute(AttributeName = "CN")]
        public string ConfigName { get; set; }

        [XmlAttribute(AttributeName = "CO")]
        public string Country { get; set; }

        [XmlAttribute(AttributeName = "IN")]
        public bool IsNew { get; set; }

        [XmlAttribute(AttributeName = "FI")]
        public string FIDEID { get; set; }

        [XmlAttribute(AttributeName = "LO")]
        public string Location { get; set; }

        [XmlAttribute(AttributeName = "NS")]
        public string NameSufix { get; set; }

        [XmlAttribute(AttributeName = "PN")]
        public string PhotoName { get; set; }

        [XmlAttribute(AttributeName = "RA")]
        public float Rating { get; set; }

        [XmlAttribute(AttributeName = "RR")]
        public int RatingRank { get; set; }

        [XmlAttribute(AttributeName = "RT")]
        public ERatingType RatingType { get; set; }

        [XmlAttribute(AttributeName = "TI")]
        public string Title { get; set; }

        /// <summary>
        /// Not serialized. Formats Rating with two decimals in the current culture and adds a type
        /// suffix, so a Historical rating of 2345.5 becomes "2345.50 h". Any type other than the
        /// three listed gives "-".
        /// </summary>
        [XmlIgnore]
        public string RatingStr
        {
            get
            {
                string ss;
                switch (RatingType)
                {
                    case ERatingType.Historical:
                        ss = Rating.ToString("0.00") + " h";
                        break;
                    case ERatingType.MedianNA:
                        ss = Rating.ToString("0.00") + " na";
                        break;
                    case ERatingType.Normal:
                        ss = Rating.ToString("0.00");
                        break;
                    default:
                        ss = "-";
                        break;
                }
                return ss;
            }
        }
    }
}
