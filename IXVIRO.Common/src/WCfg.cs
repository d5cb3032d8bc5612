/*
 * Holds the application's shared configuration. It derives data, temp and report folder paths from
 * DataDir, and it lazily loads database-backed lists and settings into fields. Every database read
 * goes through DSM, which is built on first use from DataDBPath, Settings and XSM. DataDir must
 * therefore be assigned before any of these is touched, because Path.Combine throws on a null
 * DataDir. Most loaders take a service from DSM, call it once, release it and keep the result
 * until the matching Reset method nulls the field. User settings are read from disk rather than
 * the database: an XML file is migrated to a binary one, and unreadable files are recovered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MMProblem;
using MMProblem.Programs;
using MMUtil;
using MMUtil.Translation;
using IXVIRO.Models;
using IXVIRO.Models.DB.AdminDatas;
using IXVIRO.Models.DB.Countries;
using IXVIRO.Models.DB.Leagues.LeagueTypeNS;
using IXVIRO.Models.DB.Locations;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.ConfigData.Cultures;
using IXVIRO.Models.ConfigData.DataVersions;
using IXVIRO.Models.ConfigData.KeyDates;
using IXVIRO.Models.ConfigData.Tags;
using IXVIRO.Models.ConfigData.Templates;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Helpers.Documents;
using IXVIRO.Models.Setting.Filters;
using IXVIRO.Models.Setting.USerSettings;
using IXVIRO.Services;
using IXVIRO.Services.DB;
using IXVIRO.Services.DB.Admin;
using IXVIRO.Services.DB.ConfigData;
using IXVIRO.Services.DB.Countries;
using IXVIRO.Services.DB.General;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Services.DB.Tournaments;
using IXVIRO.Services.DB.Documents;
using IXVIRO.Services.DB.Leagues;
using IXVIRO.Services.DB.Locations;
using IXVIRO.Services.DB.Tags;
using IXVIRO.Util;
using IXVIRO.Models.Settings.Common;

namespace IXVIRO.Common
{
    /// <summary>
    /// Caches live in plain fields with no locking. Each one is filled on first read and cleared
    /// only by its Reset method or, for a few, by a property setter.
    /// </summary>
    public class WCfg
    {
        private AdminData _adminData;
        private CommonSettings _commonSettings;
        private CountryList _countries;
        private CultureInfoList _cultures;
        private string _dataDbPath;
        private string mDataDir;
        /// <summary>
        /// Unlike the per-call services, the IDBContext is taken from DSM once, kept in _db and
        /// never released here; MaxRatingPeriod queries through it.
        /// </summary>
        private DbSvcMgr _dbSvcMgr; private IDBContext _db;
        private MDocumentList _docs;
        private string _envDir;
        /// <summary>
        /// Nullable, so "not checked yet" (null) is kept apart from "checked and not installed"
        /// (false).
        /// </summary>
        private bool? mIsExcelInstalled;
        private KeyDateItemList _keyDates;
        /// <summary>
        /// DateTime cannot be null, so a separate flag marks whether the cached key date has been
        /// read. ResetKeyDates clears both flags together with the list.
        /// </summary>
        private bool _rhodes2021Initialized;
        private DateTime _rhodes2021Changes;
        private bool _expPeriod5to3Initialized;
        private DateTime _expPeriod5to3;
        private LocationList mLocations;
        private MinRequiredVersion mMinVersion;
        private string mMsgsDBConn;
        private LeagueTypeList _leagueTypes;
        private string _photosDir;
        private MMVersion _stmbVersion;
        private UserSetting _userSetting;
        private SolverCountryList _solverCountries;
        private MTagIndexList _tagIndex;
        private string _tempDir;
        private TournamentInfoList mTournaments;
        private MTemplates mTemplates;

        /// <summary>
        /// Defaults the selected period to the current UTC year and month, so a fresh instance
        /// never starts at zero.
        /// </summary>
        public WCfg()
        {
            var now = DateTime.UtcNow;

            SelectedYear = now.Year;
            SelectedMonth = now.Month;
        }

        public AdminData AdminData
        {
            get
            {
                // Loaded once through a short-lived IAdminService and kept for the lifetime of the
                // instance; this class has no reset for it.
                if (_adminData == null)
                {
                    IAdminService dbService = DSM.Get<IAdminService>();
                    _adminData = dbService.GetAdminData();
                    DSM.Release<IAdminService>();
                }

                return _adminData;
            }
        }

        public string AppliedFixesDir
        {
            get
            {
                // These DataDir-relative paths are rebuilt on every read and never created here,
                // so callers must ensure the folders exist.
                return Path.Combine(DataDir, "APPLIED-FIXES");
            }
        }

        public string ConfigTablesDir
        {
            get
            {
                return Path.Combine(DataDir, "CONFIG.TABLES");
            }
        }

        public CommonSettings CommonSettings
        {
            get
            {
                // A missing blob (null) and a blob that CommonSettings.From cannot parse are both
                // replaced by defaults. The defaults are saved back, so later loads find a valid
                // blob. The service is released on every path.
                if (_commonSettings == null)
                {
                    IConfigDataService dbService = DSM.Get<IConfigDataService>();
                    Byte[] bytes = dbService.Get("COMMON-SETTINGS");
                    Boolean doIt = false;

                    if (bytes == null)
                    {
                        doIt = true;
                    }
                    else
                    {
                        try
                        {
                            _commonSettings = CommonSettings.From(bytes);
                        }
                        catch (Exception)
                        {
                            doIt = true;
                        }
                    }

                    if (doIt)
                    {
                        _commonSettings = new CommonSettings();
                        dbService.Save("COMMON-SETTINGS", _commonSettings.ToBytes());
                    }

                    DSM.Release<IConfigDataService>();
                }

                return _commonSettings;
            }
        }

        /// <summary>
        /// Drops the cached object without saving it. The next read reloads from the database, so
        /// any unsaved edits are lost.
        /// </summary>
        public void ResetCommonSettings()
        {
            _commonSettings = null;
        }

        public void SaveCommonSettings()
        {
            // Edits made on the object returned by CommonSettings are persisted only here. If
            // nothing was ever loaded, there is nothing to write and the call does nothing.
            if (_commonSettings != null)
            {
                IConfigDataService dbService = DSM.Get<IConfigDataService>();
                dbService.Save("COMMON-SETTINGS", _commonSettings.ToBytes());
                DSM.Release<IConfigDataService>();
            }
        }

        public CountryList Countries
        {
            get
            {
                if (_countries == null)
                {
                    ICountryService dbService = DSM.Get<ICountryService>();
                    _countries = dbService.Get();

                    ISolverService dbsService = DSM.Get<ISolverService>();
                    // Reading Settings here may trigger the user-settings load from disk. When
                    // ShowAllCountries is false, the list is narrowed to symbols that occur among
                    // solvers, plus the two fixed symbols "???" and "---". For example, if solvers
                    // only use "A" and "B", the result keeps A, B, ??? and --- (those present in
                    // the country table).
                    if (!Settings.ShowAllCountries)
                    {
                        DSM.Release<ICountryService>();
                        List<String> sCountries = dbsService.GetDistinctSolverCountries();
                        DSM.Release<ISolverService>();
                        sCountries.Add("???");
                        sCountries.Add("---");
                        _countries.Items = _countries.Items.Where(x => sCountries.Contains(x.Symbol)).ToList();
                    }
                }
                return _countries;
            }
        }

        /// <summary>
        /// The ShowAllCountries filter is applied only at load time, so a change to that setting
        /// takes effect only after this reset.
        /// </summary>
        public void ResetCountries()
        {
            _countries = null;
        }

        public CultureInfoList Cultures
        {
            get
            {
                if (_cultures == null)
                {
                    IGeneralService dbService = DSM.Get<IGeneralService>();
                    _cultures = dbService.GetCultureInfoList();
                    DSM.Release<IGeneralService>();
                }
                return _cultures;
            }
        }

        public String DataDBPath
        {
            get
            {
                // The file's existence is checked only on the first read. Once the path is cached,
                // a later deletion is not noticed here.
                if (_dataDbPath == null)
                {
                    _dataDbPath = Path.Combine(DataDir, "data.db");
                    if (!File.Exists(_dataDbPath))
                    {
                        throw new InvalidProgramException("[EX-3614868F] Missing file: " + _dataDbPath);
                    }
                }
                return _dataDbPath;
            }
        }

        public string DataDir
        {
            get { return mDataDir; }
            set
            {
                // Throws when the folder does not exist. It clears only the cached TempDir, so the
                // next TempDir read rebuilds it from the new location. EnvDir, DataDBPath and
                // PhotosDir keep the values they cached before.
                if (!Directory.Exists(value))
                {
                    throw new InvalidProgramException("[EX-290D37B8] Missing directory: " + value);
                }
                mDataDir = value;
                _tempDir = null;
            }
        }

        public DataVersion DataVersion
        {
            get
            {
                // Not cached: every read queries the database again through a fresh service.
                IGeneralService dbService = DSM.Get<IGeneralService>();
                DataVersion version = dbService.GetDataVersion();
                DSM.Release<IGeneralService>();
                return version;
            }
        }

        public DbSvcMgr DSM
        {
            get
            {
                // Created once, on first use. It receives DataDBPath, Settings and XSM as they are
                // at that moment, so DataDir has to be set by then.
                return _dbSvcMgr ?? (_dbSvcMgr = new DbSvcMgr(DataDBPath, Settings, XSM));
            }
        }

        public IDBContext DB
        {
            get
            {
                // Obtained once and held for the whole lifetime of the instance.
                if (_db == null)
                {
                    _db = DSM.Get<IDBContext>();
                }
                return _db;
            }
        }

        public string DeletedDir
        {
            get
            {
                return Path.Combine(DataDir, "DELETED");
            }
        }

        public string Director { get; set; }

        public MDocumentList Docs
        {
            get
            {
                if (_docs == null)
                {
                    IDocumentService dbService = DSM.Get<IDocumentService>();
                    _docs = dbService.Get();
                    DSM.Release<IDocumentService>();
                }
                return _docs;
            }
        }

        public void ResetDocs()
        {
            _docs = null;
        }

        public string EnvDir
        {
            get
            {
                // EnvDir is the grandparent of DataDir; for example, DataDir "D:\A\B\C" gives
                // "D:\A". DataDir must sit at least two levels below a root, or Parent returns
                // null. The value is cached and is not refreshed when DataDir changes.
                if (_envDir == null)
                {
                    DirectoryInfo di = new DirectoryInfo(DataDir);
                    _envDir = di.Parent.Parent.FullName;
                }
                return _envDir;
            }

        }
        public string FixesDir { get; set; }

        public SolverList ImportedSolvers { get; set; }

        public string InboxDir
        {
            get
            {
                // The INBOX, OUTBOX and REPORTS folders are created by TempDir's first read, so
                // these getters only combine paths.
                return Path.Combine(TempDir, "INBOX");
            }
        }

        public string LogsDir
        {
            get
            {
                return Path.Combine(DataDir, "LOGS");
            }
        }

        public bool IsExcelInstalled
        {
            get
            {
                if (!mIsExcelInstalled.HasValue)
                {
                    // GetTypeFromProgID returns null when the ProgID is not registered. The answer
                    // stays cached until ResetIsExcelInstalled, so an installation made while the
                    // program runs is seen only after a reset.
                    Type excelObjType = Type.GetTypeFromProgID("Excel.Application");
                    mIsExcelInstalled = excelObjType != null;
                }
                return mIsExcelInstalled.Value;
            }
        }


        public void ResetIsExcelInstalled()
        {
            mIsExcelInstalled = null;
        }

        public KeyDateItemList KeyDates
        {
            get
            {
                if (_keyDates == null)
                {
                    IAdminService dbService = DSM.Get<IAdminService>();
                    _keyDates = dbService.CreateKeyDateItemList();
                    DSM.Release<IAdminService>();
                }
                return _keyDates;
            }
        }

        #region Key dates!

        public DateTime Rhodes2021Changes
        {
            get
            {
                if (!_rhodes2021Initialized)
                {
                    _rhodes2021Initialized = true;
                    // Reads the key date through the lazily loaded KeyDates list, which may hit
                    // the database on first use.
                    _rhodes2021Changes = KeyDates[EKeyDatesKey.Rhodes2021ChangesBegin];
                }

                return _rhodes2021Changes;
            }
        }

        public DateTime ExpPeriod5to3
        {
            get
            {
                if (!_expPeriod5to3Initialized)
                {
                    _expPeriod5to3Initialized = true;
                    _expPeriod5to3 = KeyDates[EKeyDatesKey.Exp_Per_5_to_3];
                }

                return _expPeriod5to3;
            }
        }

        /// <summary>
        /// After this reset, the list and both derived dates are reloaded from the database on
        /// their next reads.
        /// </summary>
        public void ResetKeyDates()
        {
            _keyDates = null;
            _rhodes2021Initialized = false;
            _expPeriod5to3Initialized = false;
        }

        #endregion


        public LocationList Locations
        {
            get
            {
                if (mLocations == null)
                {
                    ILocationService dbService = DSM.Get<ILocationService>();
                    mLocations = dbService.Get();
                    DSM.Release<ILocationService>();
                }
                return mLocations;
            }
        }

        public void ResetLocations()
        {
            mLocations = null;
        }

        public MinRequiredVersion MinVersion
        {
            get
            {
                if (mMinVersion == null)
                {
                    // If no value has been assigned, a default instance is created on first read
                    // and kept.
                    mMinVersion = new MinRequiredVersion();
                }
                return mMinVersion;
            }
            set
            {
                mMinVersion = value;
            }
        }

        public string MsgsDBConn
        {
            get
            {
                if (mMsgsDBConn == null)
                {
                    // There is no default value, so startup code must assign this before any read.
                    throw new InvalidProgramException("[EX-DA1990DF] Try to use uninitialized prop 'MsgsDBConn'");
                }
                return mMsgsDBConn;
            }
            set
            {
                // Null, empty and whitespace-only strings are rejected; the stored value is left
                // unchanged when this throws.
                if (String.IsNullOrWhiteSpace(value))
                {
                    throw new InvalidProgramException("[EX-32C62845] Invalid DB connection string!");
                }
                mMsgsDBConn = value;
            }
        }

        public LeagueTypeList LeagueTypes
        {
            get
            {
                if (_leagueTypes == null)
                {
                    ILeagueService dbService = DSM.Get<ILeagueService>();
                    _leagueTypes = dbService.GetAllTypes();
                    DSM.Release<ILeagueService>();
                }
                return _leagueTypes;
            }
        }

        public void ResetLeagueTypes()
        {
            _leagueTypes = null;
        }

        public string OpenTxt
        {
            get
            {
                return Path.Combine(TempDir, "OPEN.TXT");
            }
        }

        public string OutboxDir
        {
            get
            {
                return Path.Combine(TempDir, "OUTBOX");
            }
        }

        public string PhotosDir
        {
            get
            {
                if (_photosDir == null)
                {
                    // Resolves to EnvDir\TEMP\REPORTS\PHOTOS. The folder is created on first read,
                    // and the path is cached after that.
                    _photosDir = Path.Combine(ReportsDir, "PHOTOS");
                    WUtil.EnsureDirExists(_photosDir, false);
                }
                return _photosDir;
            }
        }

        public MMVersion StmbVersion
        {
            get
            {
                if (_stmbVersion == null)
                {
                    // Must be assigned at startup; any earlier read throws.
                    throw new InvalidProgramException("[EX-238EBB8F] Program version is not initialized!");
                }
                return _stmbVersion;
            }
            set
            {
                _stmbVersion = value;
            }
        }

        public Int32 MaxRatingPeriod
        {
            get
            {
                // Not cached: each read runs MAX(id) over RatingList through the long-lived DB
                // context.
                return DB.ExecIntQuery("SELECT MAX(id) FROM RatingList");
            }
        }

        public string ReportsDir
        {
            get
            {
                return Path.Combine(TempDir, "REPORTS");
            }
        }

        public string ResourcesDir { get; set; }

        public int SelectedMonth { get; set; }
        public int SelectedYear { get; set; }

        public UserSetting Settings
        {
            get
            {
                if (_userSetting == null)
                {
                    // Where these paths point is decided by WCfgS. The load order is: XML file if
                    // it exists, then the binary file, then fresh defaults.
                    String settingsBinPath = WCfgS.GetUserSettingsBinPath(this);
                    String settingsXmlPath = WCfgS.GetUserSettingsXmlPath(this);

                    // An existing XML file takes priority. If it loads, either directly or after
                    // TryToFixSettingsXmlFile repairs it, it is saved as binary and the XML file
                    // is deleted. If it still fails, the code falls through to the binary file and
                    // leaves the XML file in place, so it is retried on the next load.
                    if (File.Exists(settingsXmlPath))
                    {
                        try
                        {
                            _userSetting = WCfgS.UserSettingsFromXmlFile(this, settingsXmlPath);
                        }
                        catch (Exception)
                        {
                            if (!WCfgS.TryToFixSettingsXmlFile(this, settingsXmlPath))
                            {
                                _userSetting = null;
                            }
                            else
                            {
                                try
                                {
                                    _userSetting = WCfgS.UserSettingsFromXmlFile(this, settingsXmlPath);
                                }
                                catch (Exception)
                                {
                                    _userSetting = null;
                                }
                            }
                        }
                    }

                    if (_userSetting != null)
                    {
                        _userSetting.ToBin(settingsBinPath);
                        File.Delete(settingsXmlPath);
                    }
                    else if (File.Exists(settingsBinPath))
                    {
                        try
                        {
                            _userSetting = UserSetting.FromBin(settingsBinPath);
                            // Reading PopeyeEnabled dereferences SolvingOptions inside the try. A
                            // deserialized object without usable SolvingOptions therefore takes
                            // the recovery path here instead of failing later. The value itself is
                            // unused.
                            Boolean res = _userSetting.SolvingOptions.PopeyeEnabled;
                        }
                        catch (Exception e1)
                        {
                            // The damaged file is copied to a name like
                            // "X.bin.BACKUP.<stamp>.bin". ChangeExtension then gives the matching
                            // "X.bin.BACKUP.<stamp>.txt" for the exception text. Failures while
                            // backing up are swallowed, so recovery continues and defaults
                            // overwrite the binary file.
                            String backupPath = String.Format("{0}.BACKUP.{1:yyyy-MM-dd-mm-ss}.bin",
                                                              settingsBinPath, DateTime.UtcNow);
                            try
                            {
                                File.Copy(settingsBinPath, backupPath);
                                File.WriteAllText(Path.ChangeExtension(backupPath, "txt"), e1.ToString());
                            }
                            catch
                            { }
                            _userSetting = new UserSetting();
                            _userSetting.ToBin(settingsBinPath);
                        }
                    }
                    else
                    {
                        // With no settings file at all, defaults are written immediately, so the
                        // binary file exists on the next start.
                        _userSetting = new UserSetting();
                        _userSetting.ToBin(settingsBinPath);
                    }

                    // ensure all filters have to be presented in UserSettings
                    foreach (FilterID fID in Enum.GetValues(typeof(FilterID)))
                    {
                        // The Filters indexer yields null for an unknown ID. Each FilterID member
                        // without a stored Filter gets an empty one keyed by the enum name, so
                        // lookups by enum name find an entry afterwards.
                        if (_userSetting.Filters[fID.ToString()] == null)
                        {
                            _userSetting.Filters.Items.Add(new Filter() { ID = fID.ToString() });
                        }
                    }
                }

                // This check sits outside the load block and runs on every read, so a Popeye file
                // removed while running is noticed on the next access. Only the path is cleared;
                // PopeyeEnabled stays as it was.
                if (_userSetting.SolvingOptions.PopeyeEnabled
                    && !File.Exists(_userSetting.SolvingOptions[EProgram.Popeye].Path))
                {
                    _userSetting.SolvingOptions[EProgram.Popeye].Path = string.Empty;
                }

                return _userSetting;
            }
        }

        public SolverCountryList SolverCountries
        {
            get
            {
                if (_solverCountries == null)
                {
                    ISolverService dbService = DSM.Get<ISolverService>();
                    // Kept until ResetSolverCountries; the service is released right after the
                    // single call.
                    _solverCountries = dbService.GetSolverCountryList(null);
                    DSM.Release<ISolverService>();
                }
                return _solverCountries;
            }
        }

        public void ResetSolverCountries()
        {
            _solverCountries = null;
        }

        public MTagIndexList Tags
        {
            get
            {
                if (_tagIndex == null)
                {
                    ITagService dbService = DSM.Get<ITagService>();
                    _tagIndex = dbService.GetIndex();
                    DSM.Release<ITagService>();
                }
                return _tagIndex;
            }
        }

        public void ResetTagIndex()
        {
            _tagIndex = null;
        }

        public string TempDir
        {
            get
            {
                if (_tempDir == null)
                {
                    // TEMP is created under EnvDir together with INBOX, OUTBOX and REPORTS, but
                    // only when the cache is empty. Folders deleted later are not recreated until
                    // a DataDir assignment clears _tempDir.
                    _tempDir = Path.Combine(EnvDir, "TEMP");
                    WUtil.EnsureDirExists(_tempDir, false);

                    String[] dirs = new String[] {"INBOX", "OUTBOX", "REPORTS"};
                    foreach (String d in dirs)
                    {
                        String p = Path.Combine(_tempDir, d);
                        WUtil.EnsureDirExists(p, false);
                    }
                }
                return _tempDir;
            }
        }

        public TournamentInfoList Tournaments
        {
            get
            {
                if (mTournaments == null)
                {
                    ITournamentService dbService = DSM.Get<ITournamentService>();
                    // Names are formatted with Settings.NameFormat at load time, so after
                    // NameFormat changes the list must be rebuilt through ResetTournaments.
                    mTournaments = dbService.GetInfoList(DateTime.MaxValue, null, Settings.NameFormat);
                    DSM.Release<ITournamentService>();
                }
                return mTournaments;
            }
        }

        public void ResetTournaments()
        {
            mTournaments = null;
        }

        public string TournamentsDir
        {
            get
            {
                return Path.Combine(DataDir, "TOURNAMENTS");
            }
        }

        public MTemplates Templates
        {
            get
            {
                if (mTemplates == null)
                {
                    // Same recovery as CommonSettings: a missing or unparseable TEMPLATES blob is
                    // replaced by DefaultTemplates, which are saved back.
                    IConfigDataService dbService = DSM.Get<IConfigDataService>();
                    Byte[] bytes = dbService.Get("TEMPLATES");
                    Boolean doIt = false;

                    if (bytes == null)
                    {
                        doIt = true;
                    }
                    else
                    {
                        try
                        {
                            mTemplates = MTemplates.FromBytes(bytes);
                        }
                        catch (Exception)
                        {
                            doIt = true;
                        }
                    }

                    if (doIt)
                    {
                        mTemplates = MTemplates.DefaultTemplates;
                        dbService.Save("TEMPLATES", mTemplates.ToBytes());
                    }

                    DSM.Release<IConfigDataService>();
                }

                return mTemplates;
            }
            set
            {
                // A null value is ignored and the cache is left as it is. Otherwise the value is
                // persisted and the cache dropped, so the next get returns an object read back
                // from the stored bytes, not the instance that was passed in.
                if (value != null)
                {
                    IConfigDataService dbService = DSM.Get<IConfigDataService>();
                    dbService.Save("TEMPLATES", value.ToBytes());
                    DSM.Release<IConfigDataService>();
                    mTemplates = null;
                }
            }
        }

        public void ResetTemplates()
        {
            mTemplates = null;
        }

        public string WfccTxtDir { get; set; }

        public Boolean HasInternet { get; set; }

        public String StartupDir { get; set; }
        public String StartupPath { get; set; }

        public String ChmPath { get { return "file://" + Path.Combine(StartupPath, "WFCCTM.chm"); } }

        #region TRANSLATION & LANGUAGE
        public ELanguage Language { get; set; }
        public EMode Mode { get; set; }
        public Boolean WscAdmin { get; set; }
        public Boolean IsWsc { get; set; }
        public Boolean IsTest { get; set; }
        public Boolean IsMaster { get; set; }
        public Boolean IsAdmin { get { return Mode == EMode.Admin; } }
        public Int32 Level
        {
            get
            {
                // User maps to 0 and Active to 1. Every other mode gives 3 when IsMaster is set,
                // otherwise 2; for example, Admin without IsMaster yields 2.
                switch (Mode)
                {
                    case EMode.User: return 0;
                    case EMode.Active: return 1;
                    default: if (IsMaster) { return 3; } else { return 2; }
                }
            }
        }
        private StringsManager.StrManager _SM;
        public StringsManager.StrManager SM
        {
            set
            {
                // XSM has a private setter, so assigning SM is the only way to replace it. A DSM
                // that was already built keeps the XSM it received.
                _SM = value;
                XSM = new XStrManager(_SM);
            }
            get
            {
                return _SM;
            }
        }
        public XStrManager XSM { get; private set; }

        public String this[EM msgID]
        {
            get
            {
                // Delegates to XSM, which stays null until SM is assigned; reading this before
                // that throws NullReferenceException.
                return XSM[msgID];
            }
        }

        public Boolean ShowTranslation
        {
            // True only when the translation info of SM reports Development status.
            get { return SM.TI.Status == StringsManager.ETranslationStatus.Development; }
        }

        #endregion


    }
}
