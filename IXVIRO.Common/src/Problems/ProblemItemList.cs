/*
 * Keeps a tournament's problems keyed by unique ID, with print settings, and saves them as XML or
 * in a versioned binary layout. FromXTournament numbers each round's problems from its
 * FirstProblemID, and Add rejects any ID already present, so overlapping rounds make it throw.
 * Read expects exactly the order Write produces.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using MMProblem;

using MMUtil;

using IXVIRO.Models;
using IXVIRO.Models.ConfigData.Print;

namespace IXVIRO.Common.Problems
{
  [XmlRoot("Problems")]
  public class ProblemItemList:IBinarySerialization
  {
    const ushort kVer=1;

    public ProblemItemList()
    {
      // A new list defaults to using default print settings; PrintSettings stays null until set.
      UseDefaults=true;
      Items=new List<ProblemItem>();
    }

    [XmlAttribute]
    public string ID{get;set;}

    [XmlAttribute(AttributeName="UD")]
    public bool UseDefaults{get;set;}

    [XmlElement(ElementName="PS")]
    public PrintSettings PrintSettings{get;set;}

    [XmlArray(ElementName="L")]
    [XmlArrayItem(ElementName="I")]
    public List<ProblemItem> Items{get;set;}
    /// <summary>
    /// Looks up by problem ID, not by position; returns the first match or null when none has that
    /// ID.
    /// </summary>
    public ProblemItem this[int id]
    {
      get
      {
        if(Items.Exists(x=>x.ID==id)) return Items.First(x=>x.ID==id);
        return null;
      }
    }

    public void Add(ProblemItem problem)
    {
      if(Items.Exists(x=>x.ID==problem.ID))
      {
        throw new System.InvalidProgramException("[EX-EECEE9CB] There is already problem with this index: "+problem.ID);
      }
      else
      {
        Items.Add(problem);
      }
    }

    public void ToXml(string xml)
    {
      MXmlSerialization.Save2Xml(this,xml);
    }

    public static ProblemItemList FromXml(string xml)
    {
      return MXmlSerialization.CreateFromXmlFile<ProblemItemList>(xml);
    }

    public void Write(BinaryWriter bw)
    {
      bw.Write(kVer);
      
      BWRUtil.StringToBinaryWriter(ID,bw,false);
      bw.Write(UseDefaults);
     
      // A bool flag precedes the settings so Read can tell an absent block from a present one.
      bool nullPrintSettings=(PrintSettings==null);
      bw.Write(nullPrintSettings);
      if(!nullPrintSettings)
      {
        PrintSettings.Write(bw);
      }

      // The count lets Read know how many items follow.
      bw.Write(Items.Count);
      foreach(ProblemItem item in Items)
      {
        item.Write(bw);
      }
    }

    public void Read(BinaryReader br)
    {
      // The version is read to advance the stream but does not change how the rest is parsed.
      ushort ver=br.ReadUInt16();
      
      ID=BWRUtil.StringFromBinaryReader(br,false);
      UseDefaults=br.ReadBoolean();

      bool nullPrintSettings=br.ReadBoolean();
      PrintSettings=nullPrintSettings?null:PrintSettings.FromBinaryReader(br);

      Items=new List<ProblemItem>();

      int cnt=br.ReadInt32();
      for(int i=0;i<cnt;++i)
      {
        Items.Add(ProblemItem.FromBinaryReader(br));
      }
    }

    public static ProblemItemList FromBinaryReader(BinaryReader br)
    {
      ProblemItemList item=new ProblemItemList();
      item.Read(br);
      return item;
    }

    public static ProblemItemList FromXTournament(XTournament xt)
    {
      var l=new ProblemItemList
      {
        ID=xt.ID,
        UseDefaults=xt.UseDefaultPrintSettings,
        PrintSettings=xt.PrintSettings,
      };

      foreach(var roundInfo in xt.Rounds.Items)
      {
        for(int i=0;i<roundInfo.NumberOfProblems;++i)
        {
          var roundProblem=roundInfo[i];

          var problemItem=new ProblemItem()
          {
            ID=roundInfo.FirstProblemID+i,
            Problem=roundProblem.Problem,
            VariationsPoints=roundProblem.VariationsPoints,
          };

          l.Add(problemItem);
        }
      }

      return l;
    }
  }
}
