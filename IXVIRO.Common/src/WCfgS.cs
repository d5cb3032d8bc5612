/*
 * Static helpers built around a WCfg: they fill key/value lists for filter pickers from
 * tournaments and solver countries, build the default and custom link trees, load, repair and save
 * user settings, and turn filters and head-to-head pairs into display text. Services are taken
 * from cfg.DSM with Get and handed back with Release; most methods release the service as soon as
 * its data has been read. Translated labels come from cfg.XSM, and several formatters fall back to
 * raw enum names when it is missing.
 */
using MMProblem;
using MMUtil;
using MMUtil.Codecs;
using MMUtil.Translation;
using MMUtil.XML;
using IXVIRO.Common.UPD2019;
using IXVIRO.Compute.Arbiter;
using IXVIRO.Compute.Arbiter.Tournaments;
using IXVIRO.Logic.Statistician;
using IXVIRO.Models;
using IXVIRO.Models.Const;
using IXVIRO.Models.DB.Leagues;
using IXVIRO.Models.DB.Leagues.LeagueIndexNS;
using IXVIRO.Models.DB.Locations;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Enums.F;
using IXVIRO.Models.Event;
using IXVIRO.Models.F;
using IXVIRO.Models.Files;
using IXVIRO.Models.Helpers.ItemNS;
using IXVIRO.Models.Setting;
using IXVIRO.Models.Setting.Filters;
using IXVIRO.Models.Setting.USerSettings;
using IXVIRO.Models.Stats;
using IXVIRO.Models.Stats.Links;
using IXVIRO.Models.Statsx;
using IXVIRO.Models.Statsx.H2H;
using IXVIRO.Models.Statsx.MainList;
using IXVIRO.Models.Statsx.RFSolver;
using IXVIRO.Models.Tournaments;
using IXVIRO.Serializing;
using IXVIRO.Services;
using IXVIRO.Services.DB;
using IXVIRO.Services.DB.Events;
using IXVIRO.Services.DB.Files;
using IXVIRO.Services.DB.Leagues;
using IXVIRO.Services.DB.Locations;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Services.DB.Tournaments;
using IXVIRO.Services.UserSettingsNS;
using IXVIRO.UpDB;
using IXVIRO.UpDB.EventsFromHtmlFile;
using IXVIRO.UpDB.Upgrade2019;
using IXVIRO.UpDB.Upgrade2019.FIDE;
using IXVIRO.UpDB.Upgrade2019.Stralsund;
using IXVIRO.Util;
using IXVIRO.Util.IO;
using IXVIRO.Util.Misc;
using IXVIRO.YACPDB;
using IXVIRO.YACPDB.DB;
using IXVIRO.YACPDB.YACPDBSolutions;
using IXVIRO.YACPDB.YACPDBSolvers;
using IXVIRO.YACPDB.YACPDBThemes;
using IXVIRO.YACPDB.YACPDBTypes;
using IXVIRO.YACPDB.YACPDBUsers;
using StringsManager;
using StringsManager.Code;
using StringsManager.Language;
using StringsManager.XSM;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace IXVIRO.Common
{
	public static class WCfgS
	{
		/// <summary>
		/// Each listed case takes one tournament field, removes duplicates, sorts it and wraps each
		/// value in a KeyValueItem whose Key equals its Value; the two country cases are instead
		/// formatted and sorted by GetCountries.
		/// </summary>
		public static List<KeyValueItem> GetValues(WCfg cfg, FItemTypeEnum type)
		{
			List<KeyValueItem> retValue = null;
			ISolverService solverService = cfg.DSM.Get<ISolverService>();
			switch (type)
			{
				case FItemTypeEnum.SolverCountry:
					List<string> symbols = solverService.GetDistinctSolverCountries();
					return GetCountries(cfg, symbols);
				case FItemTypeEnum.Country:
					// Not sorted here, because GetCountries sorts by the display key it builds.
					List<string> countrysymbols = cfg.Tournaments.Items.ConvertAll(x => x.Country).Distinct().ToList();

					return GetCountries(cfg, countrysymbols);

				case FItemTypeEnum.Category:
					return cfg.Tournaments.Items.ConvertAll(x => x.LeagueTypeStr).Distinct().OrderBy(x => x).ToList().ConvertAll(delegate (string x)
					{
						return new KeyValueItem() { Key = x, Value = x };
					});

				case FItemTypeEnum.TournamentLocation:
					return cfg.Tournaments.Items.ConvertAll(x => x.Location).Distinct().OrderBy(x => x).ToList().ConvertAll(delegate (string x)
					{
						return new KeyValueItem() { Key = x, Value = x };
					});
				case FItemTypeEnum.Tag:
					return cfg.Tournaments.Items.ConvertAll(x => x.Tag).Distinct().OrderBy(x => x).ToList().ConvertAll(delegate (string x)
					{
						return new KeyValueItem() { Key = x, Value = x };
					});

				case FItemTypeEnum.TournamentYear:

					// Years are sorted as strings, descending; with four-digit years this matches
					// numeric order, e.g. "2023" comes before "2019".
					return cfg.Tournaments.Items.ConvertAll(x => x.StartDate.Year.ToString()).Distinct().OrderByDescending(x => x).ToList().ConvertAll(delegate (string x)
					{
						return new KeyValueItem() { Key = x, Value = x };
					});

				default:
					cfg.DSM.Release<ISolverService>();
					// retValue is still null, so any type not listed gives the caller null.
					return retValue;
			}
		}

		/// <summary>
		/// Drops null or blank codes and sorts by the display key; e.g. code "GER" named "Germany"
		/// becomes Key "Germany [GER]", Value "GER".
		/// </summary>
		private static List<KeyValueItem> GetCountries(WCfg cfg, List<string> symbols)
		{
			//3 letter codes  to county name
			List<KeyValueItem> retValue = symbols.Where(x => !(string.IsNullOrWhiteSpace(x))).ToList().ConvertAll(delegate (string x) { return new KeyValueItem() { Key = (cfg.Countries[x].Name + " [" + x + "]"), Value = x }; }).OrderBy(x => x.Key).ToList();

			return retValue;
		}

		/// <summary>
		/// Adds a "World Solving Cup" node under the root, with one child per WSC league index,
		/// named "start/end", in the order of the index list.
		/// </summary>
		private static void AddWSC(WCfg cfg, LinkNode lnRoot)
		{
			LinkNode lnWSC = new LinkNode() { Name = "World Solving Cup" };
			lnRoot.Nodes.Add(lnWSC);

			LeagueIndexList iList = cfg.DSM.Get<ILeagueService>().CreateLeagueIndexList();
			// The service is released right after the list is built; the loop below only reads the
			// list.
			cfg.DSM.Release<ILeagueService>();
			foreach (LeagueIndex index in iList.Items)
			{
				if (index.Type == LType.WSC)
				{
					int _startyear = index.StartDate.Year;
					int _endyear = index.EndDate.Year;

					// Seasons starting after 2021 point to the own server, e.g. 2022/2023 gives
					// "{HttpServer}/wsc/2022-2023/info.html"; earlier ones, such as 2019/2020, use
					// the external page "wsc-2019-2020/".
					string url =
						_startyear > 2021 ?
							 string.Format("{0}/wsc/{1}-{2}/info.html", cfg.Settings.FTP.HttpServer, _startyear, _endyear) :
							 string.Format("http://www.wfcc.ch/competitions/solving/wsc-{0}-{1}/", _startyear, _endyear);

					LinkNode lnY = new LinkNode()
					{
						Name = _startyear.ToString() + "/" + _endyear.ToString(),
						URL = url
					};
					lnWSC.Nodes.Add(lnY);
				}
			}
		}

		/// <summary>
		/// Children are added in this order: WFCC, solving portal, rules, the WSC subtree, then
		/// other rated tournaments.
		/// </summary>
		public static LinkNode GetDefaultLinks(WCfg cfg)
		{
			LinkNode lnRoot = new LinkNode()
			{
				Name = "Default",
				URL = null
			};

			LinkNode lnWFCC = new LinkNode()
			{
				Name = "WFCC",
				URL = "http://www.wfcc.ch/",

			};

			lnRoot.Nodes.Add(lnWFCC);

			LinkNode lnSP = new LinkNode()
			{
				Name = "SOLVING PORTAL",
				URL = cfg.Settings.FTP.HttpServer + "/",

			};
			lnRoot.Nodes.Add(lnSP);

			LinkNode lnRules = new LinkNode()
			{
				Name = "Rules",
				URL = "http://www.wfcc.ch/rules/",

			};

			lnRoot.Nodes.Add(lnRules);


			AddWSC(cfg, lnRoot);



			LinkNode lnRST = new LinkNode()
			{
				Name = "Other Rated Tournaments"
			};
			// Counts down from MaxOtherTournamentsYear, e.g. 2024 gives 2024, 2023 and 2022, each
			// linking to "{HttpServer}/tourneys/2024/other-rst-2024.html" and so on; if the
			// maximum is below 2022, no node is added here.
			for (int year = cfg.CommonSettings.MaxOtherTournamentsYear; year >= 2022; year--)
			{

				LinkNode lnY = new LinkNode()
				{
					Name = year.ToString(),
					URL = string.Format("{0}/tourneys/{1}/other-rst-{2}.html", cfg.Settings.FTP.HttpServer, year, year),

				};
				lnRST.Nodes.Add(lnY);
			}
			// Years 2016 to 2021 are fixed external links and follow the newer years, so the whole
			// list runs from newest to oldest.
			for (int year = 2021; year >= 2016; year--)
			{

				LinkNode lnY = new LinkNode()
				{
					Name = year.ToString(),
					URL = "http://www.wfcc.ch/competitions/solving/other-rst-" + year.ToString() + "/",
				};
				lnRST.Nodes.Add(lnY);
			}
			lnRoot.Nodes.Add(lnRST);

			return lnRoot;
		}

		/// <summary>
		/// When no custom links are stored, a new empty "Custom" root is returned, but it is not
		/// stored back into the settings.
		/// </summary>
		public static LinkNode GetCustomLinks(WCfg cfg)
		{
			return cfg.Settings.CustomLinks ??
			    new LinkNode()
			    {
				    Name = "Custom",
				    URL = null
			    };
		}

		/// <summary>
		/// Loads settings from the XML file, then drops head-to-head pairs in which either solver
		/// ID is not found by Get3, and drops solver IDs that are not found.
		/// </summary>
		public static UserSetting UserSettingsFromXmlFile(WCfg cfg, string xml)
		{
			UserSetting stg = WXmlSerialization.CreateFromXmlFile<UserSetting>(xml);

			ISolverService slvSvc = cfg.DSM.Get<ISolverService>();

			// Collected into a separate list first, because removing items while the Where query
			// enumerates the same list would throw.
			List<H2HItem> itemsToRemove = stg.H2HItems.Where(x => slvSvc.Get3(x.ID1) == null || slvSvc.Get3(x.ID2) == null).ToList();
			foreach (H2HItem item in itemsToRemove)
			{
				stg.H2HItems.Remove(item);
			}

			List<string> toRemove = stg.SolverIDs.Where(x => slvSvc.Get3(x) == null).ToList();

			cfg.DSM.Release<ISolverService>();

			foreach (string str in toRemove)
			{
				stg.SolverIDs.Remove(str);
			}

			return stg;
		}

		/// <summary>
		/// Rewrites location filter elements whose L value contains a non-digit character, putting
		/// the matching Location id in place of the name; returns true only when the file was
		/// rewritten.
		/// </summary>
		public static bool TryToFixSettingsXmlFile(WCfg cfg, string xml)
		{
			if (!File.Exists(xml))
				throw new InvalidProgramException("[EX-678A46A5] Missing file: " + xml);

			string tmp = File.ReadAllText(xml);
			string tmp1 = tmp;
			bool needSave = false;

			// The lazy group keeps each match inside a single self-closing FLC element.
			Regex regex = new Regex(@"<I xsi:type=""FLC"" L=""(.)*?"" />");
			MatchCollection matches = regex.Matches(tmp);

			int cunt = matches.Count;

			int hardCode = @"<I xsi:type=""FLC"" L="""" />".Length;

			for (int i = cunt - 1; i >= 0; i--)
			{
				string str = matches[i].Value;
				int l = str.Length;

				string locName = str.Substring(21, l - hardCode);
				bool isNum = false;
				// The flag turns true at the first non-digit, so true means the value is a name;
				// an empty value leaves it false and the element unchanged.
				for (int k = 0; k < locName.Length; k++)
				{
					if (!char.IsDigit(locName[k]))
					{
						isNum = true;
						break;
					}
				}
				if (isNum)
				{
					int locID;
					try
					{
						// Single quotes are doubled so the name fits inside the quoted SQL
						// literal.
						locID = cfg.DB.ExecIntQuery(@"SELECT id FROM Location WHERE name='" + locName.Replace("'", "''") + @"'");
					}
					catch
					{

						// Any failure of the lookup writes 1000 as the id.
						locID = 1000;
					}

					// Matches are read from the original text, while edits go to the copy tmp1;
					// Replace changes every identical element at once, so a later duplicate match
					// finds nothing left to replace.
					string newSTR = str.Replace(locName, locID.ToString());
					tmp1 = tmp1.Replace(str, newSTR);
					needSave = true;

				}
			}

			if (needSave)
				File.WriteAllText(xml, tmp1, Encoding.UTF8);

			return needSave;

		}

		public static string ToString(WCfg cfg, H2HItem item)
		{
			ISolverService solverService = cfg.DSM.Get<ISolverService>();

			Solver com1 = solverService.Get(item.ID1);
			Solver com2 = solverService.Get(item.ID2);
			cfg.DSM.Release<ISolverService>();
			return SolverUtil.FormattedName(cfg.Settings, com1) + " - " + SolverUtil.FormattedName(cfg.Settings, com2);
		}

		/// <summary>
		/// A null cfg works only for the first three types and SolverMatch; Location and the
		/// translated SolverMatch branch read from cfg.
		/// </summary>
		public static string ToString(WCfg cfg, FilterBase f)
		{
			switch (f.Type)
			{
				case FilterType.EML:
				case FilterType.RankingRange:
				case FilterType.CountryMinMax:

					return f.ToString();
				case FilterType.Location:
					FLocation fl = ((FLocation)(object)f);
					Location location = cfg.DSM.Get<ILocationService>().Get(fl.LocationID);

					cfg.DSM.Release<ILocationService>();

					// "???" is shown when the location id is not found.
					return location != null ? location.Name + " [" + location.CountryID + "]" : "???";

				case FilterType.Simple_WSC:

					FRankRange rr = ((FRankRange)(object)f);
					// e.g. From 1 and To 50 give "1-50".
					return String.Format("{0}-{1}", rr._From, rr._To);

				case FilterType.SolverMatch:

					FSolverMatch fsm = (FSolverMatch)f;

					if (cfg == null)
					{
						return fsm.Field.ToString() + " " + fsm.ComparisonType.ToString() + " '" + fsm.Value + "'";
					}
					else
					{
						return Translation(fsm.Field, cfg.XSM) + " " + Translation(fsm.ComparisonType, cfg.XSM) + " " + fsm.Value;
					}
				// Types with no case here, such as NoSimple_WSC, give an empty string.
				default:
					return string.Empty;
			}
		}

		/// <summary>
		/// Items are joined with " | ", e.g. "A | B"; a filter with no items is shown as "*".
		/// </summary>
		public static string ToString(WCfg cfg, Filter f)
		{
			string retValue = string.Empty;
			if (f.Items.Count == 0)
			{
				retValue = "*";
			}
			else
			{
				for (int i = 0; i < f.Items.Count; i++)
				{
					if (i > 0)
						retValue += " | ";
					retValue += ToString(cfg, f.Items[i]);
				}
			}
			return retValue;
		}


		/// <summary>
		/// Unlisted fields throw, unlike the FilterType overload, which returns an empty string.
		/// </summary>
		public static string Translation(ESolverField field, XStrManager xRM)
		{
			switch (field)
			{
				case ESolverField.Name:
					return xRM[EM.LB_Name];
				case ESolverField.Flags:
					return xRM[EM.LB_Flags];
				case ESolverField.Country:
					return xRM[EM.LB_Country];
				default:
					throw new Exception("This should never happen!");
			}
		}

		public static string Translation(EStringComparisonType type, XStrManager xRM)
		{
			switch (type)
			{
				case EStringComparisonType.STARTS_WITH:
					return xRM[EM.LB_STARTSAS];
				case EStringComparisonType.CONTAINS:
					return xRM[EM.LB_CONTAINS];
				case EStringComparisonType.EQUALS:
					return xRM[EM.LB_EQUALS];
				default:
					throw new Exception("This should never happen!");
			}
		}


		/// <summary>
		/// Without XSM, the raw enum name is returned. A NoSimple_WSC filter whose Span is 100 is
		/// labelled as Simple_WSC, so it gets the "(100)" suffix.
		/// </summary>
		public static string Description(WCfg cfg, FilterBase f)
		{
			if (cfg.XSM == null)
				return f.Type.ToString();

			FilterType t = f.Type;
			if (t == FilterType.NoSimple_WSC && ((FRankRange)(object)f).Span == 100)
				t = FilterType.Simple_WSC;

			return Translation(t, cfg.XSM);
		}

		public static string Translation(FilterType type, XStrManager xRM)
		{
			switch (type)
			{
				case FilterType.EML:
					return xRM[EM.LB_EML];
				case FilterType.Location:
					return xRM[EM.LB_LOCATION];
				case FilterType.NoSimple_WSC:
					return xRM[EM.LB_FILTERLIMIT] + "(50)";
				case FilterType.Simple_WSC:
					return xRM[EM.LB_FILTERLIMIT] + "(100)";
				case FilterType.RankingRange:
					return xRM[EM.LB_RANKING];
				case FilterType.SolverMatch:
					return xRM[EM.LB_COMPARETEXT];
				case FilterType.CountryMinMax:
					return xRM[EM.GEN_MIN_MAX];
				default:
					return String.Empty;
			}
		}

		/// <summary>
		/// Changes the given settings in place: removes the first filter with each of the IDs
		/// Custom1, Simple_WSC and NoSimple_WSC, sorts form positions by their numeric FormType,
		/// writes SETTINGS.bin, then makes stg the service's current settings.
		/// </summary>
		public static void Save(WCfg cfg, UserSetting stg)
		{
			if (stg.Filters.Items.Exists(x => x.ID == FilterID.Custom1.ToString()))
				stg.Filters.Items.Remove(stg.Filters.Items.First(x => x.ID == FilterID.Custom1.ToString()));

			if (stg.Filters.Items.Exists(x => x.ID == FilterID.Simple_WSC.ToString()))
				stg.Filters.Items.Remove(stg.Filters.Items.First(x => x.ID == FilterID.Simple_WSC.ToString()));

			if (stg.Filters.Items.Exists(x => x.ID == FilterID.NoSimple_WSC.ToString()))
				stg.Filters.Items.Remove(stg.Filters.Items.First(x => x.ID == FilterID.NoSimple_WSC.ToString()));

			// Sorting by the integer value of FormType keeps the written order independent of the
			// order in which positions were added.
			stg.FormPositions.Items.Sort((FormPosition x, FormPosition y) => { return ((int)x.FormType).CompareTo((int)y.FormType); });

			stg.ToBin(WCfgS.GetUserSettingsBinPath(cfg));
			cfg.DSM.Get<IUserSettingsService>().US = stg;
		}


		public static string GetUserSettingsXmlPath(WCfg cfg)
		{
			string uSettings = Path.Combine(cfg.EnvDir, "SETTINGS.xml");
			return uSettings;

		}

		public static string GetUserSettingsBinPath(WCfg cfg)
		{
			string BINuSettings = Path.Combine(cfg.EnvDir, "SETTINGS.bin");
			return BINuSettings;

		}



	}
}
