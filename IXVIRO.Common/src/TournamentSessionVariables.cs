/*
 * Holds a list of ints where null means not yet tested and empty means success. Read
 * PrintSolutionSucceeded only after PrintSolutoinTested is true.
 */
using System.Collections.Generic;

namespace IXVIRO.Common
{
    public class TournamentSessionVariables
    {
        public TournamentSessionVariables()
        {
            PrintSolutionsValidation = null;
        }

        public List<int> PrintSolutionsValidation { get; set; }

        public bool PrintSolutoinTested { get { return PrintSolutionsValidation != null; } }
        public bool PrintSolutionSucceeded { get { return PrintSolutionsValidation.Count == 0; } }
    }
}
