/*
 * Builds team standings from individual solver results. TeamResultList.Create makes one TeamResult
 * per team. Each TeamResult creates a TeamResultItem per member solver and sums the best members'
 * scores round by round into its TeamPoints. The list then sorts the teams, flags the best team
 * score of each round and assigns shared ranks, after which CalculateRank2 derives the last
 * position each tie spans. Every team is built with the same round count, min(afterRound, number
 * of rounds), so round indexes line up across teams.
 */
using IXVIRO.Models.DB.Rounds;
using System.Collections.Generic;
using System.Xml.Serialization;
using System;
using System.Linq;
using IXVIRO.Models.DB.SolverResultNS;
using IXVIRO.Models.DB.Teams;
using IXVIRO.Models.ConfigData.Settings;

namespace IXVIRO.Common
{
    public class TeamResult
    {
        public TeamResult()
        {
            SolverPoints = new List<TeamResultItem>();
        }

        [XmlAttribute(AttributeName = "R")]
        public int Rank { get; set; }

        [XmlAttribute(AttributeName = "R2")]
        public int Rank2 { get; set; }

        public TeamResultItem TeamPoints { get; set; }

        [XmlArray(ElementName = "L")]
        [XmlArrayItem(ElementName = "I")]
        public List<TeamResultItem> SolverPoints { get; set; }

        public static TeamResult Create(WCfg cfg, XTournament tourney, Team team, SolverResultList solverResults, int afterRound)
        {
            TeamResult ret = new TeamResult();

            // Members are matched by SolverID and keep the order of solverResults. A team with no
            // matching results gets rounds that sum to zero points and zero time.
            foreach (SolverResult sr in solverResults.Items.Where(x => team.Solvers.Contains(x.SolverID)))
            {
                ret.SolverPoints.Add(TeamResultItem.Create(cfg, sr, afterRound, tourney.EndDate, tourney.Rounds));
            }

            ret.TeamPoints = new TeamResultItem()
            {
                SolverID = String.Empty,
                Name = team.Name,
                Country = team.Country
            };
            for (int i = 0; i < Math.Min(afterRound, tourney.Rounds.Items.Count); i++)
            {
                // Per round, members are ordered by points descending and then time ascending, and
                // only the first NumberOfBestResults count. For example, with 2 counted and
                // members at (5 pts, 300), (5, 200) and (3, 100), the team gets 10 points and time
                // 500.
                var g = ret.SolverPoints.ConvertAll(x => x.RoundResults[i]).OrderByDescending(x => x.Points).ThenBy(x => x.Time).Take(tourney.NumberOfBestResults).ToList();
                ret.TeamPoints.RoundResults.Add(new PointsTimePair()
                {
                    Points = WU.SmartRound(g.Sum(x => x.Points)),
                    Time = g.Sum(x => x.Time)
                });
            }

            // The team total is the sum of the counted round scores, not of all members' totals.
            ret.TeamPoints.Total = new PointsTimePair()
            {
                Points = WU.SmartRound(ret.TeamPoints.RoundResults.Sum(x => x.Points)),
                Time = ret.TeamPoints.RoundResults.Sum(x => x.Time)
            };

            return ret;
        }
    }

    public class TeamResultItem
    {
        public TeamResultItem()
        {
            RoundResults = new List<PointsTimePair>();
        }

        public string SolverID { get; set; }

        public string Name { get; set; }

        public string Country { get; set; }

        [XmlArray(ElementName = "L")]
        [XmlArrayItem(ElementName = "I")]
        public List<PointsTimePair> RoundResults { get; set; }

        public PointsTimePair Total { get; set; }

