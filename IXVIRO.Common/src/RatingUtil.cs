/*
 * Static helpers that read rating lists and solver ratings through the configuration's database
 * and its service manager, cfg.DSM. Services are taken with Get<T> and handed back with Release<T>
 * once their calls are done. Rating periods are identified by integers built from year and month,
 * and the latest period is the highest id in RatingList. Solver rating histories and highest
 * ratings are rebuilt by adding per-tourney rating changes onto a stored base rating. Other
 * helpers build an empty result grid from round info, flag category entries as unofficial, and
 * narrow a rating list by a chain of filters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MMUtil;
using IXVIRO.Services.DB.Ratings;
using IXVIRO.Models.DB.Ratings;
using IXVIRO.Models.Setting;
using IXVIRO.Models.DB;
using IXVIRO.Models.DB.SolverResultNS;
using IXVIRO.Models.DB.Rounds;
using IXVIRO.Models.Setting.Filters;
using IXVIRO.Services.DB.SolverRatings;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Models.Enums;

namespace IXVIRO.Common
{
	//*********************************************************************
	public static class RatingUtil
	{ // begin class RatingUtil
		/// <summary>
		/// IsCat3Official compares WU.Age against this limit for dates outside 2016; only an age
		/// strictly greater than it passes.
		/// </summary>
		public const int kISC3AgeLimit = 13;

		//**********************************************************************************
		public static int LatestRatingPeriodID(WCfg cfg)
		{ // begin LatestRatingPeriodID
			// The latest period is simply the highest id stored in RatingList.
			int lastRatingPeriodID = cfg.DB.ExecIntQuery("SELECT MAX(id) FROM RatingList");
			return lastRatingPeriodID; 
		} // end LatestRatingPeriodID

		//**********************************************************************************
		public static RatingPeriod LastRatingPeriod(WCfg cfg)
		{ // begin LastRatingPeriod
			int lastRatingPeriodID = LatestRatingPeriodID(cfg);
			// The period object is built from the ID alone; no rating data is loaded here.
			RatingPeriod lastRatingPeriod = new RatingPeriod(lastRatingPeriodID);
			return lastRatingPeriod; 
		} // end LastRatingPeriod

		//**********************************************************************************
		public static RatingList LatestRatingList(WCfg cfg)
		{ // begin LatestRatingList
			// get ratings
			RatingList ratings = cfg.DSM.Get<IRatingService>().Get( LatestRatingPeriodID(cfg) );
			// The list comes from IRatingService for the highest stored period ID.
			return ratings;
		} // end LatestRatingList

		//**********************************************************************************
		public static RatingList GetRatingList(WCfg cfg, DateTime? date = null)
		{ // begin GetRatingList
			// A null date selects the latest list and skips the date-to-ID conversion below.
			if( date == null ) // latest
				return LatestRatingList(cfg);

			DateTime dt = date.Value;
			// Period IDs are year*100+month; for example, 14 March 2017 gives 2017*100+3 = 201703,
			// and the day is ignored.
			int id = dt.Year * 100 + dt.Month;

			// Dates before October 2015 give IDs below 201510 and return null, so callers must
			// handle a missing list.
			if( id < 201510 )
				return null;

			// Picks the newest period at or before the date's month, so a month without its own
			// list falls back to the last earlier one; for example, 201703 with stored lists
			// 201701 and 201704 selects 201701.
			int periodID = cfg.DB.ExecIntQuery("SELECT MAX(id) FROM RatingList WHERE id<=" + id);
			var rlSrv = cfg.DSM.Get<IRatingService>();
			RatingList ratings = rlSrv.Get( periodID );
			cfg.DSM.Release<IRatingService>();
			return ratings;
		} // end GetRatingList

		//**********************************************************************************
		public static float SolverHighestRating(WCfg cfg, string solverID, DateTime onDate, out string tourneyID)
		{ // begin SolverHighestRating
			// here we limit onDate to today. This doesn't impact solver standings for future tourneys except for single exception: TC FIX
			// in this specific case a change in RD and C replaces highest rating for the past when ratings were calculated
			// but this should not be an issue since 1) everything will be recalculated properly as tourneys come 2)it should be ok for solver standings
			DateTime today = DateTime.UtcNow.Date;
			// Later dates are clamped to today (UTC), so the lookup never asks for a future rating
			// state.
			if( today < onDate ) // exception
				onDate = today;

			// tourneyID is set first so the out parameter is assigned even on the early return
			// below.
			tourneyID = null;
			var srSrv = cfg.DSM.Get<ISolverRatingService>();
			
			SolverRating sRat = srSrv.Get(solverID, onDate);
			// Only fixed or provisional ratings carry a highest rating; any other type returns
			// float.MinValue with tourneyID still null.
			if( sRat.Type != ERatingType.SRFixed && sRat.Type != ERatingType.SRProvisional )
				return float.MinValue;
			// HighestRating is nullable, and .Value throws if a fixed or provisional rating lacks
			// it.
			float highestRating = sRat.HighestRating.Value;
			tourneyID = sRat.HighestRatingTournamentID;
			float curRating = sRat.Rating;
			float maxRating = float.MaxValue;
			// The date's period is capped at the latest stored period, so the change query never
			// names a period beyond the stored lists.
			int ratingPeriodID = RatingPeriod.GetRatingPeriod(onDate).ID;
			int lastRatingPeriodID = RatingUtil.LatestRatingPeriodID(cfg);
			if( lastRatingPeriodID < ratingPeriodID )
				ratingPeriodID = lastRatingPeriodID;

			// Changes are applied in the order returned, starting from the stored current rating.
			var ratRngList = srSrv.GetTournamentRatingChangePairs(solverID, ratingPeriodID, onDate);
			cfg.DSM.Release<ISolverRatingService>();
			foreach( var pair in ratRngList )
			{
				curRating += pair.RatingChange;
				if ( curRating > maxRating )
					curRating = maxRating;

				// Running total example: base 2000 with changes +30, -10 and +25 gives 2030, 2020
				// and 2045; if the stored highest was 2040, the result becomes 2045 and the
				// tourney is taken from the third pair.
				if( curRating > highestRating )
				{
					highestRating = curRating;
					tourneyID = pair.TournamentID;
				}
			}

			return highestRating;
			
		} // end SolverHighestRating
		
		//**********************************************************************************
		public static int GetSolverRatingHistory(WCfg cfg, string id, out List<DateTime> dates, out List<float> ratings)
		{ // begin GetSolverRatingHistory
			// Both lists are created before any lookup, so callers always get non-null outputs in
			// which dates[i] pairs with ratings[i].
			dates = new List<DateTime>();
			ratings = new List<float>();
			
			var service = cfg.DSM.Get<ISolverRatingService>();
			var srl = service.GetHistory(id);
			var srcList = service.GetChanges(id);
			cfg.DSM.Release<ISolverRatingService>();

			// Each fixed or provisional entry adds one point at its list's date, then one point
			// per rating change tied to that same list.
			foreach( var sRat in srl.Items )
			{
				if( sRat == null ||
					sRat.Type != ERatingType.SRFixed && sRat.Type != ERatingType.SRProvisional )
					continue;

				float maxRating = float.MaxValue;
				DateTime rlDate = RatingList.DateFromID(sRat.RatingListID);
				dates.Add(rlDate);
				ratings.Add(sRat.Rating);
				float curRating = sRat.Rating;
				
				// Changes are matched by RatingListID, so each list's changes start from that
				// list's own rating; for example, a list rating of 1800 with changes +20 and -5
				// adds points 1820 and 1815.
				foreach( var change in srcList.Items.Where(x => x.RatingListID == sRat.RatingListID) )
				{
					curRating += change.RatingChange;
					if( curRating > maxRating ) curRating = maxRating;
					
					dates.Add(change.TourneyEndDate);
					ratings.Add(curRating);
				}
			}
			
			// The count equals ratings.Count, since both lists grow together.
			return dates.Count;
		} // end GetSolverRatingHistory

		//**********************************************************************************
		public static bool IsCat3Official(string tag, WDate solverBDay, DateTime onDate)
		{	// begin IsCat3Official
			// Any tag other than "ISC-Cat3" returns false.
			if( tag != "ISC-Cat3")
				return false;
			
			// A missing birthdate returns true.
			if( solverBDay.IsMissing )
				return true;
			
			// Dates in 2016 use a fixed birthdate cutoff instead of an age test.
			if( onDate.Year == 2016 )
			{
				if( solverBDay.Date < new DateTime(2004, 1, 30) )
					return true;
			}
			else
			{
				// Only the birth year is passed, together with onDate.
				if( WU.Age(solverBDay.Year, onDate) > kISC3AgeLimit )
					return true;
			}
			return false;
		} // end IsCat3Official

		//**********************************************************************************
		public static SolverResult CreateSolverResult(WCfg cfg, RatingList rl, bool trackTotalsOnly, 
		                                              string solverID, MRoundInfoList rounds, DateTime onDate, int locationID,
		                                              string tag)
		{ // begin CreateSolverResult
			var roundResultList = new RoundResultList();
			// Each round gets one empty zero-point slot per problem, numbered from FirstProblemID;
			// for example, 41 with 3 problems gives IDs 41, 42 and 43.
			foreach( var mri in rounds.Items )
			{
				var pairs = new List<ProblemPointsPair>();
				for( int i = 0; i < mri.NumberOfProblems; i++ )
					pairs.Add(new ProblemPointsPair { ProblemID = mri.FirstProblemID + i, Points = 0f, Empty = true });

				var roundResult = new RoundResult { Time = 0, Problems = pairs };
				roundResultList.Items.Add(roundResult);
			}
			
			// sRating may be null; the Cat2 branch checks for this before reading it.
			SolverRating sRating = rl[solverID];
			
			bool unofficial = false;
			var solverSrv = cfg.DSM.Get<ISolverService>();
			// Only these two tags can set unofficial; any other tag leaves the result official.
			switch ( tag )
			{
				case "ISC-Cat2":
					// Missing, unrated or ≤1700 ratings stay official.
					if( sRating == null || sRating.Type == ERatingType.Unrated || sRating.Rating <= 1700 ) break;
					// Before WC.kWCCC2019dt any rating above 1700 is unofficial, and from that
					// date on the threshold is 2000; for example, 1850 is unofficial before the
					// date and official after it.
					if ( onDate < WC.kWCCC2019dt )
					{
						if( sRating.Rating > 1700 )
							unofficial = true;
					} 
					else
					{
						if( sRating.Rating > 2000 )
							unofficial = true;
					}
					break;
				case "ISC-Cat3":
					var solver = solverSrv.Get( solverID );
					// The flag takes the IsCat3Official result directly, so a missing birthdate or
					// an age over the limit sets it.
					unofficial = IsCat3Official( tag, solver.Birthdate, onDate );
					break;
			}
			cfg.DSM.Release<ISolverService>();
			
			// PerfRating and RatingChange are left null here.
			SolverResult sr = new SolverResult
			{
				SolverID = solverID,
				LocationID = locationID,
				PerfRating = null,
				RatingChange = null,
				RoundResults = roundResultList,
				Unofficial = unofficial
			};
			return sr;
		} // end CreateSolverResult

		//**********************************************************************************
		public static List<SolverRating> ApplyFilters(WCfg cfg, RatingList rl, Filter filters)
		{ // begin ApplyFilters
			// Each filter replaces the list with a narrowed copy, so the filters combine as AND;
			// with no matching filters, the rating list's own Items object is returned.
			var solverRatingList = rl.Solvers.Items;
			var solverService = cfg.DSM.Get<ISolverService>();
			foreach( var filter in filters.Items )
			{ // begin loop: filters
				switch (filter.Type)
				{ // begin switch: filter type
					case FilterType.Countries:
						var fc = (FCountries)filter;
						// "*" disables the country filter.
						if( fc.Countries != "*" )
						{ // begin countries
							// Solvers are looked up by SolverID, and a solver's country is kept
							// when it occurs as a substring of the Countries string.
							var solvers = solverService.Get2(DateTime.MaxValue);
							solverRatingList =
								solverRatingList.Where(x => fc.Countries.Contains(solvers[x.SolverID].Country)).ToList();
						} // end countries
						break;
					case FilterType.RankRange:
						var frr = (FRankRange)filter;
						solverRatingList =
							solverRatingList.Where(x => frr.Contains(x.Rank)).ToList();
						break;
					case FilterType.RatingType:
						var frt = (FRatingType)filter;
						solverRatingList =
							solverRatingList.Where(x => x.Type == frt.RatingType).ToList();
						break;
				} // end switch: filter type
			} // end loop: filters
			cfg.DSM.Release<ISolverService>();
			return solverRatingList;
		} // end ApplyFilters

	} // end class RatingUtil
} // end IXVIRO.Common
