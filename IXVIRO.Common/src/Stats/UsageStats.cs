/*
 * Counts usage per director and language. Initialize loads the director names list, sets each
 * director's display name, then folds every director-ID usage record into Items through
 * AddUsageItem. Finally it sorts the result.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using IXVIRO.Models;
using IXVIRO.Models.Enums;
using IXVIRO.Models.DB.Directors;
using IXVIRO.Models.Helpers;
using IXVIRO.Models.Reports;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Stats.Usages;

using IXVIRO.Services.DB.Admin;
using IXVIRO.Services.DB.Directors;
using IXVIRO.Services.DB.LogFiles;

#endregion

namespace IXVIRO.Common.Stats
{
    public class UsageStats: StatsBase
    {
        #region Public Properties

        // L == Usage List
        [XmlArray(ElementName = "L")]
        [XmlArrayItem(ElementName = "I")]
        public List<UsageItem> Items { get; set; } = new();

		#endregion

        #region Constructors

        public UsageStats() : base() { }

        public UsageStats(WCfg cfg, StatsArgs args) : base(cfg, args) { }

        #endregion

        #region Public Methods

        public override string GetReportName(StatsArgs args)
        {
            return "UsageStatistics";
        }

        /// <summary>
        /// Items are keyed by the pair of DirectorID and language, so one director using two
        /// languages gets two items. A new item with id "-" gets Name "-" without a lookup. Any
        /// other id is looked up in directors and converted with ToString, so it must be present in
        /// the names list.
        /// </summary>
        private void AddUsageItem(DirectorNamesList directors, string id, ELanguage language)
        {
            if (Items.Exists(x => (x.DirectorID == id)&&(x.Language == language)))
            {
                var it = Items.Find(x => (x.DirectorID == id) && (x.Language == language));
                ++it.Count;
            }
            else
            {
                Items.Add(new()
                {
                    DirectorID = id,
                    Name = id == "-" ? "-" : directors[id].ToString(),
                    Language = language,
                    Count = 1
                });
            }
        }

        public override void Initialize(StatsArgs args)
        {
            // Get directors
            var directors = _cfg.DSM.Get<IDirectorService>().GetNamesList(DateTime.MinValue);
            _cfg.DSM.Release<IDirectorService>();
            // The third argument to WU.GetStrBySettings2 is true only for directors whose Country
            // is "SRB".
            foreach (var it in directors.Items)
                it.DisplayName = WU.GetStrBySettings2(_cfg, it.Name, it.OName, it.Country=="SRB");

            // Get usages
            IAdminService adminService = _cfg.DSM.Get<IAdminService>();
            var usages = adminService.Usage(EUsageQueryType.DirectorID);
            foreach (UserIDCultureInfoIDPair cur in usages)
                AddUsageItem(directors, cur.UserID, WC.mCultureIdLanguageMap[cur.CultureInfoID]);

            _cfg.DSM.Release<IAdminService>();

            // Sorting is by Count descending, then Name, then language, so items with equal counts
            // are listed by director name.
            Items = Items.OrderByDescending(x=>x.Count)
                .ThenBy(x=>x.Name)
                .ThenBy(x => x.Language)
                .ToList();
        }

        #endregion
    }
}
