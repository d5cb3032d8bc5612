/*
 * Renames solvers whose stored ID no longer matches the ID SolverUtil builds from their current
 * name. A first pass collects old-to-new ID pairs, plus the tournaments holding each renamed
 * solver's results. A second pass records an IdChange, saves a re-keyed clone, rewrites those
 * tournaments and three tables, then deletes the old record. Each rename is logged to a UTF-8 text
 * file under TempDir. The method returns that file's path, or null when nothing needed renaming.
 */
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Services.DB.Tournaments;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace IXVIRO.Common.Fixes
{
    public static class FixesEngine
    {
        private static string GetLogPath(WCfg cfg, string apendix)
        {
            // The name has minute resolution, and the writer is opened with append set to false,
            // so a second run in the same minute overwrites the earlier log.
            string name = string.Format("{0:yyyy-MM-dd-HH-mm}-{1}.txt",
                DateTime.UtcNow, apendix);

            return Path.Combine(cfg.TempDir, name);
        }

        public static string FixSolverIDs(WCfg cfg)
        {
            var s = cfg.DSM.Get<ISolverService>();
            var ss = s.GetIDs();
            var nids = new Dictionary<string, string>();
            var tids = new Dictionary<string, List<string>>();
            for (int i = 0; i < ss.Count; i++)
            {
                var sol = s.Get(ss[i]);

                var nid = SolverUtil.GetNewSolverID(
                    cfg, sol.LastName, sol.FirstName);

                // Only characters 0-1 and 4-5 are compared, so a difference elsewhere alone
                // triggers no rename. Both IDs need at least six characters, or Substring throws.
                var s0_newer =
                    sol.ID.Substring(0, 2) != nid.Substring(0, 2) ||
                    sol.ID.Substring(4, 2) != nid.Substring(4, 2);

                if (s0_newer)
                {
                    // A repeated ID from GetIDs would make Add throw.
                    nids.Add(sol.ID, nid);
                    var txt = cfg.DB.ExecStrArrayQuery(
                        "SELECT tournament_id FROM SolverResult " +
                        "WHERE solver_id='" + sol.ID.Replace("'", "''") + "'");

                    // Solvers with no results get no tids entry, so the tournament rewrite below
                    // is skipped for them.
                    if (txt.Count > 0)
                    {
                        tids.Add(sol.ID, new List<string>());
                        tids[sol.ID].AddRange(txt);
                    }
                }
            }

            if (nids.Keys.Count == 0)
            { return null; }

            string logTxt = GetLogPath(cfg, "FIX-SOLVER-IDS");
            // Captured once, so every IdChange in this run gets the same day; the constructor
            // below keeps only the date part.
            DateTime now = DateTime.UtcNow;
            using (TextWriter log = new StreamWriter(logTxt, false, Encoding.UTF8))
            {
                int ii = 0;
                foreach (var k in nids.Keys)
                {
                    ii++;
                    var t0 = s.Get(k);
                    var newid = nids[k];

                    cfg.DSM.Get<ISolverService>().Insert(new IdChange
                    {
                        Date = new DateTime(now.Year, now.Month, now.Day),
                        UID = t0.UID,
                        OldId = t0.ID,
                        NewId = newid,
                        NewName = t0.Name,
                    });
                    cfg.DSM.Release<ISolverService>();

                    // The clone is changed and saved, while t0 keeps the old ID used in the
                    // IdChange above and in the log line.
                    var t1 = (Solver)t0.Clone();
                    log.WriteLine(ii.ToString() + ". " + k + " => " + newid +
                        " (" + t1.Name + ")");

                    // The record under the new ID is saved before the old one is deleted at the
                    // end of the loop. If a later step throws, renames already finished stay
                    // applied.
                    t1.UpdateID(newid);
                    s.Save(t1);

                    if (tids.ContainsKey(k))
                    {
                        var tt = cfg.DSM.Get<ITournamentService>();
                        foreach (var ti in tids[k])
                        {
                            var t = tt.Get(ti);
                            t.UpdateSolverID(k, newid);
                            tt.Save(t);
                        }

                        cfg.DSM.Release<ITournamentService>();
                    }

                    // Rows in these tables refer to solvers by solver_id and are re-pointed
                    // directly in SQL.
                    var ts = new[] { "NewPhoto", "SolverRating", "SolverResult" };
                    foreach (var t in ts)
                    {
                        cfg.DB.ExecNonQuery(
                            "UPDATE " + t + " SET solver_id='" + newid.Replace("'", "''") + "' " +
                            "WHERE solver_id='" + k.Replace("'", "''") + "'");
                    }

                    s.Delete(k);
                }

                log.WriteLine();
                log.WriteLine("Updated " + ii.ToString() + " 'Solver' records!");
            }

            cfg.DSM.Release<ISolverService>();
            return logTxt;
        }
    }
}
