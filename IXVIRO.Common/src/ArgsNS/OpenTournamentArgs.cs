/*
 * Carries a list of tournament records as event data; the list starts empty rather than null.
 */
using IXVIRO.Models.DB.Tournaments;
using System;
using System.Collections.Generic;

namespace IXVIRO.Common.ArgsNS
{
    public class OpenTournamentArgs : EventArgs
    {
        public List<TournamentInfo> List { get; set; } = new List<TournamentInfo>();

    }
}
