using System.Collections.Generic;using System.Xml.Serialization;using IXVIRO.Models;using IXVIRO.Models.Reports;namespace IXVIRO.Common{public class BaseSection{[XmlAttribute(AttributeName="BV")]
public string BinaryVersion{get;set;}="-";[XmlArray(ElementName="H")]	[XmlArrayItem(ElementName = "I")]	public List<HeaderMap> Headers{get;set;}=new List<HeaderMap>();[XmlElement(ElementName="FN")]
public string FileName{get;set;}[XmlAttribute(AttributeName="HSI")]
public bool HideSolverID{get;set;}[XmlAttribute(AttributeName="RFT")]
public bool RatingFromTo{get;set;}[XmlElement(ElementName="RSD")]
public static string ResourcesDir{get;set;}[XmlAttribute(AttributeName="VRS")]
public EReportVersion Version{get;set;}public void Init(WCfg cfg){if(cfg!=null){HideSolverID=cfg.Settings.HideSolverID;RatingFromTo=cfg.Settings.RankingFromTo;if(cfg.Level==1){BinaryVersion=cfg.StmbVersion.ShortVersion;}}}}}
