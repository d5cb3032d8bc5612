/*
 * Holds one numbered problem with its per-variation points and writes or reads it in a versioned
 * binary layout: a ushort version, the int ID, the problem's own data, then the point count and
 * each float. Read accepts the older layout too, so Write and Read must keep the same field order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

using MMProblem;

using MMUtil;

namespace IXVIRO.Common.Problems
{
  public class ProblemItem:IBinarySerialization
  {
    const ushort kVer=2;

    public ProblemItem()
    {
      Problem=new MSTMProblem();
      VariationsPoints=new List<float>();
    }

    [XmlAttribute]
    public int ID{get;set;}
    public MSTMProblem Problem{get;set;}

    [XmlArray(ElementName="L")]
    [XmlArrayItem(ElementName="I")]
    public List<float> VariationsPoints{get;set;}

    public void Write(BinaryWriter bw)
    {
      bw.Write(kVer);
      bw.Write(ID);
      Problem.Write(bw);

      {
        bw.Write(VariationsPoints.Count);
        foreach(float v in VariationsPoints)
        {
          bw.Write(v);
        }
      }
    }

    public void Read(BinaryReader br)
    {
      ushort ver=br.ReadUInt16();

      ID=br.ReadInt32();

      Problem=new MSTMProblem();
      Problem.Read(br);  

      VariationsPoints=new List<float>();

      // Version 1 stored the points as one string of '|'-separated numbers; an empty or blank
      // string leaves the list empty.
      if(ver<2)
      {
        string vp=BWRUtil.StringFromBinaryReader(br,false);

        if(!String.IsNullOrWhiteSpace(vp))
        {
          VariationsPoints=vp.Split('|').ToList().ConvertAll(x=>MU.FloatParse(x));
        }
      }
      else
      {
        int cnt=br.ReadInt32();

        for(int i=0;i<cnt;++i)
        {
          VariationsPoints.Add(br.ReadSingle());
        }
      }
    }

    public static ProblemItem FromBinaryReader(BinaryReader br)
    {
      ProblemItem item=new ProblemItem();
      item.Read(br);
      return item;
    }
  }
}
