/*
 * Prepares the team results part of a report. Init fills the header captions and two colour
 * entries: the team header is white for V1 and the results colour otherwise. It copies the first
 * info.AfterRound rounds and derives the maxima from them. For example, 6 problems × 5 points per
 * problem × 3 best results gives MaxPoints 90. MaxTime is the rounds' MaxTime times the
 * best-results count. The constructor creates Results and Rounds so Init can append to Rounds
 * directly.
 */
using System.Collections.Generic;using System.Linq;using System.Xml.Serialization;namespace IXVIRO.Common{using MMUtil.Translation;using Models;using Models.Enums;using Models.DB.Rounds;using Models.Reports;public class TeamResultsSection{public TeamResultsSection(){Results=new TeamResultList();Rounds=new MRoundInfoList();}
/// <summary>
/// Init sets Name to the report name, and callers may replace it afterwards.
/// </summary>
[XmlAttribute(AttributeName="NN")]public string Name{get;set;}[XmlAttribute(AttributeName="MP")]
public int MaxPoints{get;set;}[XmlAttribute(AttributeName="MT")]
public int MaxTime{get;set;}[XmlAttribute(AttributeName="NB")]
public int NumberOfBestResults{get;set;}[XmlElement(ElementName="RS")]
public TeamResultList Results{get;set;}[XmlElement(ElementName="RN")]
public MRoundInfoList Rounds{get;set;}public List<HeaderMap>Init(WCfg cfg,XTournament xt,ReportInfo info,BaseSection bs){var clWhite=bs.Version==EReportVersion.V1?"#FFFFFF":cfg.Settings.Colors[ColorIndex.Results].ToString();Name=info.Name;var res=new List<HeaderMap>(12);res.Add(new HeaderMap("Assistant",cfg[EM.Assistant]));res.Add(new HeaderMap("Country",cfg[EM.Country]));res.Add(new HeaderMap("MainJudge",cfg[EM.MainJudge]));res.Add(new HeaderMap("Name",cfg[EM.Name]));res.Add(new HeaderMap("Points",cfg[EM.Points]));res.Add(new HeaderMap("ProblemsSelectedBy",cfg[EM.ProblemsSelectedBy]));res.Add(new HeaderMap("Rank",cfg[EM.Rank]));res.Add(new HeaderMap("Round",cfg[EM.Round]));res.Add(new HeaderMap("Time","⏱"));res.Add(new HeaderMap("Total",cfg[EM.Total]));res.Add(new HeaderMap("#BestRoundResult",cfg.Settings.Colors[ColorIndex.Tally].ToString()));res.Add(new HeaderMap("#TeamHeader",clWhite));Rounds.Items.AddRange(xt.Rounds.Items.Take(info.AfterRound));NumberOfBestResults=xt.NumberOfBestResults;MaxPoints=Rounds.NumberOfProblems*xt.Rounds.PointsPerProblem*NumberOfBestResults;MaxTime=Rounds.MaxTime*NumberOfBestResults;Results=TeamResultList.Create(cfg,xt,info.AfterRound);return res;}}}
