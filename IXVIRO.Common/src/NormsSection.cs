/*
 * Collects the norms and titles a rated tournament produced for its official solvers, and returns
 * the header captions its output needs. Init takes norms statistics once with the floor at the
 * tournament end date and once at the next day, and keeps the difference between them. It then
 * drops any title a solver already held before the start date. Any reports whether either list has
 * entries.
 */
using System;using System.Collections.Generic;using System.Linq;using System.Text;using System.Threading.Tasks;using System.Xml.Serialization;namespace IXVIRO.Common{using MMUtil.Translation;using Models;using Models.ConfigData.Print;using Models.Reports;using Models.Stats.Norms;using Stats;public class NormsSection{[XmlArray(ElementName="L")]
[XmlArrayItem(ElementName="I")]public List<ComboNorm>Norms{get;set;}=new List<ComboNorm>();[XmlAttribute(AttributeName="NC")]
public int NormsCount{get;set;}[XmlArray(ElementName="T")]
[XmlArrayItem(ElementName="I")]public List<ComboNorm>Titles{get;set;}=new List<ComboNorm>();[XmlAttribute(AttributeName="TC")]
public int TitlesCount{get;set;}public bool Any()=>Norms.Count+Titles.Count>0;public List<HeaderMap>Init(WCfg cfg,XTournament xt){var res=new List<HeaderMap>{new HeaderMap("Country",cfg[EM.Country]),new HeaderMap("ID",cfg[EM.ID]),new HeaderMap("Name",cfg[EM.Name]),new HeaderMap("Norm",cfg[EM.Norm]),new HeaderMap("Norms",cfg[EM.Norms]),new HeaderMap("SolvingTitles",cfg[EM.SolvingTitles]),new HeaderMap("Title",cfg[EM.Title]),new HeaderMap("TitlesGained",cfg[EM.TitlesGained])};if(xt.IsRated(false)){var args=new NormsArgs{FloorDate=xt.EndDate.Date,RM=cfg.XSM,SolverIDs=xt.IndividualResults.Items.Where(x=>!x.Unofficial).ToArray().ToList().ConvertAll(x=>x.SolverID),};var statsWithout=new NormsStats(cfg,args);statsWithout.Initialize(args);args.FloorDate=xt.EndDate.Date.AddDays(1);var statsWith=new NormsStats(cfg,args);statsWith.Initialize(args);statsWith.Subtruct(statsWithout);foreach(var item in statsWith.Items){if(item.TitleGained!="None"){Titles.Add(new ComboNorm{ID=item.ID,Name=item.Name,Gender=item.Gender,Country=item.Country,TitleGained=item.TitleGained});}
// Only norms recorded against this tournament's ID are listed, and each matching norm of a solver
// gives its own entry.
foreach(var nm in item.Norms)if(nm.TournamentId==xt.ID){Norms.Add(new ComboNorm{ID=item.ID,Name=item.Name,Gender=item.Gender,Country=item.Country,Golden=nm.Golden,Norms=nm.Norms});}}
// The counts are serialized apart from the lists and are set here only when the tournament is
// rated.
TitlesCount=Titles.Count;NormsCount=Norms.Count;}
// Iterates backwards so RemoveAt does not shift entries not yet checked. A title equal to the one
// the solver already had on the day before the start is not new, so it is removed and TitlesCount
// is kept in step.
if(Titles.Any()){var args=new NormsArgs{FloorDate=xt.StartDate.AddDays(-1).Date,SolverIDs=xt.IndividualResults.Items.ConvertAll(x=>x.SolverID)};var statsDateFloor=new NormsStats(cfg,args);args.RM=cfg.XSM;statsDateFloor.Initialize(args);for(var i=Titles.Count-1;i>=0;i--){var ti=Titles[i];var c=statsDateFloor.Items.Where(x=>x.ID==ti.ID);foreach(var item in c){if(ti.TitleGained==item.TitleGained){Titles.RemoveAt(i);TitlesCount--;break;}}}}
return res;}}}
