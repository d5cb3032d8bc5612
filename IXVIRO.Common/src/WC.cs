/*
 * Holds shared constants and lookup tables: folder and file names, tags, icon keys, macros, colors
 * and brushes, and maps from enums and codes to display text or to other enums. SetClipboardResult
 * is a small holder for one Text value. The static methods build new lists and dictionaries on
 * each call from an XStrManager, so the text they return is whatever that manager gives at call
 * time. Static readonly fields are set once, in text order, when WC is first used, while const
 * values are fixed at compile time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;

using MMUtil;
using MMProblem;

using IXVIRO.Models;
using IXVIRO.Models.Enums;
using MMUtil.Translation;
using System.Xml.Serialization;

namespace IXVIRO.Common
{
	/// <summary>
	/// Carries one string result; Text stays null until a caller sets it.
	/// </summary>
	public class SetClipboardResult
	{
		public SetClipboardResult ()
		{}

		public string Text { get; set; }
	}
	/// <summary>
	/// Every member is static. Const members are built into each caller's compiled code, so
	/// changing one means rebuilding every assembly that uses it, while static readonly and plain
	/// static fields are read from WC at run time.
	/// </summary>
	public static class WC // WindowsConstants  
	{
		public const Int32 kCalendarFlagWidth = 16;
		public const Int32 kCalendarFlagHeight = 16;

		public const Int32 kDirectorUsageExpirationPeriodInMonths = 14; 															
		public const String kPasswordPhrase =
			"This is the password phrase!";

		public const String kAppliedFixes = "APPLIED-FIXES";
		public const String kBYDATE = "BYDATE";
		public const String kChamp = "Champ";
		public const String kClock = "⏱";
		public const String kConfigTables = "CONFIG.TABLES";
		public const String kCountriesXml = "Countries.xml";
		public const String kDefault = "{DEFAULT}";
		public const String kDefaultValue = "Default value:";
		public const String kDeleted = "DELETED";
		public const String kDIRECTORS = "DIRECTORS";
		public const String kDuplicates = "Duplicates?";
		public const String kECSCOpen = "ECSC-Open";
		public const String kEnded = "ENDED";
		public const String kEntry = "Entry";
		/// <summary>
		/// The verbatim string keeps the backslashes literal; this relative path leads one level
		/// above the current working directory into its STMB folder.
		/// </summary>
		public const String kFixesPath = @"..\STMB\Fixes";
		public const String kInbox = "INBOX";
		public const String kISC = "ISC";
		public const String kISCCat2 = "ISC-Cat2";
		public const String kISCCat3 = "ISC-Cat3";
		public const String kLeagues = "LEAGUES";
		public const String kLOCALTOURNAMENTS = "LOCALTOURNAMENTS";
		public const String kLogs = "LOGS";
		public const String kMasterAdminEmail = "admin@tournament-office.example";
		public const String kOpenTxt = "OPEN.TXT";
		public const String kOPENTOURNAMENTS = "OPENTOURNAMENTS";
		public const String kOutbox = "OUTBOX";
		public const String kPARTICIPANTS = "PARTICIPANTS";
		public const String kRatingRulesHistory = "Rating Rules History";
		public const String kReports = "REPORTS";
		public const String kResourcesPath = @"..\STMB\Resources";
		public const String kScoringSystem = "ScoringSystem";
		public const String kSOLVERS = "SOLVERS";
		public const String kSolversBin = "Solvers.bin";
		public const String kSslRulesListXml = "SslRulesList.xml";
		public const String kStarted = "STARTED";
		public const String kStartupPassword = "<STARTUP-PASSWORD>";
		public const String kStats = "STATS";
		public const String kIXVIRO = "IXVIRO";
		public const String kTemp = "TEMP";
		public const String kTemplate = "Template";
		public const String kTitleDatesXml = "TITLE-DATES.xml";
		public const String kTournaments = "TOURNAMENTS";
		public const String kTournamentsBin = "TOURNAMENTS.bin";
		public const String kTournamentTagsBin = "Tournament-Tags.bin";
		public const String kTournamentTemplatesXml = "Tournament.Templates.xml";
		public const String kUnknown = "UNKNWN";
		/// <summary>
		/// The two parts are joined at compile time, giving UNKNWN.jpg.
		/// </summary>
		public const String kUnknownJpg = kUnknown + ".jpg";
		public const String kUsername = "USERNAME";
		public const String kWCCCOpen = "WCCC-Open";
		public const String kWCSC = "WCSC";
		public const String kWscRulesListXml = "WscRulesList.xml";
		public const String kWSGP = "WSGP";
		public const String kWSGPOpen = "WSGP-Open";
		public const String kXException = "XException";
		public const String kXFileLocked = "XFileLocked";
		public const String kXFileCreated = "XFileCreated";
		/// <summary>
		/// Returns a new list of seven tournament types in a fixed order: WCSC, ISC and the plain
		/// ECSC stay as fixed codes, while the Open and category entries are looked up in rm and so
		/// follow its language.
		/// </summary>
		public static List <String> GetTournamentTypeArray (XStrManager rm)
		{
			return new List <String>() { kWCSC, "ECSC", rm [EM.ECSC_Open], rm [EM.WCCC_Open], kISC, rm [EM.ISC_Cat2], rm [EM.ISC_Cat3] };
		}

		/// <summary>
		/// Two entries, boys first, each translated through rm on every call.
		/// </summary>
		public static List <String> GetGenderArray (XStrManager rm)
		{
			return new List<String> { rm [EM.Boys], rm [EM.Girls] };
		}
		
		/// <summary>
		/// Under2300, Under2200 and Under2100 share one format string whose placeholder takes the
		/// limit, so Under2200 gives String.Format(rm[EM.Under1234], "2200"). Under2000 and
		/// Under1900 have their own strings, and Open reuses the ISC_Cat3 text. Any category
		/// without a case throws an Exception that names it, so each new ECategory value needs a
		/// case here.
		/// </summary>
		public static String GetCoefficientDescription (XStrManager rm, ECategory category)
		{
			switch (category)
			{
				case ECategory.WCSC_ECSC:	return "WCSC/ECSC";
				case ECategory.Premier:		return rm [EM.Premier];
				case ECategory.Under2300:	return String.Format (rm [EM.Under1234], "2300");
				case ECategory.Under2200:	return String.Format (rm [EM.Under1234], "2200");
				case ECategory.Under2100:	return String.Format (rm [EM.Under1234], "2100");
				case ECategory.Under2000:	return rm [EM.Under_2000];
				case ECategory.Under1900:	return rm [EM.Under_1900];
				case ECategory.OpenEcsc:	return rm [EM.OpenEcsc];
				case ECategory.OpenWccc:	return rm [EM.OpenWccc];
				case ECategory.Open:		return rm [EM.ISC_Cat3];
				default:					throw (new Exception (String.Format ("[EX-0E7B02DE] Missing {0} code!", category)));
			}
		}

		/// <summary>
		/// Builds a new map from message IDs to translated text on every call. The initializer adds
		/// the pairs one by one, so a repeated key would throw ArgumentException. Repeated values
		/// are allowed: ID_MSG_12 and ID_MSG_24 both give EnterOpenTournamentResults. The listing
		/// order, with 03 and 04 before 02, has no effect on lookup.
		/// </summary>
		public static Dictionary <MSG, String> QueryFormsTranslation (XStrManager sm)
		{
			return new Dictionary <MSG, String>() { { MSG.ID_MSG_00, sm [EM.DirectorExpirationItems] },
													{ MSG.ID_MSG_01, sm [EM.SelectDirectorExpirationItems] },
													{ MSG.ID_MSG_03, sm [EM.CFD_PasswordRejected] },
													{ MSG.ID_MSG_04, sm [EM.CFD_CleanUpComplete] },
													{ MSG.ID_MSG_02, sm [EM.CFD_EnterDirectorPassword] },
													{ MSG.ID_MSG_05, sm [EM.DirectoryPassword] },
													{ MSG.ID_MSG_06, sm [EM.SelectCountry] },
													{ MSG.ID_MSG_07, sm [EM.FMT_BrowserDoesntSupport] },
													{ MSG.ID_MSG_08, sm [EM.FMT_FileNotFound] },
													{ MSG.ID_MSG_09, sm [EM.RequiredFieldNotFilled] },
													{ MSG.ID_MSG_10, sm [EM.SelectOpenTournament] },
													{ MSG.ID_MSG_11, sm [EM.OpenTournaments] },
													{ MSG.ID_MSG_12, sm [EM.EnterOpenTournamentResults] },
													{ MSG.ID_MSG_13, sm [EM.FMT_Unable_LoadState] },
													{ MSG.ID_MSG_14, sm [EM.FMT_Unable_SaveState] },
													{ MSG.ID_MSG_15, sm [EM.DockPanel] },
													{ MSG.ID_MSG_16, sm [EM.SelectAnchor] },
													{ MSG.ID_MSG_17, sm [EM.Problems_in_Selection] },
													{ MSG.ID_MSG_18, sm [EM.Rows_in_Selection] },
													{ MSG.ID_MSG_19, sm [EM.Visible_Rows] },
													{ MSG.ID_MSG_20, sm [EM.FMT_Problem_in_Selection] },
													{ MSG.ID_MSG_21, sm [EM.FMT_page_Number] },
													{ MSG.ID_MSG_22, sm [EM.FMT_Row_Selection] },
													{ MSG.ID_MSG_23, sm [EM.xLarge] },
													{ MSG.ID_MSG_24, sm [EM.EnterOpenTournamentResults] },
													{ MSG.ID_MSG_25, sm [EM.LargeFontNotRecommended] },
													{ MSG.ID_MSG_26, sm [EM.Unable_to_Update_Local_Problems] },
													{ MSG.ID_MSG_27, sm [EM.StanleyImportFailed] },
													{ MSG.ID_MSG_28, sm [EM.FMT_EndOfFind] }};
		}
		/// <summary>
		/// Links four notations to their NotationEnum values; reading a notation that is not listed
		/// through the indexer throws KeyNotFoundException.
		/// </summary>
		public static Dictionary <ENotation, NotationEnum> ImageNotations = new Dictionary <ENotation, NotationEnum>
		{
			{ENotation.Forsyth,			NotationEnum.FEN},
			{ENotation.Portable_Game,	NotationEnum.PGN},
			{ENotation.Problem_Plus,	NotationEnum.XFEN},
			{ENotation.Smart_fen,		NotationEnum.Matt}
		};
#region Colors and brushes
		public static readonly System.Drawing.Color sReadColor = Color.LightGreen;
		public static readonly System.Drawing.Color sWriteColor = Color.LightCyan;
		public static readonly System.Drawing.Color sAdminColor = Color.LightYellow;
		public static readonly System.Drawing.Color sMasterColor = Color.LightPink;

		public static readonly DateTime kInitProblemVerificationDate
			= new DateTime (2018, 9, 1);
		public static readonly DateTime kWCCC2019dt
			= new DateTime (2019, 08, 24);
		/// <summary>
		/// FromArgb takes alpha first, so 0xff makes each color opaque; kIXVIRO_PaleRed, for
		/// example, has red 255, green 221 and blue 221.
		/// </summary>
		public static readonly Color kIXVIRO_Amber = Color.FromArgb (0xff, 0xff, 0xc1, 0x07);
		public static readonly Color kIXVIRO_PaleBlue = Color.FromArgb (0xff, 0xdd, 0xff, 0xff);
		public static readonly Color kIXVIRO_PaleGreen = Color.FromArgb (0xff, 0xdd, 0xff, 0xdd);
		public static readonly Color kIXVIRO_PaleRed = Color.FromArgb (0xff, 0xff, 0xdd, 0xdd);
		public static readonly Color kIXVIRO_PaleYellow = Color.FromArgb (0xff, 0xff, 0xff, 0xcc);
		public static readonly Color kIXVIRO_ProblemsEntered = Color.White;
		public static readonly Color kIXVIRO_MissingProblems = Color.Fuchsia;
		public static readonly Color kIXVIRO_MissingSomeProblems = Color.LightPink;
		public static readonly Color kIXVIRO_SolutionsEntered = Color.Green;
		public static readonly Color kIXVIRO_MissingSolutions = Color.DeepPink;
		public static readonly Color kIXVIRO_MissingSomeSolutions = Color.LightPink;
		/// <summary>
		/// The Brushes members are shared system brushes, while the SolidBrush fields further down
		/// are created once when WC starts up and are kept in their fields from then on.
		/// </summary>
		public static readonly Brush kBr_Border = Brushes.LightGray;
		public static readonly Brush kBr_CurrentDayFC = Brushes.Red;
		public static readonly Brush kBr_EventFC = Brushes.Brown;
		public static readonly Brush kBr_ExpiredEventFC = Brushes.Fuchsia;
		public static readonly Brush kBr_Header = Brushes.Blue;
		public static readonly Brush kBr_Header2 = Brushes.LightGray;
		public static readonly Brush kBr_RatingListFC = Brushes.Blue;
		public static readonly Brush kBr_RedFlagFC = Brushes.Red;
		/// <summary>
		/// Static fields start up in text order, so kIXVIRO_PaleRed, kIXVIRO_PaleBlue and kIXVIRO_PaleYellow
		/// must stay above these brushes. If they were moved below, these brushes would be built
		/// from Color.Empty.
		/// </summary>
		public static readonly Brush kBr_TourneyDayBC = new SolidBrush (kIXVIRO_PaleRed);
		public static readonly Brush kBr_RegularBC = Brushes.White;
		public static readonly Brush kBr_RegularFC = Brushes.Black;
		public static readonly Brush kBr_SelectedBC = Brushes.Yellow;
		public static readonly Brush kBr_SslBC = new SolidBrush (kIXVIRO_PaleBlue);
		public static readonly Brush kBr_WeekendBC = new SolidBrush (kIXVIRO_PaleYellow);
		public static readonly Brush kBr_WscBC = Brushes.Gold;
#endregion
		/// <summary>
		/// These tags are written as literals. They equal kECSCOpen, kISC, kISCCat2, kISCCat3,
		/// kWCCCOpen and kWCSC, plus the plain ECSC, so renaming one of those constants leaves this
		/// list unchanged.
		/// </summary>
		public static List <String> sLockedTags = new List<string>
		{
			"ECSC", "ECSC-Open", "ISC", "ISC-Cat2",
			"ISC-Cat3", "WCCC-Open", "WCSC",
		};

		/// <summary>
		/// Readonly stops the field from being reassigned, but the list itself can still be changed
		/// with Add or Remove; items come out in the order written.
		/// </summary>
		public static readonly List <EReportType> ComboReportItems
			= new List <EReportType>() { EReportType.ccrt_Calendar,
										 EReportType.ccrt_TournamentList,
										 EReportType.ccrt_CurrentRatingList,
										 EReportType.ccrt_TournamentRatings,
										 EReportType.ccrt_XtabPoints };

		/// <summary>
		/// Only the five codes R1, R3, R10, R11 and R12 are present; the default string comparer is
		/// case-sensitive, so r1 would not match.
		/// </summary>
		public static Dictionary <string, EM> ManuallyCheckedRules = new Dictionary<string, EM>
		{
			{ "R1", EM.OrganizerReasonableProblems },
			{ "R3", EM.OrganizerProblemsCorrect },
			{ "R10", EM.OrganizerSetIdenticalTime },
			{ "R11", EM.OrganizerTimeAddTimeControls },
			{ "R12", EM.OrganizerTimeAddBonus },
		};

		/// <summary>
		/// The values are const fields declared further down. That causes no problem here, because
		/// constants are fixed at compile time and do not depend on field order the way the brushes
		/// above do. Custom Points writes 10.0f directly, the same value as kCustomMatrix, and the
		/// Default entry gets -1.0f, the only negative value.
		/// </summary>
		public static Dictionary <string, Single> sPointsMatrix = new Dictionary <string, Single>()
		{
			{ "Custom Points", 10.0f },
			{ "Variations - Default", kDefaultMatrix },
			{ "Variations - 0.50", kMatrix50 },
			{ "Variations - 0.25", kMatrix25 },
			{ "Variations - 0.20", kMatrix20 },
			{ "Variations - 0.10", kMatrix10 },
			{ "Variations - 1.00", kMatrix100 },
		};

		/// <summary>
		/// Keys are lowercase culture names and the default comparer is case-sensitive, so de-DE
		/// finds nothing unless it is lowercased first; the two Serbian keys carry a script tag and
		/// no region.
		/// </summary>
		public static Dictionary <String, ELanguage> mCultureLanguageMap
			= new Dictionary <String, ELanguage>() { { "de-de", ELanguage.German },
													 { "en-us", ELanguage.English },
													 { "fr-fr", ELanguage.French },
													 { "el-gr", ELanguage.Greek },
													 { "pl-pl", ELanguage.Polish },
													 { "ru-ru", ELanguage.Russian },
													 { "sr-cyrl", ELanguage.Serbian_сирилица },
													 { "sr-latn", ELanguage.Serbian_latinica }};

		/// <summary>
		/// Keys run from 2 to 9 with no 1; reading any other Int16 through the indexer throws
		/// KeyNotFoundException.
		/// </summary>
		public static Dictionary <Int16, ELanguage> mCultureIdLanguageMap
			= new Dictionary <Int16, ELanguage> () { {  4, ELanguage.German },
													 {  2, ELanguage.English },
													 {  3, ELanguage.French },
													 {  5, ELanguage.Greek },
													 {  6, ELanguage.Polish },
													 {  7, ELanguage.Russian },
													 {  8, ELanguage.Serbian_сирилица },
													 {  9, ELanguage.Serbian_latinica }};

		/// <summary>
		/// Each sample shows one name in its format's order: given name first; surname, a comma and
		/// then the given name; or surname then given name.
		/// </summary>
		public static Dictionary <ENameFormat, string> mNameFormatSamplesMap
			= new Dictionary <ENameFormat, string> ()
													{ { ENameFormat.PhilosopherFirst, "Jan Novak"},
													  { ENameFormat.PhilosopherLastFirst, "Novak, Jan"},
													  { ENameFormat.PhilosopherLast, "Novak Jan"},
		};

		public const long kDefaultDataVersion = 201611070000L;
		public const String kDefaultIXVIROVersion = "1.0.1.0";

		/// <summary>
		/// These are Single values, and 0.1f and 0.2f are not exact in binary floating point, so an
		/// == test matches only the same literal.
		/// </summary>
		public const Single kDefaultMatrix = -1.0f;
		public const Single kMatrix10 = 0.1f;
		public const Single kMatrix20 = 0.2f;
		public const Single kMatrix25 = 0.25f;
		public const Single kMatrix50 = 0.50f;
		public const Single kMatrix100 = 1.0f;
		public const Single kCustomMatrix = 10.0f;
		public const Single kRatCor = 1600;

#region Macros
		public const String kCountryMacro = "$(Country)";
		public const String kFirstDateMacro = "$(FirstDate)";
		public const String kLastDateMacro = "$(LastDate)";
		public const String kLocationMacro = "$(Location)";
		public const String kNormMacro = "$(Norm)";
		public const String kNumberMacro = "$(Number)";
		public const String kPerfRatingMacro = "$(PerfRating)";
		public const String kRatingMacro = "$(Rating)";
#endregion	// Macros

		/// <summary>
		/// FSL maps to a plain dash rather than a name, and only these four league types have an
		/// alias.
		/// </summary>
		public static Dictionary <IXVIRO.Models.Enums.LType, String> sLeagueAlias
			= new Dictionary <IXVIRO.Models.Enums.LType, string>
		{
			{ LType.BSL, "B SL"},
			{ LType.FSL, "-"},
			{ LType.SSL, "SSL"},
			{ LType.WSC, "WSC"}
		};

		/// <summary>
		/// A title's position sets its rank: List.IndexOf gives 0 for GM, 6 for None and -1 for a
		/// title not listed.
		/// </summary>
		public static List <string> sTitlesOrder = new List <string> { "GM", "IM", "WGM", "FM", "WIM", "WFM", "None" };

		/// <summary>
		/// The values mix upper case and mixed case, such as ADMIN and Calendar, so any
		/// case-sensitive comparison has to use them exactly as written here.
		/// </summary>
		public const String kIK_ADMIN = "ADMIN";
		public const String kIK_CALENDAR = "Calendar";
		public const String kIK_CANCEL = "CANCEL";
		public const String kIK_CHECKLIST = "CHECKLIST";
		public const String kIK_EDIT = "EDIT";
		public const String kIK_EXPORT = "EXPORT";
		public const String kIK_FILTER = "FILTER";
		public const String kIK_IMPORT = "IMPORT";
		public const String kIK_INFO = "INFO";
		public const String kIK_LABEL = "LABEL";
		public const String kIK_LANGUAGE = "LANGUAGE";
		public const String kIK_PERSON = "PERSON";
		public const String kIK_PRINT = "PRINT";
		public const String kIK_RATING = "Rating";
		public const String kIK_RULES = "RULES";
		public const String kIK_SETTINGS = "SETTINGS";
		public const String kIK_SOLVERS = "Solvers";
		public const String kIK_STATS = "Stats";
		public const String kIK_STPDB = "STPDB";
		public const String kIK_TOOLS = "TOOLS";
		public const String kIK_TOURNAMENT = "Tournament";
		public const String kIK_WFCC = "WFCC";
		public const Int32 kIK_NO_IMAGE = 10000;

		public const String kInitialRatingListID = "2015.10";

		public const String kUpArrow = "↑";
		public const String kDownArrow = "↓";
	}
}
