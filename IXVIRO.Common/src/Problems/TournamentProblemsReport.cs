/*
 * Wraps a tournament's problem report with the tournament's ID, end date, name and the config name
 * of whoever selected the problems, and stores the list's counts as serialized attributes.
 */
using System.Xml.Serialization;

namespace IXVIRO.Common.Problems
{
  public class TournamentProblemsReport
  {
    public TournamentProblemsReport()
    {
      this.List=new ProblemReportItemList();
    }

    [XmlAttribute(AttributeName="I")]
    public string ID{get;set;}

    [XmlElement(ElementName="D")]
    public MMUtil.WDate Date{get;set;}

    [XmlAttribute(AttributeName="S")]
    public string Selector{get;set;}

    [XmlAttribute(AttributeName="N")]
    public string Name{get;set;}

    [XmlAttribute(AttributeName="Y")]
    public int YoungCount{get;set;}

    [XmlAttribute(AttributeName="U")]
    public int UsedCount{get;set;}

    [XmlAttribute(AttributeName="B")]
    public int BadCount{get;set;}

    [XmlElement(ElementName="L")]
    public ProblemReportItemList List{get;set;}

    /// <summary>
    /// The list's counts are not serialized, so this copies them into attributes; call it again
    /// after List changes.
    /// </summary>
    public void Normalize()
    {
      this.YoungCount=this.List.YoungCount;
      this.UsedCount=this.List.UsedCount;
      this.BadCount=this.List.BadCount;
    }

    public static TournamentProblemsReport Create(WCfg cfg,XTournament t)
    {
      // Falls back to the director's config name when no selector is given.
      string selector=t.ProblemsSelectedByConfigName(cfg);
      if(selector==null)
      {
        selector=t.DirectorConfigName(cfg);
      }

      TournamentProblemsReport r=new TournamentProblemsReport
      {
        ID=t.ID,
        Date=new MMUtil.WDate(t.EndDate),
        Selector=selector,
        Name=t.Name,
        List=ProblemReportItemList.Create(cfg,t),
      };

      r.Normalize();

      return r;
    }
  }
}
