/*
 * Collects the report rows for all problems of a tournament and counts the young and previously
 * used ones. Create builds a row per problem of each round, and for each earlier use in another
 * stored tournament adds the names of solvers who took part in both. Create2 reshapes a failing
 * list for display.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

using IXVIRO.Models.Stats.Problems;

namespace IXVIRO.Common.Problems
{
  public class ProblemReportItemList
  {
    public ProblemReportItemList()
    {
      this.Items=new List<ProblemReportItem>();
    }

    [XmlAttribute(AttributeName="O")]
    public bool OK{get;set;}

    [XmlArray(ElementName="L")]
    [XmlArrayItem(ElementName="I")]
    public List<ProblemReportItem> Items{get;set;}

    [XmlIgnore]
    public string YoungStr{get{return string.Join(",",Items.Where(x=>!x.Original && !x.Version && x.Young).ToList().ConvertAll(x=>x.ID));}}
    
    [XmlIgnore]
    public int YoungCount{get{return Items.Where(x=>!x.Original && !x.Version && x.Young).Count();}}
    
    [XmlIgnore]
    public int UsedCount{get{return Items.Where(x=>x.UsedBefore).Count();}}

    [XmlIgnore]
    public int BadCount{get{return Items.Where(x=>!x.Original && !x.Version && x.Young || x.UsedBefore).Count();}}

    public static ProblemReportItemList Create(WCfg cfg,XTournament t)
    {
      ProblemReportItemList pc=new ProblemReportItemList {OK=true,};

      var tourneyDate=t.StartDate;

      // The two services are held from here to the Release calls after the loop.
      var tournamentService=cfg.DSM.Get<IXVIRO.Services.DB.Tournaments.ITournamentService>();
      var solverService=cfg.DSM.Get<IXVIRO.Services.DB.Solvers.ISolverService>();

      foreach(IXVIRO.Models.DB.Rounds.MRoundInfo roundInfo in t.Rounds.Items)
      {
        for(int i=0;i<roundInfo.NumberOfProblems;++i)
        {
          string id=IXVIRO.Models.CO.ProblemIdStr(roundInfo.FirstProblemID+i,TournamentUtil.GetPrintSettings(cfg,t).ProblemIDType);

          ProblemReportItem pr=ProblemReportItem.Create(cfg,id,roundInfo[i].Problem,tourneyDate);

          foreach(Models.Stats.Problems.UsedProblemSubItem item in pr.UsedBeforeItems)
          {
            // Tourney IDs containing ':' are skipped and get no solver names.
            if(item.TourneyID.Contains(":")) continue;

            var t2=tournamentService.Get(item.TourneyID);
            var l1=t.IndividualResults.Items.Select(x=>x.SolverID);
            var l2=t2.IndividualResults.Items.Select(x=>x.SolverID);
            // Solvers present in both tournaments' individual results.
            var li=l1.Intersect(l2);

            var l=li.ToList();

            if(l.Count>0)
            {
              foreach(string sid in l)
              {
                var solver=solverService.Get(sid);
                string name=SolverUtil.FormattedName(cfg.Settings,solver);
                item.SolversParticipated.Add(name);
              }
            }
          }

          pc.Items.Add(pr);
        }
      }

      cfg.DSM.Release<IXVIRO.Services.DB.Solvers.ISolverService>();
      cfg.DSM.Release<IXVIRO.Services.DB.Tournaments.ITournamentService>();

      // OK is true only when no row failed, including when the tournament has no problems.
      pc.OK=!pc.Items.Exists(x=>!x.OK);

      return pc;
    }

    public static ProblemReportItemList Create2(WCfg cfg,XTournament t)
    {
      ProblemReportItemList l=Create(cfg,t);
      // A list that passes is returned as is; otherwise each row that is both young and used
      // before is split in two.
      if(l.OK) return l;

      ProblemReportItemList l2=new ProblemReportItemList();

      foreach(var p in l.Items)
      {
        // The first copy shows only the young note and keeps the RowSpan; the second shows the
        // earlier uses with RowSpan -1.
        if(p.Young && p.UsedBefore)
        {
          l2.Items.Add(new ProblemReportItem
          {
            Age=p.Age,
            ID=p.ID,
            Missing=p.Missing,
            OK=p.OK,
            Original=p.Original,
            UsedBefore=false,
            Version=p.Version,
            YACPDB=p.YACPDB,
            Young=true,
            UsedBeforeItems=new List<UsedProblemSubItem>(),
            RowSpan=p.RowSpan,
          });

          l2.Items.Add(new ProblemReportItem
          {
            Age=p.Age,
            ID=p.ID,
            Missing=p.Missing,
            OK=p.OK,
            Original=p.Original,
            UsedBefore=true,
            Version=p.Version,
            YACPDB=p.YACPDB,
            Young=false,
            UsedBeforeItems=p.UsedBeforeItems,
            RowSpan=-1,
          });
        }
        else
        {
          l2.Items.Add(p);
        }
      }

      return l2;
    }
  }
}
