/*
 * Builds the localized headers and rule texts for an entitlement report section. Init stores the
 * section, builds a list of column keys paired with their translated captions, and returns that
 * list. As a side effect it appends to RulesTable one entry per entitlement alias, with text
 * chosen by the tournament's rules type. It then appends a second entry for each alias with a
 * fixed text, where only round 1 still depends on the rules type. If the tournament reports an
 * unknown rules type, Init throws before touching RulesTable.
 */
using System;
using System.Collections.Generic;
using MMProblem;
using Translation = MMUtil.Translation;

namespace IXVIRO.Common.Reports.EntitlementNS
{
    public class EntitlementSection
    {
        /// <summary>
        /// Init only appends to this list; it is not cleared here.
        /// </summary>
        public List<IXVIRO.Models.Reports.HeaderMap> RulesTable { get; set; } = new List<IXVIRO.Models.Reports.HeaderMap>();

        public EntitlementSection()
        {
        }

        public IXVIRO.Models.Reports.EntitlementNS.ERSection ER { get; set; }

        /// <summary>
        /// This returns the column caption list, not RulesTable; the rule texts go only into
        /// RulesTable.
        /// </summary>
        public List<IXVIRO.Models.Reports.HeaderMap> Init(WCfg cfg, XTournament xt,
            IXVIRO.Models.Reports.EntitlementNS.ERSection section)
        {
            ER = section;
            // Each HeaderMap pairs a fixed key with the caption that the configuration's indexer
            // returns for a translation code.
            var models = new List<IXVIRO.Models.Reports.HeaderMap>() {
                new IXVIRO.Models.Reports.HeaderMap("ActRq", cfg[Translation.EM.EM_ACT_RQ]),
                new IXVIRO.Models.Reports.HeaderMap("ALL", cfg[Translation.EM.EM_ALL]),
                new IXVIRO.Models.Reports.HeaderMap("Article", cfg[Translation.EM.EM_ARTICLE]),
                new IXVIRO.Models.Reports.HeaderMap("Cat.", cfg[Translation.EM.EM_CAT]),
                new IXVIRO.Models.Reports.HeaderMap("Content", cfg[Translation.EM.EM_CONTENT]),
                new IXVIRO.Models.Reports.HeaderMap("Country", cfg[Translation.EM.EM_COUNTRY]),
                new IXVIRO.Models.Reports.HeaderMap("EntRls", cfg[Translation.EM.EM_ENT_RLS]),
                new IXVIRO.Models.Reports.HeaderMap("ERW_EntVld",cfg[Translation.EM.EM_ER_ENT_VLD]),
                new IXVIRO.Models.Reports.HeaderMap("ERW_SlvNts", cfg[Translation.EM.EM_ER_SLV_NTS]),
                new IXVIRO.Models.Reports.HeaderMap("ERW_TmsNts", cfg[Translation.EM.EM_ER_TMS_NTS]),
                new IXVIRO.Models.Reports.HeaderMap("Juniors", cfg[Translation.EM.EM_JUNIORS]),
                new IXVIRO.Models.Reports.HeaderMap("Name", cfg[Translation.EM.EM_NAME]),
                new IXVIRO.Models.Reports.HeaderMap("RtgLstRnk", cfg[Translation.EM.EM_RATING_LIST_RANK]),
                new IXVIRO.Models.Reports.HeaderMap("Seniors", cfg[Translation.EM.EM_SENIORS]),
                new IXVIRO.Models.Reports.HeaderMap("Solvers", cfg[Translation.EM.EM_SOLVERS]),
                new IXVIRO.Models.Reports.HeaderMap("Teams", cfg[Translation.EM.EM_TEAMS]),
                new IXVIRO.Models.Reports.HeaderMap("Women", cfg[Translation.EM.EM_WOMEN]),
            };

            IXVIRO.Models.Enums.EntitlementRulesType erType = xt.GetEntitlementRulesType();
            // An unknown type is rejected before any rule entry is added, so RulesTable stays
            // unchanged when this throws.
            if (erType == IXVIRO.Models.Enums.EntitlementRulesType.Unknown)
            {
                throw new Exception("[EX-FB4B4E1A] UNEXPECTED!");
            }

            // The order of this array sets the order of the first thirteen rule entries.
            var entTypes = new IXVIRO.Models.Enums.EntitlementType[] {
                IXVIRO.Models.Enums.EntitlementType.EntRound1FMF,
                IXVIRO.Models.Enums.EntitlementType.EntRound2FMFSF,
                IXVIRO.Models.Enums.EntitlementType.EntRound3F,
                IXVIRO.Models.Enums.EntitlementType.EntRound3Score,
                IXVIRO.Models.Enums.EntitlementType.EntRound4F,
                IXVIRO.Models.Enums.EntitlementType.EntRound4Score,
                IXVIRO.Models.Enums.EntitlementType.EntRound5,
                IXVIRO.Models.Enums.EntitlementType.EntRoundN,
                IXVIRO.Models.Enums.EntitlementType.EntRound1Score,
                IXVIRO.Models.Enums.EntitlementType.EntRound2Score,
                IXVIRO.Models.Enums.EntitlementType.EntThreeMoreRounds,
                IXVIRO.Models.Enums.EntitlementType.EntThreeRounds,
                IXVIRO.Models.Enums.EntitlementType.EntFourMoreRounds
            };
            foreach (var et in entTypes)
            {
                // EntitlementAliasMap supplies the alias key, and GetEMCode picks the translation
                // code for this entitlement under the tournament's rules type.
                RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(IXVIRO.Models.CO.EntitlementAliasMap[et],
                    cfg[IXVIRO.Models.CO.GetEMCode(et, erType)]));
            }

