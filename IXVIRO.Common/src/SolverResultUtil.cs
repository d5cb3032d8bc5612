/*
 * Formats a solver's rank for display and works out which title norms a tournament's results earn.
 * Norm checks first require the whole result list to meet its entry conditions, then walk four
 * ascending levels, stopping at the first level that fails. Each level needs a minimum top-five
 * average rating, a minimum number of solvers at that rating, and a minimum performance rating
 * from the solver. Solver records are loaded through ISolverService to check gender and the titles
 * held on the given date before norms are added.
 */
using System;
using System.Text;
using System.Linq;
using IXVIRO.Services.DB.RatedTourneys;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Util.Log;
using IXVIRO.Services.DB.Tournaments;
using IXVIRO.Services.DB.SolverResults;
using IXVIRO.Models.DB;
using IXVIRO.Models.DB.Countries;
using IXVIRO.Models.DB.Rounds;
using IXVIRO.Models.DB.SolverResultNS;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Enums;
using IXVIRO.Models.RatingEngines.Norms;

namespace IXVIRO.Common
{
	public class SolverResultUtil
	{
		//**********************************************************************************
		public static string RankStr(WCfg cfg, SolverResult sr)
		{
			// Unofficial results show "-" instead of a rank.
			if( sr.Unofficial )	return "-";

			var sb = new StringBuilder();
			sb.Append(sr.RankFrom);
			// With RankingFromTo on, shared ranks show as a range, for example RankFrom 4 and
			// RankTo 6 give "4-6"; otherwise only "4" is shown.
			if( cfg.Settings.RankingFromTo && sr.RankTo != sr.RankFrom )
				sb.AppendFormat("-{0}", sr.RankTo);
			return sb.ToString();
		} // end RankStr

		//**********************************************************************************
		public static NormList CalculateNorms(WCfg cfg, SolverResultList srl, DateTime onDate, bool golden, int minGroup)
		{ // begin CalculateNorms
			// A failed precondition returns null rather than an empty list, so callers can tell
			// "not eligible" apart from "no norms".
			if( ! srl.AllPointsEntered )
				return null;
			
			if( ! srl.MeetRatedTourneyCriteria )
				return null;

			// float.MinValue counts every rated solver, and at least 15 are required.
			if( srl.GetNumberOfRatedSolvers( float.MinValue ) < 15 )
				return null;

			// The three arrays are parallel, so level i uses mts[i], minRatings[i] and
			// perfRatingNeeded[i].
			ManTitleType[] mts = { ManTitleType.FM, ManTitleType.IM, ManTitleType.WGM, ManTitleType.IGM };
			float[] minRatings = {  2250, 2350, 2450, 2550 };
			float[] perfRatingNeeded = { 2350, 2450, 2550, 2650 };

			var normList = new NormList();
			float topFiveAvgRating = srl.TopFiveAverageRating;
			for( int i = 0; i < minRatings.Length ; i++ )
			{
				// Levels are checked from low to high and stop at the first failure; for example,
				// a top-five average of 2400 passes FM (2250) and IM (2350) but stops at WGM
				// (2450).
				if( topFiveAvgRating < minRatings[i] )
					break;

				// This count also serves as the rank cutoff below.
				int qualifiedSolvers = srl.GetNumberOfRatedSolvers( minRatings[i] );
				if( qualifiedSolvers < minGroup )
					break;

				var solverSrv = cfg.DSM.Get<ISolverService>();
				// For example, with 18 solvers rated 2350+ at IM level, an official solver ranked
				// 12 with a performance of 2460 qualifies.
				var shs = srl.Items.Where(x => ! x.Unofficial && x.RankFrom <= qualifiedSolvers && x.PerfRating >= perfRatingNeeded[i]).ToList();
				foreach (var sr in shs)
				{
					var solver = solverSrv.Get(sr.SolverID);
					var manTitle = solver.Titles.GetManTitleByDate(onDate);
					var womanTitle = solver.Titles.GetWomanTitleByDate(onDate);
					// Levels accumulate, so one solver can collect norms from several levels in
					// one call.
					switch (mts[i])
					{
						case ManTitleType.IGM:
							// Only males without a woman title get an IGM norm.
							if( solver.Gender == EGender.Male && womanTitle == 0 )
								normList.Items.Add( new Norm{
								                   ID = solver.ID,
								                   Name = SolverUtil.FormattedName(cfg.Settings, solver),
								                   Country = solver.CountryHist[onDate],
								                   Title = ManTitleType.IGM,
								                   Golden = false
								                  } );
							break;
						case ManTitleType.WGM:
							// Solvers with no man title get a WGM norm, and males also get a WIM
							// norm.
							if( manTitle == 0)
							{
								normList.Items.Add( new Norm{
								                   ID = solver.ID,
								                   Name = SolverUtil.FormattedName(cfg.Settings, solver),
								                   Country = solver.CountryHist[onDate],
								                   Title = ManTitleType.WGM,
								                   Golden = false
								                  } );
								if( solver.Gender == EGender.Male )
									normList.Items.Add( new Norm{
									                   ID = solver.ID,
									                   Name = SolverUtil.FormattedName(cfg.Settings, solver),
									                   Country = solver.CountryHist[onDate],
									                   Title = ManTitleType.WIM,
									                   Golden = false
									                  } );
							}
							break;
						case ManTitleType.IM:
							// The check passes when there is no man title or one ordered after IM
							// in the enum; males also get a GMNorm carrying the golden flag.
							if( manTitle == 0 || manTitle > ManTitleType.IM )
							{
								normList.Items.Add( new Norm{
								                   ID = solver.ID,
								                   Name = SolverUtil.FormattedName(cfg.Settings, solver),
								                   Country = solver.CountryHist[onDate],
								                   Title = ManTitleType.IM,
								                   Golden = false
								                  } );
								if( solver.Gender == EGender.Male )
									normList.Items.Add( new Norm{
									                   ID = solver.ID,
									                   Name = SolverUtil.FormattedName(cfg.Settings, solver),
									                   Country = solver.CountryHist[onDate],
									                   Title = ManTitleType.GMNorm,
									                   Golden = golden
									                  } );
							}
							break;
						case ManTitleType.FM:
							// Anyone not already FM gets an FM norm carrying the golden flag.
							if( manTitle != ManTitleType.FM )
								normList.Items.Add( new Norm{
								                   ID = solver.ID,
								                   Name = SolverUtil.FormattedName(cfg.Settings, solver),
								                   Country = solver.CountryHist[onDate],
								                   Title = ManTitleType.FM,
								                   Golden = golden
								                  } );
							break;
					}
				}
				cfg.DSM.Release<ISolverService>();
			}
			return normList;
		} // end CalculateNorms
	}
}
