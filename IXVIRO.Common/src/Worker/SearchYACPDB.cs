/*
 * Looks up chess positions on YACPDB by their FEN and stores the matched IDs. It covers the
 * problems of one tournament, and diagram rows picked by an SQL filter, either for that tournament
 * or for all. Problems are checked when Tourney is set. Diagrams are checked when there is no
 * Tourney or it is finalized. Both paths reset Found, so the final message shows the count from
 * the last path that ran. The static overloads can also be used without a worker; they write each
 * diagram's result back to the diagram table and, for solving tourneys, to the tournament's own
 * problem.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;
using IXVIRO.Models.DB.Rounds;
using IXVIRO.Models.DB.STPDB;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Enums;
using IXVIRO.Services.DB.Tournaments;
using MMUtil.Helpers.Worker;
using MmUtil = MMUtil.Translation;
using IXVIRO.Services.DB.Diagrams;
using IXVIRO.YACPDB;
using IXVIRO.YACPDB.DTO;

namespace IXVIRO.Common.Worker
{
  public class SearchYACPDB : CfgWorkerBase
  {
    /// <summary>
    /// When empty, the diagram query uses the default status filter instead.
    /// </summary>
    public List<ScanStatus> Statuses2Check { private get; set; } = new List<ScanStatus>();

    public SearchYACPDB(WCfg cfg)
      : base(cfg)
    {
    }

    public XTournament Tourney { get; set; }

    public int Found { get; private set; }

    protected override void OnDoWork(DoWorkEventArgs e)
    {
      if (Tourney != null) ProcessProblemRecords();
      if (Tourney == null || Tourney.Status == ETournamentStatus.Finalized)
      {
        ProcessDiagramRecords();
      }
      // $(Number) in the translated text is replaced by Found.
      base.UpdateProgress(_cfg[MmUtil.EM.SearchingYACPDB].Replace("$(Number)", Found.ToString()),
        100);
    }

    private void ProcessProblemRecords()
    {
      Found = 0;
      bool changes = false;
      int overall = Tourney.NumberOfProblems, i = 0;
      foreach (MRoundInfo ri in Tourney.Rounds.Items)
      {
        foreach (RoundProblem rp in ri.Items)
        {
          int percent = (i * 100) / overall;
          base.UpdateProgress($"YACPDB? [{i} / {overall} - {percent}%]\r\n", 0);
          var p = rp.Problem;
          // A problem counts as found even when no exact match exists; its YACPDB value then
          // becomes ExactMatchOrDefault.
          var result = new Yacpdb().QueryByFEN(p.FEN);
          if (result.Type == ScanStatus.Found)
          {
            Found++;
            int? got = result.ExactMatchOrDefault;
            // Only real differences mark the tournament dirty, and it is saved once after all
            // rounds.
            if (p.YACPDB != got)
            {
              p.YACPDB = got;
              changes = true;
            }
          }
          i++;
        }
      }
      if (changes)
      {
        _cfg.DSM.Get<ITournamentService>().Save(Tourney);
        _cfg.DSM.Release<ITournamentService>();
      }
    }

    private static string SqlQuote(string value)
    {
      // Doubles single quotes for SQL string literals, e.g. O'Neil becomes O''Neil; null stays
      // null.
      return value?.Replace("'", "''");
    }

    private void ProcessDiagramRecords()
    {
      var ids = _cfg.DSM.Get<IDiagramService>();
      string statusIn = "status NOT IN ('1','5')";
      if (Statuses2Check.Any())
      {
        // Each status is written as its quoted integer value, e.g. statuses 2 and 3 give "status
        // IN ('2','3')".
        statusIn = "status IN (" + string.Join(",", Statuses2Check.ConvertAll(x => $"'{(int)x}'")) + ")";
      }
      string sq = "SELECT * FROM Diagram WHERE LENGTH(problem_id)=2 AND ";
      string q = (Tourney == null
        ? sq + " " + statusIn
        : sq + " tourney_id='" + SqlQuote(Tourney.ID) + "' AND " + statusIn);

      var list = ids.GetByIds(null, q);
      _cfg.DSM.Release<IDiagramService>();
      int overall = list.Items.Count, i;
      Found = 0;
      DateTime now = DateTime.UtcNow;
      string other = $"{_cfg[MmUtil.EM.Time].ToUpper()}: {now:dd.MM HH:mm}    ";

      for (i = 0; i < list.Items.Count; i++)
      {
        // The static cancel flag is read before each diagram, and the loop stops with the
        // cancelled message.
        if (MMUtil.Helpers.Worker.WorkerBase.Cancelling)
        {
          SetCancelledMessage();
          return;
        }
        int percent = (i * 100) / overall;
        string message = $"[Diagrams]YACPDB? [{i} / {overall} - {percent}%]\r\n{_cfg[MmUtil.EM.Found].ToUpper()}: {Found}\r\n{other}";
        base.UpdateProgress(message, percent);
        Diagram d = list.Items[i];
        Found += CheckAndUpdateYACPDB(_cfg, d);
        if (Tourney != null) 
          ids.UpdateTwinsIfAny(d.TourneyID, d.ProblemID);
      }
    }

    public static int CheckAndUpdateYACPDB(WCfg cfg, string tourneyID)
    {
      int found = 0;
      var ds = cfg.DSM.Get<IDiagramService>();
      // Only two-character problem IDs with no stored YACPDB value are picked, and each twin
      // update runs after that diagram's own update.
      var list = ds.GetByIds(null, "SELECT * FROM Diagram WHERE tourney_id='"
        + SqlQuote(tourneyID) + "' AND LENGTH(problem_id)=2 AND yacpdb IS NULL");
      cfg.DSM.Release<IDiagramService>();
      foreach (Diagram d in list.Items)
      {
        found += CheckAndUpdateYACPDB(cfg, d);
        ds.UpdateTwinsIfAny(tourneyID, d.ProblemID);
      }
      return found;
    }

    public static int CheckAndUpdateYACPDB(WCfg cfg, Diagram d)
    {
      // Diagrams already Found or Duplicated count as found without a new query.
      if (d.Status == ScanStatus.Found || d.Status == ScanStatus.Duplicated) return 1;

      var service = cfg.DSM.Get<IDiagramService>();
      // A FEN with no pieces, written with slashes or dots, is marked NotProblem without querying.
      if (d.FEN == "8/8/8/8/8/8/8/8" || d.FEN == "8.8.8.8.8.8.8.8")
      {
        d.YACPDB = null;
        d.Status = ScanStatus.NotProblem;
        d.Verified = false;
        service.UpdateYacpdb(d);
        return 0;
      }
      var result = new Yacpdb().QueryByFEN(d.FEN);
      // Found takes the first exact match; NotProblem clears the value; any other type keeps the
      // existing YACPDB and stores only the status.
      switch (result.Type)
      {
        case ScanStatus.Found:
          d.YACPDB = result.ExactMatches[0];
          break;
        case ScanStatus.NotProblem:
          d.YACPDB = null;
          break;
      }
      d.Status = result.Type;
      d.Verified = false;
      service.UpdateYacpdb(d);
      cfg.DSM.Release<IDiagramService>();
      //Automatikus update ne traninget eseten.
      if (d.TourneyType == ETourneyType.Solving && int.TryParse(d.ProblemID, out int proID))
      {
        var ts = cfg.DSM.Get<ITournamentService>();
        var t = ts.Get(d.TourneyID);
        var mp = t.Rounds.FindProblemByID(proID);
        if (mp != null && mp.YACPDB != d.YACPDB)
        {
          mp.YACPDB = d.YACPDB;
          ts.Save(t);
        }
        cfg.DSM.Release<ITournamentService>();
      }
      return result.Type == ScanStatus.Found ? 1 : 0;
    }
  }
}
