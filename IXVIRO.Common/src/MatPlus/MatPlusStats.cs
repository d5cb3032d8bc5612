/*
 * Exports one HTML statistics page per solver, plus photos, into the MAT-PLUS-STATS folder of the
 * outbox. ExportSolverStatistics clears that folder and picks solver IDs with GetListOfSolverIDs.
 * For each ID it writes the photo if one exists, serializes a SolverStats object to a temporary
 * XML file and transforms it with the SolverStats XSLT into {id}.html. Progress and the final DONE
 * message go through OnProgressUpdate, and the static Cancelling flag is checked before each
 * solver.
 */
using IXVIRO.Common.Stats;
using IXVIRO.Models;
using IXVIRO.Models.ConfigData;
using IXVIRO.Models.DB.Tournaments;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Helpers;
using IXVIRO.Models.Stats.Solvers;
using IXVIRO.Services.DB.Photos;
using IXVIRO.Services.DB.Solvers;
using IXVIRO.Services.DB.Tournaments;
using IXVIRO.Util;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace IXVIRO.Common.MatPlus
{
    public class MatPlusStats
    {
        public delegate void ProgressUpdate(int value, string msg);
        public event ProgressUpdate OnProgressUpdate;

        private readonly WCfg _cfg;

        public static bool Cancelling { get; set; }

        public MatPlusStats(WCfg cfg)
        {
            _cfg = cfg;
        }

        /// <summary>
        /// With all false, returns only the solvers with individual results in tournaments that
        /// start on or after the start of the last rating period, without duplicates. With all
        /// true, returns every solver ID from the solver service. Each service taken from DSM is
        /// released right after its call.
        /// </summary>
        private List<string> GetListOfSolverIDs(bool all)
        {
            List<string> result = null;

            if (!all)
            {
                DateTime start = RatingUtil.LastRatingPeriod(_cfg).StartDate;

                result = new List<string>();

                string sqlQuery = @"SELECT id FROM Tournament WHERE start_dt>=" + MConvert.Date2Int(start);
                string[] ids = _cfg.DB.ExecStrArrayQuery(sqlQuery);

                foreach (string tournamentID in ids)
                {
                    Tournament t = _cfg.DSM.Get<ITournamentService>().Get(tournamentID);
                    _cfg.DSM.Release<ITournamentService>();

                    result.AddRange(t.IndividualResults.Items.ConvertAll<string>(x => x.SolverID));
                }

                result = result.Distinct().ToList();
            }
            else
            {
                result = _cfg.DSM.Get<ISolverService>().GetIDs();
                _cfg.DSM.Release<ISolverService>();
            }

            return result;
        }

        public void ExportSolverStatistics(bool all)
        {
            string expDirRoot = Path.Combine(_cfg.OutboxDir, "MAT-PLUS-STATS");
            WUtil.EnsureDirExists(expDirRoot, false);
            WUtil.EmptyDirectory(expDirRoot);

            OnProgressUpdate?.Invoke(0, "... creating a list of solver IDs to extract ...");

            List<string> ids = GetListOfSolverIDs(all);
            // Written once per export from the embedded UnknownPerson resource, before any
            // per-solver photo.
            File.WriteAllBytes(Path.Combine(expDirRoot, "UNKNWN.jpg"), DUtil.ImageToByteArray(Common.Properties.Resources.UnknownPerson));

            Dictionary<string, object> xsltArguments = new Dictionary<string, object>();            
            // The stylesheet gets an empty PhotosDir for every page, and the images are written to
            // expDirRoot next to the pages.
            xsltArguments.Add("PhotosDir", "");

            int count = ids.Count;
            // Progress is reported every count / 100 solvers, floored at 1. For example, 250
            // solvers gives 2, so reports come at i = 0, 2, 4 and so on, while 50 solvers gives 0,
            // which becomes 1 so every solver reports.
            int oneTenth = count / 100;
            if (oneTenth == 0) { oneTenth = 1; }

            for (int i = 0; i < count; i++)
            {
                if (Cancelling && OnProgressUpdate != null)
                {
                    OnProgressUpdate.Invoke(0, "CANCELED");
                    return;
                }

                string id = ids[i];
                SolverArgs args = new SolverArgs
                {
                    RM = _cfg.XSM,
                    ClassName = "SolverStats",
                    ID = id,
                    Dir = expDirRoot
                };

                byte[] blob = _cfg.DSM.Get<IPhotoService>().GetPhotoBlob(id);
                _cfg.DSM.Release<IPhotoService>();

                if (blob != null)
                {
                    File.WriteAllBytes(Path.Combine(expDirRoot, $"{id}.jpg"), blob);
                }

                SolverStats ss = new SolverStats(_cfg, args);
                // Every solver reuses the same temp.xml, so serializing and transforming must stay
                // in this order within one pass of the loop.
                string inputXmlFile = Path.Combine(_cfg.TempDir, "temp.xml");
                MMUtil.WXmlSerialization.Save2Xml(ss, inputXmlFile);

                string outputHtmlFile = Path.Combine(expDirRoot, $"{id}.html");
                string xsltHtmlFile = Path.Combine(Application.StartupPath, "xslt\\Stats\\SolverStats.xslt");
                MMUtil.Xslt.Xml2Html(inputXmlFile, outputHtmlFile, xsltHtmlFile, false, xsltArguments);

                // The reported value is the integer i * 100 / count, and the message shows i + 1.
                // With 250 solvers, i = 2 reports 0 with "3 / 250 [0.8%]".
                if (i % oneTenth == 0 && OnProgressUpdate != null)
                {
                    double percentage = Math.Round(i * 100.0 / count, 2);
                    OnProgressUpdate.Invoke(i * 100 / count, $"... extracting: {i + 1} / {count} [{percentage:0.0}%]");
                }
            }

            OnProgressUpdate?.Invoke(100, $"DONE ({expDirRoot})");
        }
    }
}
