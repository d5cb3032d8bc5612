/*
 * Plain data holder that pairs a tournament's ID, name, end date and coefficient with a
 * SolverResult.
 */
using IXVIRO.Models.DB.SolverResultNS;
using System;

namespace IXVIRO.Common
{
    public class TournamentItem
    {
        public TournamentItem() { }

        public string ID { get; set; }

        public DateTime EndDate { get; set; }

        public string Name { get; set; }

        public float Coefficient { get; set; }

        public SolverResult Result { get; set; }
    }
}