        public static TeamResultItem Create(WCfg cfg, SolverResult sr, int afterRound, DateTime onDate, MRoundInfoList rInfos)
        {
            TeamResultItem ret = new TeamResultItem()
            {
                SolverID = sr.SolverID,
                Name = SolverUtil.FormattedName(cfg.Settings, sr.S, onDate),
                Country = sr.S.Country
            };

            int i = 0;
            // Walks the first afterRound round results and uses i to pair each one with the round
            // info at the same position, which supplies its countable problems.
            foreach (var rr in sr.RoundResults.Items.Take(afterRound))
            {
                ret.RoundResults.Add(new PointsTimePair()
                {
                    Points = WU.SmartRound(rr.GetPoints(rInfos[i].CountableProblems)),
                    Time = rr.Time
                });
                i++;
            }

            ret.Total = new PointsTimePair()
            {
                Points = WU.SmartRound(ret.RoundResults.Sum(x => x.Points)),
                Time = ret.RoundResults.Sum(x => x.Time)
            };

            return ret;
        }
    }

    public class TeamResultList
    {
        public TeamResultList()
        {
            Items = new List<TeamResult>();
        }

        [XmlArray(ElementName = "L")]
        [XmlArrayItem(ElementName = "I")]
        public List<TeamResult> Items { get; set; }

        public static TeamResultList Create(WCfg cfg, XTournament tourney, int afterRound = int.MinValue)
        {
            // int.MinValue is the default and means up to the number of completed rounds.
            if (afterRound == int.MinValue) afterRound = tourney.NumberOfCompletedRounds;

            TeamResultList ret = new TeamResultList();

            foreach (var team in tourney.Teams.Items)
            {
                ret.Items.Add(TeamResult.Create(cfg, tourney, team, tourney.IndividualResults, afterRound));
            }

            // Teams sort by total points descending, then time ascending, then name. The name only
            // settles the order, not the rank.
            ret.Items = ret.Items.OrderByDescending(x => x.TeamPoints.Total.Points).ThenBy(x => x.TeamPoints.Total.Time).ThenBy(x => x.TeamPoints.Name).ToList();

            // Mark best results
            if (ret.Items.Count > 0)
            {
                // The round count is taken from the first team, since all teams share it. For each
                // round the best points are found, then the lowest time among teams with those
                // points. Every team matching both gets Best, so tied teams are all flagged.
                for (int i = 0; i < ret.Items[0].TeamPoints.RoundResults.Count; i++)
                {
                    float maxPoints = ret.Items.Max(x => x.TeamPoints.RoundResults[i].Points);
                    int minTime = ret.Items.Where(x => x.TeamPoints.RoundResults[i].Points == maxPoints).Min(x => x.TeamPoints.RoundResults[i].Time);

                    foreach (var x in ret.Items)
                    {
                        PointsTimePair val = x.TeamPoints.RoundResults[i];
                        if ((val.Points == maxPoints) && (val.Time == minTime))
                        {
                            val.Best = true;
                        }
                    }
                }
            }

            // Comparer has equality by points and time. The following ranking must be done separately.
            for (int i = 0; i < ret.Items.Count; i++)
            {
                if (i == 0)
                {
                    ret.Items[i].Rank = 1;
                }
                else
                {
                    // Relies on the sort above. Equal total points and time share the previous
                    // team's rank; otherwise the rank is the position plus one. For example,
                    // totals (10,500), (8,400), (8,400), (7,100) give ranks 1, 2, 2, 4.
                    if ((ret.Items[i].TeamPoints.Total.Points == ret.Items[i - 1].TeamPoints.Total.Points) && (ret.Items[i].TeamPoints.Total.Time == ret.Items[i - 1].TeamPoints.Total.Time))
                    {
                        ret.Items[i].Rank = ret.Items[i - 1].Rank;
                    }
                    else
                    {
                        ret.Items[i].Rank = i + 1;
                    }
                }
            }

            ret.CalculateRank2();

            return ret;
        }

        /// <summary>
        /// Rank must already be set. Rank2 is Rank plus the number of teams sharing that rank,
        /// minus one, so the two teams tied at rank 2 above get Rank2 3, while an untied team has
        /// Rank2 equal to Rank.
        /// </summary>
        public void CalculateRank2()
        {
            foreach (var tr in Items)
            {
                tr.Rank2 = tr.Rank + Items.Where(x => x.Rank == tr.Rank).Count() - 1;
            }
        }
    }
}
