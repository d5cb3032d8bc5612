/*
 * Holds the options for a run with ClassName "XDupsStats", created only through the nested
 * Builder. Each builder setter may be called once, and Build requires both the string manager and
 * a table name before it returns the options.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using MMUtil.Translation;
using IXVIRO.Models.Stats.Args;

namespace IXVIRO.Common.Stats
{
    public class DupsPairsArgs : StatsArgs
    {
        private DupsPairsArgs()
        {
            ClassName = "XDupsStats";
        }

        public string TableName { get; private set; }

        public class Builder
        {
            private DupsPairsArgs _args;

            public Builder()
            {
                _args = new DupsPairsArgs();
            }

            public Builder UseExtendedStringManager(XStrManager xsm)
            {
                if (_args.RM != null)
                { throw new Exception("'UseExtendedStringManager' can be invoked just once!"); }

                _args.RM = xsm;
                return this;
            }

            public Builder UseTableName(string tableName)
            {
                // The once-only check runs before the new value is validated, so a second call
                // fails even with a valid name.
                if (!string.IsNullOrWhiteSpace(_args.TableName))
                { throw new Exception("'UseTableName' can be invoked just once!"); }

                if (string.IsNullOrWhiteSpace(tableName))
                { throw new Exception("The table name cannot be blank!"); }

                // Contains uses exact, case-sensitive string equality, so only these two spellings
                // are accepted.
                var acceptedNames = new List<string>() { "ExcludeDups", "DupsToResolve" };

                if (!acceptedNames.Contains(tableName))
                { throw new Exception("Invalid table name: " + tableName); }

                _args.TableName = tableName;
                return this;
            }

            /// <summary>
            /// Build returns the builder's own instance instead of a copy.
            /// </summary>
            public DupsPairsArgs Build()
            {
                if (_args.RM == null)
                { throw new Exception("You must invoke 'UseExtendedStringManager' method first!"); }

                if (string.IsNullOrWhiteSpace(_args.TableName))
                { throw new Exception("Invoke 'UseTableName' first!"); }

                return _args;
            }
        }
    }
}