            // From here on, each alias is added a second time. For the two round 1 aliases the
            // text depends on the rules type: New_2024 uses the 2025 codes and Old uses the older
            // ones. Any other type adds no entry for these aliases.
            string cap = IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntRound1FMF];
            switch (erType)
            {
                case IXVIRO.Models.Enums.EntitlementRulesType.New_2024:
                    RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(cap, cfg[Translation.EM.EM_ENT_ROUND1_F2025]));
                    break;
                case IXVIRO.Models.Enums.EntitlementRulesType.Old:
                    RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(cap, cfg[Translation.EM.EM_ENT_ROUND1_F]));
                    break;
            }

            // Each remaining alias gets one fixed translation code, whatever the rules type.
            RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(
                IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntRound2FMFSF],
                cfg[Translation.EM.EM_ENT_ROUND2_FMFSF]));
            RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(
                IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntRound3F],
                cfg[Translation.EM.EM_ENT_ROUND3_F]));
            RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(
                IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntRound3Score],
                cfg[Translation.EM.EM_ENT_ROUND3_SCORE]));
            RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(
                IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntRound4F],
                cfg[Translation.EM.EM_ENT_ROUND4_F]));
            RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(
                IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntRound4Score],
                cfg[Translation.EM.EM_ENT_ROUND4_SCORE]));
            RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(
                IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntRound5],
                cfg[Translation.EM.EM_ENT_ROUND5]));
            RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(
                IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntRoundN],
                cfg[Translation.EM.EM_ENT_ROUNDN]));

            cap = IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntRound1Score];
            switch (erType)
            {
                case IXVIRO.Models.Enums.EntitlementRulesType.New_2024:
                    RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(cap, cfg[Translation.EM.EM_ENT_ROUND1_SCORE_2025]));
                    break;
                case IXVIRO.Models.Enums.EntitlementRulesType.Old:
                    RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(cap, cfg[Translation.EM.EM_ENT_ROUND1_SCORE]));
                    break;
            }
            // With New_2024 or Old, one call makes RulesTable 13 + 13 = 26 entries longer. Any
            // other rules type adds 24, since both switches add nothing.
            RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(
                IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntRound2Score],
                cfg[Translation.EM.EM_ENT_ROUND2_SCORE]));
            RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(
                IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntThreeMoreRounds],
                cfg[Translation.EM.EM_ENT_THREE_MORE_ROUNDS]));
            RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(
                IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntThreeRounds],
                cfg[Translation.EM.EM_ENT_THREE_ROUNDS]));
            RulesTable.Add(new IXVIRO.Models.Reports.HeaderMap(
                IXVIRO.Models.CO.EntitlementAliasMap[IXVIRO.Models.Enums.EntitlementType.EntFourMoreRounds],
                cfg[Translation.EM.EM_ENT_FOUR_MORE_ROUNDS]));

            return models;
        }
    }
}
