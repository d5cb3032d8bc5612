/*
 * Builds a combined tournament report from the section choices serialized in info.AddParams. For
 * each included choice, in order, it either initializes the matching section object or asks the
 * league details service for points or standings data. It appends a WfccSectionItem with page
 * break, type and title, and merges each section's header captions into BS.Headers. League objects
 * for the tournament's distinct league IDs are loaded first through ILeagueService, which is
 * released before the details service is taken and used for the whole loop. Individual and team
 * results are always added, while the other kinds are skipped when they have no data.
 */
using System;using System.Collections.Generic;using System.IO;using System.Linq;using System.Text;using System.Threading.Tasks;using System.Xml.Serialization;namespace IXVIRO.Common{using MMProblem;using MMUtil;using MMUtil.Translation;using Models;using Models.DB.Leagues.LeagueDetailsNS;using Models.DB.Leagues.LeagueNS;using Models.DB.Rounds;using Models.DB.WfccCombo;using Models.Enums;using Models.Reports;using Models.Reports.Leagues;using Models.Reports.Leagues.WfccResults;using Models.Stats.Norms;using Services;using Services.DB.LeagueDetails;using Services.DB.Leagues;[XmlRoot("RC")]public class ResultsComboReport:TourneyReportBase{public override bool ExcelSupported=>false;[XmlAttribute("XT")]public bool ExcludeTitle{get;set;}public IndividualResultsSection IRS{get;set;}=new IndividualResultsSection();public TeamResultsSection TRS { get; set; } = new TeamResultsSection();public ProblemsDifficultySection PDS{get;set;}=new ProblemsDifficultySection();public NormsSection NS{get;set;}=new NormsSection();[XmlArray(ElementName="L")]	[XmlArrayItem(ElementName = "I")]	public List<WfccSectionItem> Sections{get;set;}=new List<WfccSectionItem>();public override void Initialize(XTournament xt, ReportInfo info){base.Initialize();var dto=WXmlSerialization.CreateFromXmlString<WfccComboItemList>(info.AddParams);ExcludeTitle=dto.ExcludeTitle;var ids=xt.Leagues.DistinctLeagueIDs();var leagues=new List<League>();var leagueService=Cfg.DSM.Get<ILeagueService>();foreach(var id in ids){leagues.Add(leagueService.Get(id,true,true));}
// The league list is already filled, so the league service can be released before the loop.
Cfg.DSM.Release<ILeagueService>();var service=Cfg.DSM.Get<ILeagueDetailsService>();foreach(var section in dto.Items.Where(x=>x.Include)){switch(section.ReportType){case EReportType.IndividualResults:BS.Headers=MergeHeaders(BS.Headers,IRS.Init(Cfg,xt,info));
Sections.Add(new WfccSectionItem{PageBreak=section.PageBreak,ReportType=section.ReportType,Title=TBS.Info.Name});
// TRS.Init sets Name from info.Name, and it is overwritten right after with the translated prefix
// and team results caption.
break;case EReportType.TeamResults:BS.Headers=MergeHeaders(BS.Headers,TRS.Init(Cfg,xt,info,BS));TRS.Name=Cfg[EM.t]+" "+Cfg[EM.TeamResults];
Sections.Add(new WfccSectionItem{PageBreak=section.PageBreak,ReportType=section.ReportType,Title=TRS.Name});
break;case EReportType.NormsTitles:BS.Headers=MergeHeaders(BS.Headers,NS.Init(Cfg,xt));
// Norms and titles get a section entry only if Init found at least one norm or title.
if(NS.Any())Sections.Add(new WfccSectionItem{PageBreak=section.PageBreak,ReportType=section.ReportType,Title=Cfg[EM.Norms]+" & "+Cfg[EM.TitlesGained]});
break;case EReportType.ProblemsDifficulty:BS.Headers=MergeHeaders(BS.Headers,PDS.Init(Cfg,info,xt));
if(PDS.Any())Sections.Add(new WfccSectionItem{PageBreak=section.PageBreak,ReportType=section.ReportType,Title=Cfg[EM.ProblemsDifficulty]});
// The league is matched by league type, and a choice naming a type the tournament has no league
// for throws. The local function fills the DTO through its chained Use calls when the DTO is
// constructed.
break;case EReportType.LeaguePoints:{var league=leagues.FirstOrDefault(x=>x.LType.ID==section.LeagueTypeId)??throw new Exception("[EX-86D7FBDD] UNEXPECTED");void configure(CreateTournamentReportDto d)=>d.UseLeagueId(league.ID)
.UseTournamentId(xt.ID)
.UseReportName($"L-{league.ID}-{xt.ID}-{Cfg[EM.Points]}")
.UseOutDir(Cfg.ReportsDir)
.UseXsltDir(Path.Combine(Cfg.StartupDir,"xslt"));var dto1=new CreateTournamentReportDto(configure);var tr=league.Name+" - "+Cfg[EM.Points];if(league.HasSections){var hasData=service.CreateSectionsTournamentReport(dto1);
// A null result means no points data, and no section entry is added.
if(hasData!=null){
Sections.Add(new WfccLeagueSectionsPointsSectionItem{PageBreak=section.PageBreak,ReportType=EReportType.LeaguePointsSections,Points=hasData,Title=tr});
}
}
else{var hasData=service.CreateTournamentReport(dto1);
if(hasData!=null){
Sections.Add(new WfccLeaguePointsSectionItem{PageBreak=section.PageBreak,ReportType=EReportType.LeaguePoints,Points=hasData,Title=tr});
}
}
}
// When all results count, the report version is forced to V0 whatever the choice asked for.
break;case EReportType.LeagueStandings:{var league=leagues.FirstOrDefault(x=>x.LType.ID==section.LeagueTypeId)??throw new Exception("[EX-80864F30] UNEXPECTED");var version=section.ReportVersion;if(league.Rules.AreAllResultsCounting){version=EReportVersion.V0;}
// The title is the league name, then the translated prefix only for final standings, then the
// standings caption with the end date formatted day.month.year.
var dto1=new CreateLeagueStandingsReportDto{LeagueID=league.ID,ReportName=$"L-{league.ID}-{Cfg[EM.Standings]}",ReportVersion=version,OnDate=xt.EndDate,OutDir=Cfg.ReportsDir,XsltDir=Path.Combine(Cfg.StartupDir,"xslt")};var sb=new StringBuilder(league.Name+" - ");if(section.FinalStandings)sb.Append(Cfg[EM.t]+" ");
sb.Append($"{Cfg[EM.Standings]} ({xt.EndDate:dd.MM.yyyy})");var tr=sb.ToString();if(league.HasSections){
var hasData=service.CreateSectionLeagueStandingsReport(dto1);
if(hasData!=null){
Sections.Add(new WfccLeagueSectionsStandingsSectionItem{PageBreak=section.PageBreak,ReportType=EReportType.LeagueSectionsStandings,Standings=hasData,Title=tr});
}
}
else{var hasData=service.CreateLeagueStandingsReport(dto1);
if(hasData!=null){
Sections.Add(new WfccLeagueStandingsSectionItem{PageBreak=section.PageBreak,ReportType=EReportType.LeagueStandings,Standings=hasData,Title=tr});
}
}
}
break;}
}
// Headers are sorted by key so the combined list has one order however the sections were chosen.
Cfg.DSM.Release<ILeagueDetailsService>();BS.Headers=BS.Headers.OrderBy(x=>x.Key).ToList();}
/// <summary>
/// Returns a new list and leaves h1 unchanged. The first caption seen for a key wins, and new keys
/// are appended. For example, h1 {Country, Name} and h2 {Name, Rank} give {Country, Name, Rank},
/// with Name keeping h1's text.
/// </summary>
static List<HeaderMap> MergeHeaders(List<HeaderMap> h1,List<HeaderMap> h2){var list=new List<HeaderMap>(h1);foreach(var hm in h2){if(!list.Exists(x=>x.Key==hm.Key)){list.Add(hm);}}
return list;}}}
