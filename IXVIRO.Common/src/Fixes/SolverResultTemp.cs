/*
 * Pairs a solver result with the ID of its tournament.
 */
using IXVIRO.Models.DB.SolverResultNS;

namespace IXVIRO.Common.Fixes
{
	public struct SolverResultTemp
	{
		public string TournamentId { get; set; }
		public SolverResult SR { get; set; }
	}
}
