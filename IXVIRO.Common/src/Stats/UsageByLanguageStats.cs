/*
 * Counts how often each language was used on the input form and on the list form, keeping each
 * language's number of uses and latest date seen. Initialize runs two usage queries through the
 * admin service and folds each record into Items or LItems by language. It then releases the
 * service and sorts both lists.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using IXVIRO.Models;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Helpers;
using IXVIRO.Models.Reports;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Stats.Usages;

using IXVIRO.Services.DB.Admin;
using IXVIRO.Services.DB.LogFiles;
#endregion

namespace IXVIRO.Common.Stats
{
    public class UsageByLanguageStats: StatsBase
    {
        #region Public Properties

        /// <summary>
        /// Items gets input-form usage, serialized as L and I. LItems below gets list-form usage,
        /// serialized as L2 and I2.
        /// </summary>
        [XmlArray(ElementName = "L")]
        [XmlArrayItem(ElementName = "I")]
        public List<UsageByLanguageItem> Items { get; set; } = new();

        [XmlArray(ElementName = "L2")]
        [XmlArrayItem(ElementName = "I2")]
        public List<UsageByLanguageItem> LItems { get; set; } = new();

        #endregion

        #region Constructors

        public UsageByLanguageStats() : base() { }

        public UsageByLanguageStats(WCfg cfg, StatsArgs args) : base(cfg, args) { }

        #endregion

        #region Public Methods

        public override string GetReportName(StatsArgs args)
        {
            return "UsageByLanguageStatistics";
        }

        public override void Initialize(StatsArgs args)
        {
            IAdminService adminService = _cfg.DSM.Get<IAdminService>();
            var usages = adminService.Usage(EUsageQueryType.InputForm);
            foreach (UserIDCultureInfoIDPair cur in usages)
            {
                // Each record's CultureInfoID is mapped to a language through
                // WC.mCultureIdLanguageMap, so culture IDs that map to the same language are
                // counted together.
                ELanguage lng = WC.mCultureIdLanguageMap[cur.CultureInfoID];
                if (Items.Exists(x => x.Language == lng))
                {
                    UsageByLanguageItem oi = Items.Find(x => x.Language == lng);
                    ++oi.Count;

                    // Only a later date replaces LastTimeUsed. Records dated day 5, day 2 and day
                    // 9 leave Count 3 and LastTimeUsed day 9, because day 2 never replaces day 5.
                    if (oi.LastTimeUsed.Date < cur.Date)
                        oi.LastTimeUsed = new MMUtil.WDate(cur.Date);
                }
                else
                {
                    Items.Add(new()
                    {
                        Language = lng,
                        Count = 1,
                        LastTimeUsed = new MMUtil.WDate(cur.Date)
                    });
                }
            }

            // The same fold is repeated for list-form usage into LItems, with the admin service
            // still held from the first query.
            usages = adminService.Usage(EUsageQueryType.ListForm);
            foreach (UserIDCultureInfoIDPair cur in usages)
            {
                ELanguage lng = WC.mCultureIdLanguageMap[cur.CultureInfoID];
                if (LItems.Exists(x => x.Language == lng))
                {
                    UsageByLanguageItem oi = LItems.Find(x => x.Language == lng);
                    ++oi.Count;

                    if (oi.LastTimeUsed.Date < cur.Date)
                        oi.LastTimeUsed = new MMUtil.WDate(cur.Date);
                }
                else
                {
                    LItems.Add(new()
                    {
                        Language = lng,
                        Count = 1,
                        LastTimeUsed = new MMUtil.WDate(cur.Date)
                    });
                }
            }
            _cfg.DSM.Release<IAdminService>();

            // Both lists are sorted by Count descending, with ties broken by ELanguage value.
            // Counts 7, 7 and 2 put the two languages with 7 first, in enum order.
            Items = Items.OrderByDescending(x => x.Count)
                .ThenBy(x => x.Language)
                .ToList();

            LItems = LItems.OrderByDescending(x => x.Count)
                .ThenBy(x => x.Language)
                .ToList();
        }

        #endregion
    }
}
