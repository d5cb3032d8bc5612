/*
 * Creates a tournament report and returns the path of the HTML file it produces. League points and
 * league standings reports are built by the league details service from the "|"-separated
 * AddParams, and the Rules report is serialized and transformed directly. All other types are
 * created by reflection from a class name, then set up in a fixed order: configuration, base
 * section, tournament section, and finally the subclass's Initialize. The result is saved as XML
 * in the reports directory and turned into HTML with a stylesheet located by GetXsltPath.
 * TeamResultsReport is one such subclass: it fills a TeamResultsSection and stores the headers it
 * returns.
 */
using MMUtil;
using MMUtil.Translation;
using IXVIRO.Models;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Reports;
using IXVIRO.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace IXVIRO.Common
{
    [XmlRoot("TR")]
    public class TeamResultsReport : TourneyReportBase
    {
        public TeamResultsReport()
        {
            TRS = new TeamResultsSection();
        }

        public override bool ExcelSupported
        {
            get { return true; }
        }

        public TeamResultsSection TRS { get; set; }

        /// <summary>
        /// Runs the base Initialize before the section is filled. TRS.Init receives BS, and the
        /// headers it returns replace BS.Headers.
        /// </summary>
        public override void Initialize(XTournament tourney, ReportInfo info)
        {
            base.Initialize();

            BS.Headers = TRS.Init(Cfg, tourney, info, BS);
        } // Initialize
    }

    public abstract class TourneyReportBase : ReportBase
    {
        /// <summary>
        /// Created inline so every report object already has a section when Create calls TBS.Init.
        /// </summary>
        public TournamentBaseSection TBS { get; set; } = new TournamentBaseSection();

        public TourneyReportBase()
        {
        }

        /// <summary>
        /// Looks for fileName + ".xslt" under StartupDir, first in xslt\reports and then in
        /// resources. For "RulesReport" the first existing of those two files is returned. If
        /// neither exists, the message names the resources path, the last one tried.
        /// </summary>
        static string GetXsltPath(WCfg cfg, string fileName)
        {
            string tf = fileName + ".xslt";
            string[] dirs = { @"xslt\reports", "resources" };
            string xsl = null;
            foreach (var dir in dirs)
            {
                xsl = Path.Combine(cfg.StartupDir, dir, tf);
                if (File.Exists(xsl))
                    break;
            }
            if (!File.Exists(xsl)) 
                throw new InvalidProgramException(@"[EX-90050E42] Missing file: " + xsl);
            return xsl;
        }

        public abstract void Initialize(XTournament tourney, ReportInfo info);

        public static string Create(WCfg cfg, ReportInfo info, XTournament tourney)
        {
            // Report is reset at the start and later set to whichever report object this call
            // builds.
            Report = null;
            string rqn = "IXVIRO.Common.";
            string tn = rqn + info.Type.ToString() + "Report";

            string tag = MDU.FixFileName(tourney.RootFileName(cfg) + "-" + info.Name, false);
            switch (info.Type)
            {
                case EReportType.TournamentLeaguePoints:
                case EReportType.SectionLeaguePoints:
                    // AddParams is read as "leagueID|tournamentID|name part". For "5|T12|A" the
                    // report name is "LP-5-T12-A-" followed by a translated word. A non-numeric ID
                    // or fewer than three tokens makes this throw.
                    string[] tokens = info.AddParams.Split('|');
                    int leagueID = Int32.Parse(tokens[0]);
                    string tourneyID = tokens[1];
                    var r = new Models.DB.Leagues.LeagueDetailsNS.CreateTournamentReportDto(x =>
                    {
                        x.UseLeagueId(leagueID)
                         .UseTournamentId(tourneyID)
                         .UseReportName($"LP-{leagueID}-{tourneyID}-{tokens[2]}-{cfg[EM._38]}")
                         .UseOutDir(cfg.ReportsDir)
                         .UseXsltDir(Path.Combine(cfg.StartupDir, "xslt"));
                    });
                    Services.DB.LeagueDetails.ILeagueDetailsService lds 
                        = cfg.DSM.Get<Services.DB.LeagueDetails.ILeagueDetailsService>();
                    switch (info.Type)
                    {
                        case EReportType.TournamentLeaguePoints:
                            Report = lds.CreateTournamentReport(r);
                            break;
                        case EReportType.SectionLeaguePoints:
                            Report = lds.CreateSectionsTournamentReport(r);
                            break;
                    }
                    cfg.DSM.Release<Services.DB.LeagueDetails.ILeagueDetailsService>();
                    // League branches return the expected HTML path here and never reach the
                    // reflection path below.
                    return Path.Combine(r.OutDir, r.ReportName + ".html");
                case EReportType.TournamentLeagueStandings:
                case EReportType.SectionLeagueStandings:
                    // AddParams is read as "leagueID|date|name". The date goes through WDate, and
                    // its text form ends the report name.
                    string[] tokenss = info.AddParams.Split('|');
                    int leagueIDd = Int32.Parse(tokenss[0]);
                    WDate wd = new WDate { Value = tokenss[1] };
                    string rn = tokenss[2];
                    var rDto = new Models.DB.Leagues.LeagueDetailsNS.CreateLeagueStandingsReportDto
                    {
                        LeagueID = leagueIDd,
                        ReportName = $"LS-{rn}-{cfg[EM._165]}-{wd}",
                        ReportVersion = cfg.Settings.ReportVersion,
                        OutDir = cfg.ReportsDir,
                        XsltDir = Path.Combine(cfg.StartupDir, "xslt"),
                        OnDate = wd.Date
                    };
                    Services.DB.LeagueDetails.ILeagueDetailsService lds1 
                        = cfg.DSM.Get<Services.DB.LeagueDetails.ILeagueDetailsService>();
                    switch (info.Type)
                    {
                        case EReportType.SectionLeagueStandings:
                            Report = lds1.CreateSectionLeagueStandingsReport(rDto);
                            break;
                        case EReportType.TournamentLeagueStandings:
                            Report = lds1.CreateLeagueStandingsReport(rDto);
                            break;
                    }
                    cfg.DSM.Release<Services.DB.LeagueDetails.ILeagueDetailsService>();
                    return Path.Combine(rDto.OutDir, rDto.ReportName + ".html");
            }

            // The report class is found by name: "IXVIRO.Common." + type + "Report". Team results use
            // their own class; the other types listed here all share the individual results report class.
            switch (info.Type)
            {
                case EReportType.TeamResults:
                    break;
                case EReportType.FinalResults:
                case EReportType.SectionFinalResults:
                case EReportType.SectionResults:
                case EReportType.SectionStandings:
                case EReportType.Standings:
                case EReportType.CorrectSolutions:
                case EReportType.RankingLists:
                case EReportType.ReportAfterEachRound:
                case EReportType.ResultLists:
                case EReportType.SolutionsByCountries:
                case EReportType.WinnersAfterEachRound:
                    tn = rqn + EReportType.IndividualResults.ToString() + "Report";
                    break;
                // The Rules report is written into a folder named after the tournament ID inside
                // the reports directory, and that folder is created first if needed.
                case EReportType.Rules:
                    Rules.RulesReport rr = Rules.RulesEngineBase.From(cfg, tourney).CreateReport();
                    string outDir = Path.Combine(cfg.ReportsDir, tourney.ID);
                    Util.WUtil.EnsureDirExists(outDir, false);
                    string xmlp = Path.Combine(outDir, tag + ".xml");
                    WXmlSerialization.Save2Xml(rr, xmlp);

                    string xhtmp = Path.ChangeExtension(xmlp, ".html");
                    string xslt = GetXsltPath(cfg, "RulesReport");
                    Dictionary<string, object> param = new Dictionary<string, object>
                        { { "ResourcesDir", BaseSection.ResourcesDir } };
                    Xslt.Xml2Html(xmlp, xhtmp, xslt, false, param);
                    return xhtmp;
                // This type uses the Results2016 class name, and its BS.Version is set to
                // Format2016 after setup.
                case EReportType.IndividualResults2016:
                    tn = rqn + EReportType.Results2016.ToString() + "Report";
                    break;
            }

            // Type.GetType returns null when the name does not resolve, and
            // Activator.CreateInstance then throws.
            TourneyReportBase trpt = (TourneyReportBase)Activator.CreateInstance(Type.GetType(tn));
            Report = trpt;
            // Cfg must be set before Initialize, which reads it. For example, TeamResultsReport
            // passes Cfg to TRS.Init.
            trpt.Cfg = cfg;
            trpt.BS.Init(cfg);
            trpt.TBS.Init(cfg, info, tourney);
            trpt.SM = cfg.XSM;
            if (info.Type == EReportType.IndividualResults2016)
                trpt.BS.Version = EReportVersion.Format2016;

            trpt.Initialize(tourney, info);

            // Set after Initialize so the saved XML includes it. A tag "Cup-Final" and tournament
            // ID "T7" give "Cup-Final-T7.xml" and "Cup-Final-T7.html" in the reports directory.
            trpt.BS.FileName = tag + "-" + tourney.ID;
            string xmlPath = Path.Combine(cfg.ReportsDir, trpt.BS.FileName + ".xml");
            WXmlSerialization.Save2Xml(trpt, xmlPath);

            string xhtmlPath = Path.ChangeExtension(xmlPath, ".html");
            // The stylesheet is named after the runtime class. For final results, section final
            // results and result lists, the name is already IndividualResultsReport, and the
            // switch mainly adds the MinColWidth parameter. Other types pass no parameters.
            string fn = trpt.GetType().Name;
            Dictionary<string, object> aparam = null;
            switch (info.Type)
            {
                case EReportType.FinalResults:
                case EReportType.SectionFinalResults:
                case EReportType.ResultLists:
                    fn = nameof(EReportType.IndividualResults) + "Report";
                    aparam = new Dictionary<string, object>
                    {
                        { "MinColWidth", cfg.Settings.MinColWidth }
                    };
                    break;
            }
            string xsltPath = GetXsltPath(cfg, fn);
            Xslt.Xml2Html(xmlPath, xhtmlPath, xsltPath, false, aparam);

            return xhtmlPath;
        }
    }
}
