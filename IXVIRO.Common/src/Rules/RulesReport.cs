/*
 * Report for a rules check: a title, a description, tables and a problem report list, serialized
 * to XML with short names.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using IXVIRO.Models.DB.Rules;

using IXVIRO.Common.Problems;

namespace IXVIRO.Common.Rules
{
  public class RulesReport:ReportBase
  {
    public RulesReport()
    {
      Tables=new List<Table>();
      Problems=new ProblemReportItemList();
    }

    [XmlAttribute(AttributeName="T")]
    public string Title{get;set;}
    /// <summary>
    /// Without an attribute this is serialized as an element named Description.
    /// </summary>
    public string Description{get;set;}

    [XmlArray(ElementName="L")]
    [XmlArrayItem(ElementName="T")]
    public List<Table> Tables{get;set;}

    [XmlElement(ElementName="P")]
    public ProblemReportItemList Problems{get;set;}
  }
}
