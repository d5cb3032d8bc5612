/*
 * Rebuilds one league's local WSC page set and records from the current tournament data. The
 * league's records are loaded and cloned into a working copy, and the copy is cleared. It is then
 * refilled from the league's tournaments, with one tournament per code, and checked against the
 * files in the league directory. Changed records are saved through the service, and the info pages
 * are generated from the saved data. Last, a checksum list of the directory is compared with the
 * last uploaded list to give Updates. Aborted and Output carry the result, whether a step threw or
 * the standings check stopped the run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using MMUtil;
using IXVIRO.Common.Reports.WscInfos;
using IXVIRO.Models;
using IXVIRO.Models.DB.WscInfos;
using IXVIRO.Models.Helpers.Documents;
using IXVIRO.Models.Helpers.Documents.Enums;
using IXVIRO.Models.Helpers.FTP;
using IXVIRO.Models.Services;
using IXVIRO.Services.DB.Directors;
using IXVIRO.Services.DB.Leagues;
using IXVIRO.Services.DB.Locations;
using IXVIRO.Services.DB.Tournaments;
using IXVIRO.Services.DB.WscInfos;
using IXVIRO.Util;
using Task = MMUtil.Helpers.Worker.WorkerBase;

namespace IXVIRO.Common.Worker
{
  public class ProcessWscChangesWorker : CfgWorkerBase
  {
    //-------------------------------------------------------------------------P R O P E R T I E S
    public bool Aborted { get; private set; }

    /// <summary>
    /// Starts empty and is replaced only when CheckUpdates runs to its end.
    /// </summary>
    public CrudUpdatesDto Updates { get; private set; }

    private readonly IXVIRO.Models.DB.Leagues.LeagueNS.League _league;

    private readonly IWscInfoService _wscInfoService;

    public bool TableUpdated { get; private set; }

    public string Output { get; private set; }

    /// <summary>
    /// The codes that had a tournament ID before this run, and the codes that have one now but did
    /// not before.
    /// </summary>
    private List<string>
      _newCompletedTournaments
      , _oldCompletedTournaments;

    public string NewCompletedTournaments
    {
      // The new codes joined with " / ", for example "AB / CD"; empty when no code was newly
      // matched.
      get { return string.Join(" / ", _newCompletedTournaments); }
    }

    //----------------------------------------------------------------------------------------C T O R
    public ProcessWscChangesWorker(WCfg cfg, IXVIRO.Models.DB.Leagues.LeagueNS.League league, 
      IWscInfoService wscInfoService)
      : base(cfg)
    {
      _league = league;
      _wscInfoService = wscInfoService;
      Output = string.Empty;
      Updates = new CrudUpdatesDto();
    }

    #region ProcessWscChangesWorker members

    /// <summary>
    /// The order matters: the lists must exist before matching, matching fills the working copy
    /// before the scan reads it, and records are saved before the info page reloads them from the
    /// service. Checksums are taken last so they include the new pages. An exception stops the
    /// remaining steps, sets Aborted and puts its message in Output.
    /// </summary>
    protected override void OnDoWork(DoWorkEventArgs e)
    {
      try
      {
        string leagueDir;
        WscInfoList original, wip;
        PrepareLeagueDir(out leagueDir);
        CreateLists(out original, out wip);
        MatchTournaments(wip).ScanLocalWscDir(leagueDir, wip);
        UpdateWscInfoTableIfNeeded(original, wip);
        CreateInfoHtml(leagueDir);
        CheckUpdates(leagueDir);
      }
      catch (Exception ex)
      {
        Aborted = true;
        Output = ex.Message;
      }
    }

    private ProcessWscChangesWorker PrepareLeagueDir(out string leagueDir)
    {
      // Assigned first because an out parameter must be set before the throw below can leave the
      // method.
      leagueDir = null;
      string localWscDirectory = _cfg.Settings.LocalWscDirectory;
      if (localWscDirectory == null)
        throw new Exception("[EX-609DAE9F] Local 'wsc' directory does not exists!");
      // The league's folder is named by its year alias under the configured root and is created if
      // missing.
      leagueDir = Path.Combine(localWscDirectory, _league.YearAlias);
      MU.EnsureDirExists(leagueDir);
      return this;
    }

    private ProcessWscChangesWorker CreateLists(out WscInfoList original, out WscInfoList wip)
    {
      original = _wscInfoService.GetByLeagueId(_league.ID);
      // All changes go to the clone, so original keeps the stored state for the comparison in
      // UpdateWscInfoTableIfNeeded.
      wip = (WscInfoList)(original.Clone()); //WIP, Work In Progress, it will be a working copy
      // Must be read before the loop below clears every TournamentId, or every match would count
      // as new.
      _oldCompletedTournaments = wip.Items.Where(x => x.TournamentId != string.Empty).ToList().
        ConvertAll(x => x.Code);
      // Each record starts with default documents and no tournament, so a code that finds no
      // tournament ends up cleared and shows as a change.
      foreach (WscInfo wsc in wip.Items)
      {
        wsc.Documents = DocumentList.Default;
        wsc.TournamentId = string.Empty;
      }
      return this;
    }

    private ProcessWscChangesWorker MatchTournaments(WscInfoList wip)
    {
      _newCompletedTournaments = new List<string>();
      var dict = new Dictionary<string, IXVIRO.Models.DB.Tournaments.Tournament>();
      ITournamentService ts = _cfg.DSM.Get<ITournamentService>();
      // The league service is released right after the lookup, while the tournament service stays
      // held until the loop is done.
      var ltl = _cfg.DSM.Get<ILeagueService>().GetLeagueTournaments(new GetLeagueTournamentsDto(b => b.UseLeagueId(_league.ID)));
      _cfg.DSM.Release<ILeagueService>();
      foreach (string tourId in ltl.Items.ConvertAll(x => x.TournamentID))
      {
        IXVIRO.Models.DB.Tournaments.Tournament t = ts.Get(tourId);
        // A multi-location tournament is keyed by the country of the first local tournament that
        // includes this league; later local tournaments are skipped by the break.
        if (t.MultipleLocations)
        {
          ILocationService ls = _cfg.DSM.Get<ILocationService>();
          foreach (IXVIRO.Models.DB.LocalTournaments.LocalTournament lt in t.LocalTournaments.Items)
          {
            if (lt.LeagueIDs.Contains(_league.ID))
            {
              IXVIRO.Models.DB.Locations.Location l = ls.Get(lt.LocationID);
              string key = l.CountryID;
              // Dictionary.Add throws on a repeated key, so two tournaments mapping to one code
              // stop the whole run through the catch in OnDoWork.
              dict.Add(key, t);
              break;
            }
          }
          _cfg.DSM.Release<ILocationService>();
        }
        else
        {
          string ctry = t.TagCountry;
          // These two tag IDs replace the tag country with a fixed code; any other tag keeps
          // TagCountry.
          switch (t.TagID)
          {
            case 1006:
              ctry = "WCCC";
              break;
            case 1008:
              ctry = "ECSC";
              break;
          }
          dict.Add(ctry, t);
        }
      }
      _cfg.DSM.Release<ITournamentService>();

      foreach (WscInfo wsc in wip.Items)
      {
        // Codes with no tournament keep the cleared state set in CreateLists.
        if (!dict.Keys.Contains(wsc.Code)) continue;

        if (!_oldCompletedTournaments.Contains(wsc.Code)) _newCompletedTournaments.Add(wsc.Code);
        var t = dict[wsc.Code];
        wsc.TournamentId = t.ID;
        var tour = new XTournament(t);
        string tourFileName = tour.RootFileName(_cfg);
        // Path is start year, then end date as yyyy-MM-dd, a dash and the ID, giving for example
        // Y/D-ID.
        string dir = $"{t.StartDate.Year}/{t.EndDate:yyyy-MM-dd}-{t.ID}";

        if (tour.Docs.HasFlag(EDocStatus.IsFinalStanding))
        {
          Document d = wsc.Documents[DocumentType.Standings];
          d.Name = $"{tourFileName}-{d.Type}.pdf";
          d.RelativeDir = dir;
          d.Status = DocumentStatus.FromFile;
        }
        if (tour.Docs.HasFlag(EDocStatus.IsCurrentStanding))
        {
          Document d = wsc.Documents[DocumentType.CurrentStandings];
          d.Name = $"{tourFileName}-{d.Type}.pdf";
          d.RelativeDir = dir;
          d.Status = DocumentStatus.FromFile;
        }
        if (tour.Docs.HasFlag(EDocStatus.IsAnnouncement))
        {
          Document d = wsc.Documents[DocumentType.Announce];
          d.Name = $"{tourFileName}-{d.Type}.pdf";
          d.RelativeDir = dir;
          d.Status = DocumentStatus.FromFile;
        }

        // A book PDF wins over an archive folder. Only when there is no book does the Book slot
        // point to an .html page, and that page is marked as a URL rather than a file.
        if (tour.Docs.HasFlag(EDocStatus.IsBook))
        {
          Document d = wsc.Documents[DocumentType.Book];
          d.Name = $"{tourFileName}-{d.Type}.pdf";
          d.RelativeDir = dir;
          d.Status = DocumentStatus.FromFile;
        }
        else if (tour.Docs.HasFlag(EDocStatus.IsArchiveFolder))
        {
          Document d = wsc.Documents[DocumentType.Book];
          d.Name = $"{tourFileName}-{d.Type}.html";
          d.RelativeDir = dir;
          d.Status = DocumentStatus.Url;
        }
        wsc.Category = tour.WscCategory;
      }
      return this;
    }

    private ProcessWscChangesWorker ScanLocalWscDir(string leagueDir, WscInfoList wipList)
    {
      // Each file name is passed to the list's CheckFileName; an empty folder skips the loop, so
      // the percent division never runs with zero.
      string[] files = Directory.GetFiles(leagueDir);
      int count = files.Length;
      for (int i = 0; i < count; i++)
      {
        string fileName = files[i];
        // Percent counts the current file, e.g. the 1st of 4 files reports 25 and the 4th reports
        // 100.
        int percent = ((i + 1) * 100) / count;
        base.UpdateProgress($"[{i + 1:D3} / {count:D3} / {percent}%] {Path.GetFileName(fileName)}", percent);
        wipList.CheckFileName(fileName);
        Thread.Sleep(500);
      }
      return this;
    }

    private ProcessWscChangesWorker UpdateWscInfoTableIfNeeded(WscInfoList original, WscInfoList wip)
    {
      var sb = new StringBuilder(string.Empty);
      sb.AppendLine("WscInfo TABLE UPDATES:");
      int num = 1;
      // When the two lists compare equal, only the NO CHANGES line is reported and nothing is
      // saved.
      if (original == wip)
      {
        sb.AppendLine("\tNO CHANGES");
        Output = sb.ToString();
        return this;
      }

      foreach (WscInfo wscInfo in original.Items)
      {
        bool flag = false;
        // Processed records are never rewritten, even if the working copy differs.
        if (wscInfo.Status != WscInfoStatus.Processed)
        {
          // Indexed by code; the clone has the same codes as original, so each lookup lands on the
          // matching working record.
          WscInfo wsc = wip[wscInfo.Code];
          if (wscInfo.TournamentId != wsc.TournamentId)
          {
            sb.AppendLine($"{num++}. {wscInfo.Code} - tournament ID => '{wsc.TournamentId}'");
            flag = true;
          }
          if (wscInfo.Category != wsc.Category)
          {
            sb.AppendLine($"{num++}. {wscInfo.Code} - category => {wsc.Category}");
            flag = true;
          }
          foreach (Document document in wscInfo.Documents.Items)
          {
            // Each stored document is compared with the working document of the same type; the
            // report line shows the new document's extension.
            Document document2 = wsc.Documents[document.Type];
            if (document != document2)
            {
              sb.AppendLine($"{num++}. {wscInfo.Code} - {document.Type} => {document2.Extension}");
              flag = true;
            }
          }
          if (flag)
          {
            TableUpdated = true;
            // DownloadLinkOnly keeps its status; any other changed record becomes Modified with
            // the current time.
            if (wsc.Status != WscInfoStatus.DownloadLinkOnly)
              wsc.Status = WscInfoStatus.Modified;
            wsc.StatusDate = DateTime.Now;
            _wscInfoService.Save(wsc);
          }
        }
      }
      Output = sb.ToString();
      return this;
    }

    private ProcessWscChangesWorker CreateInfoHtml(string leagueDir)
    {
      string currXPathToFinalStandingsDocument = WUtil.CheckIfLocalFileExists(leagueDir, "pdf", "Current", "Standings");
      string finalXPathToFinalStandingsDocument = WUtil.CheckIfLocalFileExists(leagueDir, "pdf", "Final", "Standings");
      // Reloaded from the service so the page reflects the records just saved, not the in-memory
      // lists.
      var wscList = _wscInfoService.GetByLeagueId(_league.ID);
      // Stops without throwing when neither standings PDF exists but at least one record has a
      // tournament; CheckUpdates then skips its work because Aborted is set.
      if ((currXPathToFinalStandingsDocument == null 
           && finalXPathToFinalStandingsDocument == null)
          && wscList.Items.Exists(x => !string.IsNullOrWhiteSpace(x.TournamentId)))
      {
        Output = "Please ensure that there is a Final or Current Standings document in the local WSC directory!";
        Aborted = true;
        return this;
      }
      List<string> assistants = new List<string>();
      string director = string.Empty;
      string directorEmail = string.Empty;
      var ds = _cfg.DSM.Get<IDirectorService>();
      // Assistants are collected into a list, while a later Director entry overwrites an earlier
      // one.
      foreach (var ld in _league.Directors.Items)
      {
        var m = ds.Get(ld.DirectorId);
        switch (ld.Role)
        {
          case IXVIRO.Models.Enums.DirectorRole.Assistant: //Assistant
            assistants.Add(m.FirstName + " " + m.LastName);
            break;
          case IXVIRO.Models.Enums.DirectorRole.Director: //Director
            director = m.FirstName + " " + m.LastName;
            directorEmail = m.Email;
            break;
        }
      }
      _cfg.DSM.Release<IDirectorService>();

      var wsci = new WscInfoReport
      {
        SolvingPortal = _cfg.Settings.FTP.Server,
        LocalReport = false,
        RootTourneyDir = @"../../tourneys",
        RootImagesDir = @"../../images",
        DirectorsFinalized = _league.DirectorsFinalized.Bool2Text(),
        FinalReport = finalXPathToFinalStandingsDocument != null
      };
      // Prefers the final standings, then the current standings, and falls back to "-".
      wsci.StandingsReport = finalXPathToFinalStandingsDocument ?? currXPathToFinalStandingsDocument ?? @"-";
      wsci.Director = director;
      wsci.DirectorEmail = directorEmail;
      wsci.Assistants = string.Join(" / ", assistants);
      wsci.Initialize(_cfg, _league, wscList);
      string fileName = "info";
      string xmlFileName = Path.Combine(_cfg.ReportsDir, "_" + fileName + ".xml");
      // The same XML file is written twice. This first pass uses relative roots and produces
      // info.html.
      WXmlSerialization.Save2Xml(wsci, xmlFileName);
      string xslFileName = Path.Combine(_cfg.StartupDir, @"xslt\wsc\WSC-INFO.xslt");
      string htmlFileName = Path.Combine(leagueDir, fileName + ".html");
      Xslt.Xml2Html(xmlFileName, htmlFileName, xslFileName);

      // The second pass points links at the HTTP server and writes _info.html, which is then
      // opened with the system's default handler.
      wsci.LocalReport = true;
      wsci.RootTourneyDir = _cfg.Settings.FTP.HttpServer + @"/tourneys";
      wsci.RootImagesDir = _cfg.Settings.FTP.HttpServer + @"/images";
      WXmlSerialization.Save2Xml(wsci, xmlFileName);
      htmlFileName = Path.Combine(leagueDir, @"_" + fileName + ".html");
      Xslt.Xml2Html(xmlFileName, htmlFileName, xslFileName);
      System.Diagnostics.Process.Start(htmlFileName);
      return this;
    }

    private ProcessWscChangesWorker CheckUpdates(string localDir)
    {
      if (Aborted) return this;

      // A fresh checksum list of the directory is saved on every run.
      FileIdItemList loc = FileIdItemList.Create(localDir);
      string localCrcBin = Path.Combine(localDir, "_LocCrc32.bin");
      loc.ToBin(localCrcBin);
      string webCrcBin = Path.Combine(localDir, "_WebCrc32.bin");
      var web = new FileIdItemList();
      // Without a saved web list, the local list is compared against an empty one.
      if (File.Exists(webCrcBin)) web = FileIdItemList.FromBin(webCrcBin);
      Updates = loc.Updates(web);
      // The updates' text form is appended after the table report.
      if (Updates.Any()) Output += Updates;
      return this;
    }
    #endregion
  }
}
