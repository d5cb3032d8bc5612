/*
 * Applies a norm rule that passes only when the tournament's top-five average rating is strictly
 * above the limit for the given title. The second overload runs the first and records its outcome
 * as a row in a table.
 */
using IXVIRO.Models.DB.Rules;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Helpers;
using MMUtil.Translation;

namespace IXVIRO.Common.Rules
{
    public class N2Top5AvgRules : RulesEngineBase
    {
        public override int MinNormQualifyingGroup => 1;

        public override bool Is_N2_Ok(string title, out string val, out EM msgId, out float limit)
        {
            limit = GetLimitRating(title);

            float rating = Tourney.IndividualResults.TopFiveAverageRating;            
            
            val = rating.ToString("0.00");
            // The message ID is looked up by the key "N2B_" followed by the title, so each title
            // needs its own entry in that map.
            msgId = IXVIRO.Models.CO.AliasEMmap["N2B_" + title];

            return rating > limit;
        }

        public override bool Is_N2_Ok(Table nt, string title)
        {
            bool n2 = Is_N2_Ok(title, out string val, out EM msgId, out float limit);
            // The rule text fills $(Number) with 5 and $(Rating) with the limit rounded to a whole
            // number, so a limit of 2400.6 shows as 2401.
            nt.Add(new TableRow { ID = "N2_" + title, Status = n2 ? RuleStatus.Yes : RuleStatus.No, Rule = Cfg[msgId].Replace("$(Number)", "5").Replace("$(Rating)", limit.ToString("0")), Value = val });
            return n2;
        }
    }    
}
