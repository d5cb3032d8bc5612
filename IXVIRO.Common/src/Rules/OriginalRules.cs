/*
 * Adds one condition to the base norm criteria: GetNumberOfRatedSolvers, called with 2350, must
 * count at least five solvers.
 */
using IXVIRO.Models.Helpers;

namespace IXVIRO.Common.Rules
{
    public class OriginalRules : RulesEngineBase
    {
        public override bool MeetNormsCriteria()
        {
            int rated = Tourney.IndividualResults.GetNumberOfRatedSolvers(2350f);
            return base.MeetNormsCriteria() && rated >= 5;
        }
    }
}
