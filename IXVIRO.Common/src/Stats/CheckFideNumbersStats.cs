/*
 * Walks the solvers picked by the query below, which requires a FIDE id and a fixed death_date
 * value. It fetches each solver's FIDE record and builds three XML-serialized lists: records that
 * could not be found, photos newly downloaded for solvers without one, and name mismatches between
 * the local data and FIDE. Initialize runs the loop, reports progress through WB and checks a
 * shared cancel flag; it then calls Normalize, which sorts the lists and fills in the counts.
 * AreThereDifferentNames classifies each mismatch, and only solvers whose FIDE record was found
 * reach the photo and name checks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Drawing.Imaging;

using MMUtil.Helpers.Strings;

using IXVIRO.Models.Enums;
using IXVIRO.Models.Helpers.FIDE;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.Stats.Args;
using IXVIRO.Models.Stats.FIDE;
using IXVIRO.Util;
using IXVIRO.Services.DB.Solvers;

namespace IXVIRO.Common.Stats
{
    /// <summary>
    /// The short element and attribute names keep the saved report compact; renaming any of them
    /// changes the XML, and reports already written will no longer read back.
    /// </summary>
    [XmlRoot(ElementName = "CFN")]
    public class CheckFideNumbersStats : StatsBase
    {
        [XmlArray(ElementName = "DN")]
        [XmlArrayItem(ElementName = "I")]
        public List<DiffNamesItem> DifferentNames { get; set; } = new List<DiffNamesItem>();

        /// <summary>
        /// Only Normalize fills this, with one pair per difference type present: the key is the
        /// enum name and the value is its count as a string.
        /// </summary>
        [XmlElement(ElementName = "DC")]
        public StringsPairList DifferentNamesCounts { get; set; } = new StringsPairList();

        [XmlArray(ElementName = "NP")]
        [XmlArrayItem(ElementName = "I")]
        public List<NewPhotoItem> NewPhotos { get; set; } = new List<NewPhotoItem>();

        [XmlArray(ElementName = "MF")]
        [XmlArrayItem(ElementName = "I")]
        public List<MissingFideRecordItem> MissingFideRecords { get; set; } = new List<MissingFideRecordItem>();

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild a saved report; this
        /// one does not call the base constructor that takes the configuration and args.
        /// </summary>
        public CheckFideNumbersStats()
        { }

        public CheckFideNumbersStats(WCfg cfg, StatsArgs args) :
            base(cfg, args)
        { }

        /// <summary>
        /// Initialize sets this to the number of selected solvers before the loop starts, so it
        /// holds that number even if the run is cancelled.
        /// </summary>
        [XmlAttribute(AttributeName = "T")]
        public int Total { get; set; }

        /// <summary>
        /// This count and the two below only mirror the list sizes, and only Normalize sets them.
        /// </summary>
        [XmlAttribute(AttributeName = "DNC")]
        public int DifferentNamesCount { get; set; }

        [XmlAttribute(AttributeName = "NPC")]
        public int NewPhotosCount { get; set; }

        [XmlAttribute(AttributeName = "MFC")]
        public int MissingFideRecordsCount { get; set; }

        public override bool ShowProgress
        {
            get { return true; }
        }

        /// <summary>
        /// The args are ignored, so every run gets the same report name.
        /// </summary>
        public override string GetReportName(StatsArgs _1)
        {
            const string cstReportBaseName = "CheckFideNumbers";
            
            return cstReportBaseName;
        }

        /// <summary>
        /// The counts are taken before sorting; DifferentNames is sorted by country, then
        /// difference type, then local name.
        /// </summary>
        public void Normalize()
        {
            DifferentNamesCount = DifferentNames.Count;
            NewPhotosCount = NewPhotos.Count;
            MissingFideRecordsCount = MissingFideRecords.Count;

            DifferentNames = DifferentNames
                .OrderBy(x => x.Country)
                .ThenBy(x => x.DifferenceType)
                .ThenBy(x => x.Ixviro)
                .ToList();

            NewPhotos = NewPhotos
                .OrderBy(x => x.Name)
                .ToList();

            MissingFideRecords = MissingFideRecords
                .OrderBy(x => x.Name)
                .ToList();

            // Distinct keeps first-appearance order, so the tally follows the sorted list; for
            // example, items ExtraInFide, ExtraInFide, HyphenIssue give the pairs
            // ("ExtraInFide","2") and ("HyphenIssue","1").
            var allDiffTypes = DifferentNames.ConvertAll(x => x.DifferenceType)
                .Distinct()
                .ToList();

            // A new list is created on each call, so calling Normalize again does not add
            // duplicate pairs.
            DifferentNamesCounts = new StringsPairList();

            foreach (var dType in allDiffTypes)
            {
                var c = DifferentNames.Count(x => x.DifferenceType == dType);

                DifferentNamesCounts.Items.Add(new StringsPair()
                {
                    Key = dType.ToString(),
                    Value = c.ToString()
                });
            }
        }

        public override void Initialize(StatsArgs args)
        {
            var AllSolvers = _cfg.DB.ExecStrArrayQuery("SELECT id FROM Solver WHERE fide_id IS NOT NULL AND death_date=99999999");
            // This query uses the same filter plus photo IS NULL, so its ids are a subset of
            // AllSolvers and mark the solvers that still need a photo.
            var AllEmptyPhotos = _cfg.DB.ExecStrArrayQuery("SELECT id FROM Solver WHERE fide_id IS NOT NULL AND death_date=99999999 AND photo IS NULL");
            // Downloaded photos go into a NEW-PHOTOS folder under the outbox, which is created
            // before the loop.
            var newPhotosDir = System.IO.Path.Combine(_cfg.OutboxDir, "NEW-PHOTOS");
            IXVIRO.Util.WUtil.EnsureDirExists(newPhotosDir, false);

            Total = AllSolvers.Count;
            var currSolver = 0;
            // Progress is reported every modulator solvers, about 200 times per run: a Total of
            // 1000 gives 5, and any Total below 200 gives 0, which is raised to 1 so the modulo
            // never divides by zero.
            var modulator = Total / 200;
            var currYear = DateTime.UtcNow.Year;

            if (modulator < 1)
            { modulator = 1; }

            var solverService = _cfg.DSM.Get<ISolverService>();

            for (var i = 0; i < Total; i++)
            {
                // The flag is checked once per solver; on cancel the method returns at once and
                // skips both releasing the solver service and Normalize, so the lists stay
                // unsorted and the counts stay zero.
                if (MMUtil.Helpers.Worker.WorkerBase.Cancelling)
                {
                    CancelledByUser = true;
                    return;
                }

                currSolver++;
                var id = AllSolvers[i];
                var solver = solverService.Get(id);
                // The first entry of the country history is used in every report item; First
                // throws if that history is empty.
                var country = solver.CountryHist.Items.First().Country;

                if (currSolver % modulator == 0)
                {
                    // For example, solver 250 of a Total of 1000 gives 25.
                    var perc = currSolver * 100 / Total;
                    WB.UpdateProgress(string.Format("{0} - {1} / {2} [{3}%]", solver.Name, currSolver, Total, perc), perc);
                }

                #region Add diff names
                var found = false;
                var attempt = 1;
                FideRecord f = null;

                // attempt starts at 1 and must stay below 3, so the lookup runs at most twice;
                // exceptions are swallowed and count as not found, and each miss waits 3 seconds.
                while (!found && attempt < 3)
                {
                    try
                    {
                        f = new FideRecord(solver.FIDEID);
                        found = f.Exists;
                    }
                    catch
                    { }
                    
                    if (!found)
                    { System.Threading.Thread.Sleep(3000); }

                    attempt++;
                }

                if (!found)
                {
                    // A missing birthdate gives a year of -1, and Age is computed from that value.
                    var yb = solver.Birthdate.IsMissing ? -1 : solver.Birthdate.Year;

                    MissingFideRecords.Add(new MissingFideRecordItem()
                    {
                        Id = solver.ID,
                        FideNumber = solver.FIDEID,
                        Name = solver.Name.ToUpper(),
                        Country = country,
                        YearOfBirth = yb,
                        Age = currYear - yb
                    });

                    // A solver with no FIDE record found skips the photo and name checks.
                    continue;
                }

                // Photos are fetched only for solvers without one, and are saved as JPEG files
                // named after the solver id; nothing is added when FIDE has no image.
                if (AllEmptyPhotos.Contains(id))
                {
                    if (f.Image != null)
                    {
                        var newPhotoPath = System.IO.Path.Combine(newPhotosDir, "" + id + ".jpg");

                        f.Image.Save(newPhotoPath, ImageFormat.Jpeg);

                        NewPhotos.Add(new NewPhotoItem()
                        {
                            Id = solver.ID,
                            FideNumber = solver.FIDEID,
                            Name = solver.Name.ToUpper()
                        });
                    }
                }

                // Names are compared only for solvers that are not flagged Deceased.
                if (!solver.Flags.HasFlag(ESolverFlags.Deceased))
                {
                    var diff = AreThereDifferentNames(solver, f);

                    if (diff != EDifferenceType.None)
                    {
                        DifferentNames.Add(new DiffNamesItem()
                        {
                            Id = solver.ID,
                            FideNumber = solver.FIDEID,
                            Country = country,
                            Ixviro = solver.Name.ToUpper(),
                            Fide = f.Name.ToUpper(),
                            DifferenceType = diff,
                            Wip = solver.Flags.HasFlag(ESolverFlags.WorkInProgress)
                        });
                    }
                }

                #endregion
            }

            // The service taken from DSM is released before the lists are sorted.
            _cfg.DSM.Release<ISolverService>();

            Normalize();
        }

        /// <summary>
        /// Checks run from most to least specific: exact match, swapped first and last name, hyphen
        /// versus space, then a comparison of the word sets. The FIDE first name loses ", DR." and
        /// "JR." before comparing. For example, "Anna Maria Smith" against FIDE "Smith, Anna" gives
        /// ExtraInIxviro.
        /// </summary>
        private EDifferenceType AreThereDifferentNames(Solver s, FideRecord f)
        {
            var ixviroF = s.FirstName.Trim().ToUpper();
            var ixviroL = s.LastName.Trim().ToUpper();
            // Only the FIDE first name is cleaned of these suffixes; the local names are only
            // trimmed and upper-cased.
            var fideF = f.FirstName.ToUpper().Replace(", DR.", "").Replace("JR.", "").Trim();
            var fideL = f.LastName.Trim().ToUpper();

            // Both sides are built as "LAST, FIRST", so equal strings mean an exact match.
            var st = ixviroL + ", " + ixviroF;
            var ff = fideL + ", " + fideF;

            if (st == ff)
            { return EDifferenceType.None; }

            if (ixviroF == fideL && ixviroL == fideF)
            { return EDifferenceType.ReversedNames; }

            // Hyphens count as spaces here: "SMITH-JONES, ANNA" matches "SMITH JONES, ANNA".
            if (st.Replace("-", " ") == ff.Replace("-", " "))
            { return EDifferenceType.HyphenIssue; }

            // The names are split on single spaces, so a double space yields an empty token; the
            // checks below use Contains, so repeated words are not counted.
            var ixviroNames = (ixviroF + " " + ixviroL).Split(' ').OrderBy(x => x).ToList();
            var fideNames = (fideF + " " + fideL).Split(' ').OrderBy(x => x).ToList();

            var extraInIxviro = ixviroNames.Exists(x => !fideNames.Contains(x));
            var extraInFide = fideNames.Exists(x => !ixviroNames.Contains(x));

            if (extraInIxviro && !extraInFide)
            { return EDifferenceType.ExtraInIxviro; }

            if (!extraInIxviro && extraInFide)
            { return EDifferenceType.ExtraInFide; }

            // This means the same words are split differently between first and last name, for
            // example local "ANNA MARIA" / "SMITH" against FIDE "MARIA" / "ANNA SMITH".
            if (!extraInIxviro && !extraInFide)
            { return EDifferenceType.OrderOnly; }

            // Each side has at least one word the other lacks.
            return EDifferenceType.Mixed;
        }
    }
}
