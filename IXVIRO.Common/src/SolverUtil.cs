/*
 * Static helpers for solver records. They build category codes, title strings and display names,
 * decide which results appear on a report, and create new solver IDs from name letters plus a
 * serial number. They also resolve the date of a solver's highest rating, write and load photos,
 * find likely duplicate solvers by Levenshtein name distance, collect norms and filter solver
 * lists. Overloads that take a WCfg and an ID load the record and then delegate to the overload
 * that takes the record itself. Each service taken from cfg.DSM with Get<T>() is handed back with
 * Release<T>() once the needed data has been read.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using MMUtil;
using IXVIRO.Common.Stats;
using IXVIRO.Common.Rules;
using IXVIRO.Common.Properties;
using IXVIRO.Models;
using IXVIRO.Models.ConfigData.Categories;
using IXVIRO.Models.ConfigData.Dups;
using IXVIRO.Models.DB.Ratings;
using IXVIRO.Models.DB.SolverResultNS;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.Titles.ManNorms;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Enums.F;
using IXVIRO.Models.Filters.F;
using IXVIRO.Models.Helpers;
using IXVIRO.Models.Levensthein;
using IXVIRO.Models.RatingEngines.Norms;
using IXVIRO.Models.Setting.Filters;
using IXVIRO.Models.Setting.USerSettings;
using IXVIRO.Models.Statsx.H2H;
using IXVIRO.Services;
using IXVIRO.Services.DB.ExlcludeDuplicates;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Util;
using WCfg = IXVIRO.Models.WCfg;

namespace IXVIRO.Common
{
	public static class SolverUtil
    {
        /// <summary>
        /// Builds a short code from gender and age on the given date: "w" for women, then "j" or
        /// "s". For example, a junior woman gives "wj", a senior man gives "s", and a man who is
        /// neither gives an empty string.
        /// </summary>
        public static string GetCategory(Solver solver, DateTime onDate)
        {
            string category = string.Empty;
            if (solver.Gender == EGender.Women)
                category += "w";
            // Junior is tested first, so "s" is added only when the solver is not junior on that
            // date; the code never holds both letters.
            if (solver.IsJunior(onDate))
                category += "j";
            else if (solver.IsSenior(onDate))
                category += "s";
            return category;
        }

        public static string TitleStr(Solver s, bool showDash = false, DateTime? dt = null)
        {
            // With no date, DateTime.MaxValue is used, so titles up to any date are counted.
            DateTime maxDt = dt ?? DateTime.MaxValue;
            string titleStr = s.Titles.GetTitleStr(maxDt, s.Gender);
            // The dash replaces only an empty title string; with showDash false, an untitled
            // solver gives an empty string.
            if (showDash && titleStr == string.Empty)
                titleStr = "-";
            return titleStr;
        }

        /// <summary>
        /// Decides whether one result row belongs on a report of the given type. Simple reports
        /// accept every row before any solver is loaded. Country checks compare the solver's
        /// country as of the tournament end date (CountryHist[tourney.EndDate]) with the country of
        /// the tournament's location. Report types not handled in the switch fall through to true.
        /// </summary>
        public static bool IncludeOnTheReport(WCfg cfg, SolverResult sr, ReportInfo info, XTournament tourney)
        {
            EReportType type = info.Type;
            //1. Basic reports are fine always
            if (type == EReportType.Simple)
                return true;

            // The service is released right after the lookup; the returned Solver is still used
            // after the release.
            Solver s = cfg.DSM.Get<ISolverService>().Get(sr.SolverID);
            cfg.DSM.Release<ISolverService>();

            // cfg.Locations is indexed by tourney.LocationID, so the location must already be in
            // the configuration.
            string tourneyCountryID = cfg.Locations[tourney.LocationID].CountryID;

            switch (type)
            {
                case EReportType.Categorized:
                    // For categorized reports, AddParams holds an XML-serialized CategoryItem. It
                    // is deserialized again on every call, and the category then decides
                    // inclusion.
                    CategoryItem ci = WXmlSerialization.CreateFromXmlString<CategoryItem>(info.AddParams);
                    return ci.IncludeOnReport(sr, s, tourney);

                case EReportType.Foreign:
                    return s.CountryHist[tourney.EndDate] != tourneyCountryID;
                case EReportType.National:
                    return s.CountryHist[tourney.EndDate] == tourneyCountryID;
                case EReportType.Junior:
                    return s.IsJunior(tourney.EndDate);
                case EReportType.JuniorForein:
                    // Junior and senior variants join the age test with the same country
                    // comparison used by the Foreign and National cases.
                    return s.IsJunior(tourney.EndDate) && s.CountryHist[tourney.EndDate] != tourneyCountryID;
                case EReportType.JuniorNational:
                    return s.IsJunior(tourney.EndDate) && s.CountryHist[tourney.EndDate] == tourneyCountryID;
                case EReportType.Senior:
                    return s.IsSenior(tourney.EndDate);
                case EReportType.SeniorForeign:
                    return s.IsSenior(tourney.EndDate) && s.CountryHist[tourney.EndDate] != tourneyCountryID;
                case EReportType.SeniorNational:
                    return s.IsSenior(tourney.EndDate) && s.CountryHist[tourney.EndDate] == tourneyCountryID;
                case EReportType.Women:
                    // The women cases test IsWomen only and take no date, unlike the age cases.
                    return s.IsWomen;
                case EReportType.WomenForeign:
                    return s.IsWomen && s.CountryHist[tourney.EndDate] != tourneyCountryID;
                case EReportType.WomenNational:
                    return s.IsWomen && s.CountryHist[tourney.EndDate] == tourneyCountryID;
            }
            //Default
            return true;
        }

        /// <summary>
        /// Returns new Solver ID in format: LL#11FN, where L-lastNameFirstTwoLetteredUpper, #-serialNumber,FN - firstNameFirstTwoLetteredUpper, 
        /// If NameForID is missing in lastname-firstname format, firstname will be set to lastname.
        /// </summary>
        public static string GetNewSolverID(WCfg cfg, string fullName)
        {
            // The full name is split at the comma into last and first name. The overload with cfg
            // then makes a missing first name equal to the last name and searches for a free
            // serial number.
            string lastName, firstName;
            WU.SplitNameByComma(fullName, out lastName, out firstName);

            return GetNewSolverID(cfg, lastName, firstName);
        }

        /// <summary>
        /// Maps a highest-rating tournament ID to a date and a description. An empty ID gives
        /// DateTime.MinValue with a fixed text. An ID with a dot is read as year.month for an
        /// initial rating, for example "2016.03" gives 1 March 2016. Any other ID is looked up in
        /// cfg.Tournaments, and its end date and name are returned.
        /// </summary>
        public static WDate GetHighestRatingDate(WCfg cfg, string tid, out string description)
        {
            WDate hrDate;

            if (string.IsNullOrWhiteSpace(tid))
            {
                description = "Before 01.10.2015";
                hrDate = new WDate(DateTime.MinValue);
                return hrDate;
            }

            if (tid.Contains("."))
            {
                description = $"Initial rating";
                // The month is taken from character 5 onward and the year from the first four
                // characters; text that is not numeric makes Int32.Parse throw.
                int month = Int32.Parse(tid.Substring(5));
                hrDate = new WDate(new DateTime(Int32.Parse(tid.Substring(0, 4)), month, 1));
            }
            else
            {
                // The indexer lookup needs the tournament ID to exist in cfg.Tournaments.
                TournamentInfo ti = cfg.Tournaments[tid];
                description = ti.Name;
                hrDate = new WDate(ti.EndDate);
            }
            return hrDate;
        }
        /// <summary>
        /// For a solver without a highest rating, this returns a default WDate together with "Not a
        /// rated solver."; otherwise it delegates to the string overload.
        /// </summary>
        public static WDate GetHighestRatingDate(WCfg cfg, SolverRating sr, out string description)
        {
            WDate hrDate = new WDate();
            description = "Not a rated solver.";
            if (sr.HighestRating.HasValue)
                hrDate = GetHighestRatingDate(cfg, sr.HighestRatingTournamentID, out description);
            return hrDate;
        }

        /// <summary>
        /// Builds an ID without checking whether it is already used, so the serial part is always
        /// "00"; for example "Smith", "John" gives "SM00JO".
        /// </summary>
        public static string GetNewSolverID(string lastName, string firstName)
        {
            // A null last name throws; an empty or blank first name falls back to the last name.
            if (lastName == null)
                throw new InvalidProgramException($"[EX-A1AF41F5] Unexpected!");
            if (string.IsNullOrWhiteSpace(firstName))
                firstName = lastName;
            string lastTwo = GetFirstTwoLettersFromName(lastName);
            string firstTwo = GetFirstTwoLettersFromName(firstName);
            return lastTwo + "00" + firstTwo;
        }

        /// <summary>
        /// Builds the first free ID by counting the serial up from 01. For "Smith", "John" it tries
        /// "SM01JO", then "SM02JO" and so on until sService.Exists returns false.
        /// </summary>
        public static string GetNewSolverID(WCfg cfg, string lastName, string firstName)
        {
            if (lastName == null)
                throw new InvalidProgramException($"[EX-3120E3C8] Unexpected!");
            if (string.IsNullOrWhiteSpace(firstName))
                firstName = lastName;
            //Get first two letters from lastName
            string lastTwo = GetFirstTwoLettersFromName(lastName);
            string firstTwo = GetFirstTwoLettersFromName(firstName);
            int i = 0;
            string sVI;
            // The service is held for the whole search loop and released only after a free ID is
            // found.
            ISolverService sService = cfg.DSM.Get<ISolverService>();
            do
            {
                i++;
                // The "00" format pads to two digits; after 99 the number widens to three digits,
                // which makes the ID longer.
                sVI = lastTwo + i.ToString("00") + firstTwo;
            }
            while (sService.Exists(sVI));
            cfg.DSM.Release<ISolverService>(); ;
            return sVI;
        }

        /// <summary>
        /// Keeps only the characters for which char.IsLetter is true, which includes non-Latin
        /// letters, and returns the first two in upper case. For example "O'Neil" gives "ONEIL" and
        /// then "ON".
        /// </summary>
        public static string GetFirstTwoLettersFromName(string name)
        {
            string first = string.Empty;
            for (int i = 0; i < name.Length; i++)
            {
                if (char.IsLetter(name[i]))
                    first += name[i];
            }
            // A single letter is doubled, so "X" gives "XX". A name with no letters at all leaves
            // first empty, and first[0] then throws.
            if (first.Length < 2)
                first = first + first[0];
            if (first.Length == 1)
                first = first + first;
            return first.Substring(0, 2).ToUpper();
        }

        /// <summary>
        /// Picks the name shown on rating lists. The original name OName is used when it has only
        /// Latin characters. A non-Latin OName is used only for solvers whose country on that date
        /// is SRB, after Serbian Cyrillic is converted to Latin; otherwise Name is kept. Solvers
        /// deceased by onDate get " +" appended.
        /// </summary>
        public static string GetRatingListName(Solver s, DateTime onDate)
        {
            string name = s.Name;
            if (!string.IsNullOrWhiteSpace(s.OName))
            {
                if (!MDU.ContainsNonLatinChars(s.OName))
                    name = s.OName;
                else if (s.CountryHist[onDate] == "SRB")
                    name = MDU.SrbCyr2Lat(s.OName);
            }
            if (s.DeceasedOnDate(onDate))
                name += " +";
            return name;
        }

        /// <summary>
        /// Loads the solver, releases the service and delegates to the overload that writes the
        /// photo file.
        /// </summary>
        public static string GetSolverPhotoName(WCfg cfg, string solverID, string targetDir, DateTime onDate)
        {
            Solver s = cfg.DSM.Get<ISolverService>().Get(solverID);
            cfg.DSM.Release<ISolverService>();
            return GetSolverPhotoName(s, targetDir, onDate);
        }
        /// <summary>
        /// Returns the base file name (without ".jpg") of the solver's photo in targetDir and
        /// writes the file first if it does not exist. Solvers with an unknown photo share the
        /// generic names "UNKNWN", or "UNKNWNBW" when deceased, so one file serves all of them.
        /// Other solvers use their ID as the name.
        /// </summary>
        public static string GetSolverPhotoName(Solver solver, string targetDir, DateTime onDate)
        {
            bool unknown = solver.PhotoStatus == EPhotoStatus.Unknown;
            bool deceased = solver.DeceasedOnDate(onDate);
            string solverPhotoName = unknown ? (deceased ? "UNKNWNBW" : "UNKNWN") : solver.ID;
            WUtil.EnsureDirExists(targetDir, false);
            string targetFN = Path.Combine(targetDir, solverPhotoName + ".jpg");
            // An existing file is never rewritten, so a photo already in targetDir is returned as
            // it is, even if the stored image has changed since.
            if (!File.Exists(targetFN))
            {
                // Deceased solvers get a black-and-white image. For the generic picture this is
                // done with Color2BlackNWhite; for a stored photo the deceased flag is passed to
                // Blob2Image.
                Image img = unknown ? (deceased ? WUtil.Color2BlackNWhite(Resources.UnknownPerson) : Resources.UnknownPerson) : WU.Blob2Image(solver.Photo, deceased);
                File.WriteAllBytes(targetFN, DUtil.ImageToByteArray(img));
            }
            return solverPhotoName;
        }

        /// <summary>
        /// Loads both solvers as light Solver3 records and compares them. The result is null when
        /// they do not count as possible duplicates.
        /// </summary>
        public static DuplicatesItem Similarity(WCfg cfg, string id1, string id2)
        {
            ISolverService service = cfg.DSM.Get<ISolverService>();
            Solver3 s1 = service.Get3(id1);
            Solver3 s2 = service.Get3(id2);
            cfg.DSM.Release<ISolverService>();
            return Similarity(cfg, s1, s2);
        }
        /// <summary>
        /// Compares one solver with every stored solver except itself, matched by ID, and returns
        /// one item for each pair within the name-distance limit. The work grows with the number of
        /// stored solvers.
        /// </summary>
        public static List<DuplicatesItem> Similarity(WCfg cfg, Solver s)
        {
            List<DuplicatesItem> result = new List<DuplicatesItem>();
            Solver3 S = Solver3.FromMSolver(s);
            Solver3List sl = cfg.DSM.Get<ISolverService>().Get3();
            cfg.DSM.Release<ISolverService>();
            foreach (Solver3 it in sl.Items)
            {
                if (it.ID == S.ID)
                    continue;
                DuplicatesItem di = Similarity(cfg, S, it);
                if (di != null)
                    result.Add(di);
            }
            return result;
        }
        /// <summary>
        /// Decides whether two records are possible duplicates. With CheckCountry set, differing
        /// countries reject the pair at once. With CheckYear set, differing birth years reject it,
        /// but only when both dates are known; a missing date lets the pair through.
        /// </summary>
        public static DuplicatesItem Similarity(WCfg cfg, Solver3 s1, Solver3 s2)
        {
            if (cfg.Settings.DupsSearch.CheckCountry && s1.Country != s2.Country)
                return null;

            if (cfg.Settings.DupsSearch.CheckYear)
            {
                WDate d1 = s1.Birthdate;
                WDate d2 = s2.Birthdate;
                if (!(d1.IsMissing || d2.IsMissing))
                {
                    if (d1.Year != d2.Year)
                        return null;
                }
            }

            // The limit is never below 2. A setting of 0 or 1 still accepts distance 2, while a
            // setting of 3 accepts distances up to 3.
            int min = Math.Max(cfg.Settings.DupsSearch.NameDistance, 2);
            int distance = GetNameDistance(s1, s2);
            if (distance <= min)
            {
                return new DuplicatesItem()
                {
                    ID1 = s1.ID,
                    Name1 = FormattedName(cfg.Settings, s1, DateTime.MaxValue),
                    DOB1 = s1.Birthdate.Value,
                    Country1 = s1.Country,
                    ID2 = s2.ID,
                    Name2 = FormattedName(cfg.Settings, s2, DateTime.MaxValue),
                    DOB2 = s2.Birthdate.Value,
                    Country2 = s2.Country,
                    Distance = distance
                };
            }
            return null;
        }
        /// <summary>
        /// Looks for possible duplicates between a tournament's participants and all solvers
        /// outside it. Two participants of the same tournament are never compared with each other.
        /// Pairs stored in the "ExcludeDups" list are skipped. The cost is participants times
        /// non-participants, and each Contains call scans the participant list.
        /// </summary>
        public static List<DuplicatesItem> Similarity(WCfg cfg, Tournament mt)
        {
            List<DuplicatesItem> result = new List<DuplicatesItem>();
            List<string> participants = mt.IndividualResults.Items.ConvertAll((x) => x.SolverID);
            Solver3List sl = cfg.DSM.Get<ISolverService>().Get3();
            cfg.DSM.Release<ISolverService>();
            MXDupsPairList dupsExcluded = cfg.DSM.Get<IExcludeDuplicateService>().Get("ExcludeDups");
            cfg.DSM.Release<IExcludeDuplicateService>();
            foreach (Solver3 par in sl.Items.Where(x => participants.Contains(x.ID)))
            {
                foreach (Solver3 tar in sl.Items.Where(x => !participants.Contains(x.ID)))
                {
                    // The exclusion check receives the participant ID first and the other solver's
                    // ID second.
                    if (dupsExcluded.Containes(par.ID, tar.ID))
                        continue;
                    DuplicatesItem di = Similarity(cfg, par, tar);
                    if (di != null)
                        result.Add(di);
                }
            }
            return result;
        }

        /// <summary>
        /// Turns the tournament's duplicate search into a numbered text report starting at 1. As a
        /// side effect, each pair found is added to cfg.Settings.H2HItems for the head-to-head
        /// statistics.
        /// </summary>
        public static string Similarity(Tournament mt, WCfg cfg)
        {
            List<DuplicatesItem> sims = Similarity(cfg, mt);
            if (sims.Count == 0)
                return "NO DUPLICATES!";

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.AppendLine("DUPLICATES (Added to Statistics)");
            sb.AppendLine();

            int i = 1;
            foreach (DuplicatesItem item in sims)
            {
                sb.AppendLine(i + ". [" + item.ID1 + "] " + item.Name1 + " & [" + item.ID2 + "] " + item.Name2);
                // A pair is added only when it is not already present in either order, so repeated
                // runs do not add the same pair twice.
                if (!cfg.Settings.H2HItems.Exists(x=>x.ID1==item.ID1 && x.ID2== item.ID2) && !cfg.Settings.H2HItems.Exists(x=>x.ID2==item.ID1 && x.ID1== item.ID2))
                    cfg.Settings.H2HItems.Add(new H2HItem() { ID1=item.ID1, ID2=item.ID2});
                i++;
            }
            sb.AppendLine();
            sb.AppendLine("Please check 'Statistics => Solvers Comparision'!");
            return sb.ToString();
        }

        /// <summary>
        /// The Serbian transliteration flag depends on the solver's latest country (CountryHist at
        /// DateTime.MaxValue), not on onDate. onDate only controls the deceased marker "(+)", and
        /// it also defaults to DateTime.MaxValue.
        /// </summary>
        public static string FormattedName(UserSetting settings, Solver s, ENameFormat? nameFormat = null, DateTime? onDate = null)
        {
            string result = WU.GetStrBySettings(settings, s.Name, s.OName, s.CountryHist[DateTime.MaxValue] == "SRB", true, nameFormat);
            DateTime onDAte = onDate.HasValue ? onDate.Value : DateTime.MaxValue;
            if (s.DeceasedOnDate(onDAte))
                result = result + "(+)";
            return result;
        }

        public static Image GetSolverPhoto(WCfg cfg, string id)
        {
            Solver s = cfg.DSM.Get<ISolverService>().Get(id);
            cfg.DSM.Release<ISolverService>();
            return GetSolverPhoto(s);
        }
        /// <summary>
        /// Unknown photos return the shared generic image. Unlike GetSolverPhotoName, no
        /// black-and-white version is made for deceased solvers here.
        /// </summary>
        public static Image GetSolverPhoto(Solver s)
        {
            if (s.PhotoStatus == EPhotoStatus.Unknown)
                return Resources.UnknownPerson;
            return DUtil.ByteArrayToImage(s.Photo);
        }

        /// <summary>
        /// Adds to s.Norms the norms the solver earns in the tournaments of the last rating period
        /// where the solver has an individual result. For each tournament, the rating is calculated
        /// first, then a rules engine is built for it, then norms are calculated. Only norms whose
        /// ID matches the solver are kept, and each is stored with the tournament ID and end date.
        /// </summary>
        public static void AppendNewlyGainedNorms(WCfg cfg, Solver s)
        {
            RatingPeriod lrp = RatingUtil.LastRatingPeriod(cfg);
            //Calculate norms
            TournamentList tl = TournamentUtil.GetTournamentList(cfg, lrp);
            List<Tournament> tList = tl.Items.Where(x => x.IndividualResults.Items.Exists(y => y.SolverID == s.ID)).ToList();
            foreach (Tournament mt in tList)
            {
                XTournament xmt = new XTournament(mt);
                xmt.CalculateRating(cfg, false);
                RulesEngineBase rulesEngine = RulesEngineBase.From(cfg, xmt);
                NormList norms = xmt.CalculateNorms(rulesEngine, cfg);
                // CalculateNorms may return null, and such a tournament then adds nothing.
                if (norms != null)
                {
                    foreach (Norm n in norms.Items)
                    {
                        if (n.ID != s.ID)
                            continue;
                        ManNorm manNorm = new ManNorm()
                        {
                            ID = n.ID,
                            TourneyID = mt.ID,
                            Date = new WDate(mt.EndDate),
                            Norm = n.Title,
                            Golden = n.Golden,
                        };
                        // The norm is appended without checking s.Norms for an entry from the same
                        // tournament, so a second call for the same period adds it again.
                        s.Norms.Add(manNorm);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the filter items of the group in order. The list starts with all solvers when
        /// IncludeAll is set, or empty otherwise. An including item adds its matches and an
        /// excluding item removes them, so order matters: with IncludeAll, excluding country "SRB"
        /// and then including name "PE" adds back Serbian solvers whose names contain "PE".
        /// </summary>
        public static List<Solver> ApplyFilters(SolverList sl, FGroup group)
        {
            List<Solver> result = group.IncludeAll ? new List<Solver>(sl.Items) : new List<Solver>();
            foreach (FItemBase item in group.Items)
            {
                switch (item.Type)
                {
                    case FItemTypeEnum.Countries:
                        FList fl = (FList)item;
                        // The country is the solver's latest one (CountryHist at
                        // DateTime.MaxValue), not the country on any particular date.
                        if (item.Include)
                            result.AddRange(sl.Items.Where(x => fl.Values.Contains(x.CountryHist[DateTime.MaxValue])).ToList());
                        else
                            foreach (Solver s in sl.Items.Where(x => fl.Values.Contains(x.CountryHist[DateTime.MaxValue])).ToList())
                                result.Remove(s);
                        break;
                    case FItemTypeEnum.ID:
                        {
                            // Both the filter value and the ID are upper-cased, so the match
                            // ignores case. A comparison type not in the switch leaves ids empty,
                            // and the item then changes nothing.
                            string val = ((FText)item).Value.ToUpper();
                            List<string> ids = new List<string>();
                            switch (((FText)item).ComparisonType)
                            {
                                case EStringComparisonType.Contains: ids = sl.Items.Where(x => x.ID.ToUpper().Contains(val)).ToList().ConvertAll(x => x.ID); break;
                                case EStringComparisonType.EndsWith: ids = sl.Items.Where(x => x.ID.ToUpper().EndsWith(val)).ToList().ConvertAll(x => x.ID); break;
                                case EStringComparisonType.StartsWith: ids = sl.Items.Where(x => x.ID.ToUpper().StartsWith(val)).ToList().ConvertAll(x => x.ID); break;
                            }
                            if (((FItemBase)item).Include)
                                result.AddRange(sl.Items.Where(x => ids.Contains(x.ID)).ToList());
                            else
                                foreach (Solver s in sl.Items.Where(x => ids.Contains(x.ID)))
                                    result.Remove(s);
                            break;
                        }
                    case FItemTypeEnum.Name:
                        {
                            string val = ((FText)item).Value.ToUpper();
                            List<string> ids = new List<string>();
                            switch (((FText)item).ComparisonType)
                            {
                                case EStringComparisonType.Contains: ids = sl.Items.Where(x => x.Name.ToUpper().Contains(val)).ToList().ConvertAll(x => x.ID); break;
                                case EStringComparisonType.EndsWith: ids = sl.Items.Where(x => x.Name.ToUpper().EndsWith(val)).ToList().ConvertAll(x => x.ID); break;
                                case EStringComparisonType.StartsWith: ids = sl.Items.Where(x => x.Name.ToUpper().StartsWith(val)).ToList().ConvertAll(x => x.ID); break;
                            }
                            if (((FItemBase)item).Include)
                                result.AddRange(sl.Items.Where(x => ids.Contains(x.ID)).ToList());
                            else
                                foreach (Solver s in sl.Items.Where(x => ids.Contains(x.ID)))
                                    result.Remove(s);
                            break;
                        }
                    case FItemTypeEnum.Orig:
                        {
                            string val = ((FText)item).Value.ToUpper();
                            List<string> ids = new List<string>();
                            switch (((FText)item).ComparisonType)
                            {
                                // Solvers without an original name (null OName) never match an
                                // Orig item.
                                case EStringComparisonType.Contains: ids = sl.Items.Where(x => x.OName != null && x.OName.ToUpper().Contains(val)).ToList().ConvertAll(x => x.ID); break;
                                case EStringComparisonType.EndsWith: ids = sl.Items.Where(x => x.OName != null && x.OName.ToUpper().EndsWith(val)).ToList().ConvertAll(x => x.ID); break;
                                case EStringComparisonType.StartsWith: ids = sl.Items.Where(x => x.OName != null && x.OName.ToUpper().StartsWith(val)).ToList().ConvertAll(x => x.ID); break;
                            }
                            if (((FItemBase)item).Include)
                                result.AddRange(sl.Items.Where(x => ids.Contains(x.ID)).ToList());
                            else
                                foreach (Solver s in sl.Items.Where(x => ids.Contains(x.ID)))
                                    result.Remove(s);
                            break;
                        }
                }
            }
            // Distinct collapses solvers added by more than one including item.
            return result.Distinct().ToList();
        }

        /// <summary>
        /// Same as the Solver overload but with the Solver3 Country field. onDate has no default
        /// here and decides whether "(+)" is appended.
        /// </summary>
        public static string FormattedName(UserSetting settings, Solver3 s, DateTime onDate)
        {
            string result = WU.GetStrBySettings(settings, s.Name, s.OName, s.Country == "SRB");
            if (s.DeceasedOnDate(onDate))
                result = result + "(+)";
            return result;
        }

        /// <summary>
        /// Returns Levenshtein distance.
        /// </summary>
        public static int GetNameDistance(Solver3 s1, Solver3 s2)
        {
            //1. Compare Name vs. Name or RevName
            int mm = WU.LevenshteinDistance(s1.Name, s2.Name);
            // The distance is the smallest of several comparisons: Name against Name, Name against
            // RevertedName, and, when both original names are present, OName against OName and
            // OName against RevertedOName. For example, if the plain comparison gives 5 and a
            // reverted one gives 1, the result is 1.
            int mr = WU.LevenshteinDistance(s1.Name, s2.RevertedName);
            mm = Math.Min(mm, mr);

            //2. Compare OName vs. OName or RevOName
            if (!string.IsNullOrWhiteSpace(s1.OName) && !string.IsNullOrWhiteSpace(s2.OName))
            {
                mr = WU.LevenshteinDistance(s1.OName, s2.OName);
                mm = Math.Min(mm, mr);

                mr = WU.LevenshteinDistance(s1.OName, s2.RevertedOName);
                mm = Math.Min(mm, mr);
            }

            return mm;
        }

        /// <summary>
        /// Returns Levenshtein edit path of the closest name pair.
        /// </summary>
        public static LevenstheinActionList GetNameDistanceDetails(Solver3 s1, Solver3 s2)
        {
            //1. Compare Name vs. Name or RevName
            string s1Str = s1.Name;
            // Keeps the pair of strings that gives the smallest distance, using the same
            // comparisons as GetNameDistance, and returns the edit path for that pair.
            string s2Str = s2.Name;
            int mm = WU.LevenshteinDistance(s1.Name, s2.Name);
            int mr = WU.LevenshteinDistance(s1.Name, s2.RevertedName);
            // Comparisons use strict less-than, so on a tie the earlier pair is kept; the Name
            // pair wins over equal OName pairs.
            if (mr < mm)
            {
                mm = mr;
                s1Str = s1.Name;
                s2Str = s2.RevertedName;
            }

            //2. Compare OName vs. OName or RevOName
            if (!string.IsNullOrWhiteSpace(s1.OName) && !string.IsNullOrWhiteSpace(s2.OName))
            {
                int m = WU.LevenshteinDistance(s1.OName, s2.OName);
                if (m < mm)
                {
                    mm = m;
                    s1Str = s1.OName;
                    s2Str = s2.OName;
                }
                if (WU.LevenshteinDistance(s1.OName, s2.RevertedOName) < mm)
                {
                    s1Str = s1.OName;
                    s2Str = s2.RevertedOName;
                }
            }
            // The path is computed from scratch for the chosen strings, so its length agrees with
            // GetNameDistance for the same two solvers.
            return WU.LevenshteinDistancePath(s1Str, s2Str);
        }

        /// <summary>
        /// Narrows the list filter by filter: each filter keeps only the records that pass it, so
        /// all filters must match. Entries in excludeIDs are dropped at the end. With no filter
        /// applied and no excludeIDs, the returned list is the same instance as ls.Items.
        /// </summary>
        public static List<Solver3> ApplyFilters(Solver3List ls, Filter filters, List<string> excludeIDs = null)
        {
            List<Solver3> result = ls.Items;
            foreach (FilterBase it in filters.Items)
            {
                switch (it.Type)
                {
                    case FilterType.Countries:
                        FCountries fc = (FCountries)it;
                        // "*" means no country restriction. Otherwise Countries is searched as a
                        // string with Contains, so a solver passes when its country code appears
                        // anywhere in that text.
                        if (fc.Countries != "*")
                            result = result.Where(x => fc.Countries.Contains(x.Country)).ToList();
                        break;
                    case FilterType.SolverMatch:
                        FSolverMatch fsm = (FSolverMatch)it;
                        switch (fsm.Field)
                        {
                            case ESolverField.Name:
                                switch (fsm.ComparisonType)
                                {
                                    // Only the field is upper-cased, not fsm.Value, so a value
                                    // holding lower-case letters never matches.
                                    case EStringComparisonType.Contains: result = result.Where(x => x.Name.ToUpper().Contains(fsm.Value)).ToList(); break;
                                    case EStringComparisonType.EndsWith: result = result.Where(x => x.Name.ToUpper().EndsWith(fsm.Value)).ToList(); break;
                                    case EStringComparisonType.StartsWith: result = result.Where(x => x.Name.ToUpper().StartsWith(fsm.Value)).ToList(); break;
                                }
                                break;
                            case ESolverField.ID:
                                switch (fsm.ComparisonType)
                                {
                                    case EStringComparisonType.Contains: result = result.Where(x => x.ID.ToUpper().Contains(fsm.Value)).ToList(); break;
                                    case EStringComparisonType.EndsWith: result = result.Where(x => x.ID.ToUpper().EndsWith(fsm.Value)).ToList(); break;
                                    case EStringComparisonType.StartsWith: result = result.Where(x => x.ID.ToUpper().StartsWith(fsm.Value)).ToList(); break;
                                }
                                break;
                            case ESolverField.Orig:
                                switch (fsm.ComparisonType)
                                {
                                    case EStringComparisonType.Contains: result = result.Where(x => x.OName != null && x.OName.ToUpper().Contains(fsm.Value)).ToList(); break;
                                    case EStringComparisonType.EndsWith: result = result.Where(x => x.OName != null && x.OName.ToUpper().EndsWith(fsm.Value)).ToList(); break;
                                    case EStringComparisonType.StartsWith: result = result.Where(x => x.OName != null && x.OName.ToUpper().StartsWith(fsm.Value)).ToList(); break;
                                }
                                break;
                        }
                        break;
                }
            }
            // An empty or null excludeIDs list skips this step.
            if (excludeIDs != null && excludeIDs.Count > 0)
                result = result.Where(x => !excludeIDs.Contains(x.ID)).ToList();
            return result;
        }

        /// <summary>
        /// Works like the Solver overload of ApplyFilters: the same include and exclude order, the
        /// same single-copy removal and the same final Distinct. Countries are matched on the
        /// Solver3 Country field.
        /// </summary>
        public static List<Solver3> ApplyFilters(Solver3List sl, FGroup group)
        {
            List<Solver3> result = group.IncludeAll ? new List<Solver3>(sl.Items) : new List<Solver3>();
            foreach (FItemBase item in group.Items)
            {
                switch (item.Type)
                {
                    case FItemTypeEnum.Countries:
                        FList fl = (FList)item;
                        if (item.Include)
                            result.AddRange(sl.Items.Where(x => fl.Values.Contains(x.Country)).ToList());
                        else
                            foreach (Solver3 s in sl.Items.Where(x => fl.Values.Contains(x.Country)).ToList())
                                result.Remove(s);
                        break;
                    case FItemTypeEnum.ID:
                        {
                            string val = ((FText)item).Value.ToUpper();
                            List<string> ids = new List<string>();
                            switch (((FText)item).ComparisonType)
                            {
                                case EStringComparisonType.Contains: ids = sl.Items.Where(x => x.ID.ToUpper().Contains(val)).ToList().ConvertAll(x => x.ID); break;
                                case EStringComparisonType.EndsWith: ids = sl.Items.Where(x => x.ID.ToUpper().EndsWith(val)).ToList().ConvertAll(x => x.ID); break;
                                case EStringComparisonType.StartsWith: ids = sl.Items.Where(x => x.ID.ToUpper().StartsWith(val)).ToList().ConvertAll(x => x.ID); break;
                            }
                            if (((FItemBase)item).Include)
                                result.AddRange(sl.Items.Where(x => ids.Contains(x.ID)).ToList());
                            else
                                foreach (Solver3 s in sl.Items.Where(x => ids.Contains(x.ID)))
                                    result.Remove(s);
                            break;
                        }
                    case FItemTypeEnum.Name:
                        {
                            string val = ((FText)item).Value.ToUpper();
                            List<string> ids = new List<string>();
                            switch (((FText)item).ComparisonType)
                            {
                                case EStringComparisonType.Contains: ids = sl.Items.Where(x => x.Name.ToUpper().Contains(val)).ToList().ConvertAll(x => x.ID); break;
                                case EStringComparisonType.EndsWith: ids = sl.Items.Where(x => x.Name.ToUpper().EndsWith(val)).ToList().ConvertAll(x => x.ID); break;
                                case EStringComparisonType.StartsWith: ids = sl.Items.Where(x => x.Name.ToUpper().StartsWith(val)).ToList().ConvertAll(x => x.ID); break;
                            }
                            if (((FItemBase)item).Include)
                                result.AddRange(sl.Items.Where(x => ids.Contains(x.ID)).ToList());
                            else
                                foreach (Solver3 s in sl.Items.Where(x => ids.Contains(x.ID)))
                                    result.Remove(s);
                            break;
                        }
                    case FItemTypeEnum.Orig:
                        {
                            string val = ((FText)item).Value.ToUpper();
                            List<string> ids = new List<string>();
                            switch (((FText)item).ComparisonType)
                            {
                                case EStringComparisonType.Contains: ids = sl.Items.Where(x => x.OName != null && x.OName.ToUpper().Contains(val)).ToList().ConvertAll(x => x.ID); break;
                                case EStringComparisonType.EndsWith: ids = sl.Items.Where(x => x.OName != null && x.OName.ToUpper().EndsWith(val)).ToList().ConvertAll(x => x.ID); break;
                                case EStringComparisonType.StartsWith: ids = sl.Items.Where(x => x.OName != null && x.OName.ToUpper().StartsWith(val)).ToList().ConvertAll(x => x.ID); break;
                            }
                            if (((FItemBase)item).Include)
                                result.AddRange(sl.Items.Where(x => ids.Contains(x.ID)).ToList());
                            else
                                foreach (Solver3 s in sl.Items.Where(x => ids.Contains(x.ID)))
                                    result.Remove(s);
                            break;
                        }
                }
            }
            return result.Distinct().ToList();
        }

        /// <summary>
        /// Same choice of rating-list name as the Solver overload, but the Serbian check uses the
        /// Solver3 Country field instead of the country as of onDate.
        /// </summary>
        public static string GetRatingListName(Solver3 s, DateTime onDate)
        {
            string name = s.Name;
            if (!string.IsNullOrWhiteSpace(s.OName))
            {
                if (!MDU.ContainsNonLatinChars(s.OName))
                    name = s.OName;
                else if (s.Country == "SRB")
                    name = MDU.SrbCyr2Lat(s.OName);
            }
            if (s.DeceasedOnDate(onDate))
                name += " +";
            return name;
        }
    }
}
