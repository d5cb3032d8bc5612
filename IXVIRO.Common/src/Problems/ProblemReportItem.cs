/*
 * Builds one row of a problem check report. Create searches the database by the position's FEN as
 * of the tourney day and keeps earlier uses and a rating string. It reads origin flags and a year
 * from the header lines to decide age, youth, table row count and whether the problem passes.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

using MMProblem;

using IXVIRO.Models.Stats.Problems;

using IXVIRO.Util;

namespace IXVIRO.Common.Problems
{
  public class ProblemReportItem  
  {
    public ProblemReportItem()
    {
      this.Age=-1;
      this.Missing=false;
      this.Original=false;
      this.UsedBeforeItems=new List<UsedProblemSubItem>();
      this.UsedBefore=false;
      this.Version=false;
      this.YACPDB="-";
      this.Young=false;
    }

    [XmlAttribute(AttributeName="A")]
    public int Age{get;set;}

    [XmlAttribute(AttributeName="I")]
    public string ID{get;set;}

    [XmlAttribute(AttributeName="M")]
    public bool Missing{get;set;}

    [XmlAttribute(AttributeName="O")]
    public bool OK{get;set;}

    [XmlAttribute(AttributeName="R")]
    public bool Original{get;set;}

    [XmlAttribute(AttributeName="U")]
    public bool UsedBefore{get;set;}

    [XmlAttribute(AttributeName="V")]
    public bool Version{get;set;}

    [XmlAttribute(AttributeName="YA")]
    public string YACPDB{get;set;}

    [XmlAttribute(AttributeName="Y")]
    public bool Young{get;set;}

    [XmlArray(ElementName="U")]
    [XmlArrayItem(ElementName="I")]
    public List<UsedProblemSubItem> UsedBeforeItems{get;set;}


    [XmlAttribute(AttributeName="RS")]
    public int RowSpan{get;set;}

    public static ProblemReportItem Create(WCfg cfg,string id,MSTMProblem p,DateTime tourneyDate)
    {
      bool missing=p.EmptyBoard;
      tourneyDate=new DateTime(tourneyDate.Year,tourneyDate.Month,tourneyDate.Day);
      ProblemReportItem pr=new ProblemReportItem {ID=id,Missing=missing,};

      if(!missing)
      {
        int numberOfHits;
        int? maxRating;
        List<UsedProblemSubItem> hits=DBPUtil.Search(cfg,p.FEN,tourneyDate,out numberOfHits,out maxRating);

        pr.UsedBefore=(hits.Count>0);
        // "-" marks no rating; a rating stored on the problem itself, other than -1, wins over the
        // search result.
        pr.YACPDB=(!maxRating.HasValue || maxRating.Value==-1)?"-":maxRating.ToString();
        if(p.YACPDB.HasValue && p.YACPDB.Value!=-1)
        {
          pr.YACPDB=p.YACPDB.ToString();
        }

        if(pr.UsedBefore)
        {
          pr.UsedBeforeItems=hits;
        }

        int year=-1;
        string patt=@"(\d{4})";

        if(WUtil.HeaderContainsOriginal(p.HeaderLines))
        {
          pr.Original=true;
        }

        if(WUtil.HeaderContainsVersion(p.HeaderLines))
        {
          pr.Version=true;
        }

        // The first four-digit run in the headers is taken as the year; below 1700 it is dropped
        // and later lines are tried.
        foreach(string line in p.HeaderLines)
        {
          if(year!=-1) continue;

          Match m=Regex.Match(line,patt);
          if(m.Success)
          {
            year=System.Int32.Parse(m.Value);
            if(year<1700) year=-1;
          }
        }

        if(p.Original)
        {
          pr.Original=true;
        }

        if(p.Version)
        {
          pr.Version=true;
        }

        // Age is only set for dated problems that are neither original nor a version; e.g. year
        // 1998 in a 2001 tourney gives Age 3, which is young because under 6.
        if(year!=-1 && !pr.Original && !pr.Version)
        {
          pr.Age=tourneyDate.Year-year;
          pr.Young=pr.Age<6;
        }
      }

      // One row per earlier use, plus one each for the young and missing notes.
      pr.RowSpan=pr.UsedBeforeItems.Count;
      if(pr.Young) ++pr.RowSpan;
      if(pr.Missing) ++pr.RowSpan;

      // Passes only with a board that is not missing, not used before, and either not young or
      // marked original or version.
      pr.OK=(!missing && ((!pr.Young || pr.Original || pr.Version) && !pr.UsedBefore) );

      return pr;
    }
  }
}
