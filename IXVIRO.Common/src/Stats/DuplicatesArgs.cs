/*
 * Holds the options for a run with ClassName "DuplicatesStats". The constructor is private, so
 * only the nested Builder can create it. Callers add solver ids and must supply the string
 * manager, and Build then removes repeated ids.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using MMUtil.Translation;
using IXVIRO.Models.Stats.Args;

namespace IXVIRO.Common.Stats
{
    public class DuplicatesArgs : StatsArgs
    {
        private DuplicatesArgs()
        {
            SolverIDs = new List<string>();
            ClassName = "DuplicatesStats";
        }

        /// <summary>
        /// An empty id list means every solver is compared.
        /// </summary>
        public bool FullComparison { get { return SolverIDs.Count == 0; } }
        public List<string> SolverIDs { get; private set; }

        public class Builder
        {
            private DuplicatesArgs _duplicatesArgs;

            public Builder()
            {
                _duplicatesArgs = new DuplicatesArgs();
            }

            public Builder CheckSolvers(List<string> solverIDs)
            {
                _duplicatesArgs.SolverIDs.AddRange(solverIDs);
                return this;
            }
            
            public Builder CheckSolver(string solverId)
            {
                _duplicatesArgs.SolverIDs.Add(solverId);
                return this;
            }

            public Builder UseExtendedStringManager(XStrManager xsm)
            {
                _duplicatesArgs.RM = xsm;
                return this;
            }

            /// <summary>
            /// Build returns the same instance the builder keeps filling, so builder calls made
            /// after Build still change it.
            /// </summary>
            public DuplicatesArgs Build()
            {
                if (_duplicatesArgs.RM == null)
                { throw new Exception("You must invoke UseExtendedStringManager method first!"); }

                _duplicatesArgs.SolverIDs = _duplicatesArgs.SolverIDs.Distinct().ToList();

                return _duplicatesArgs;
            }
        }
    }
}
