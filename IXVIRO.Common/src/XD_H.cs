/*
 * Collects data updates of several kinds (directors, rating lists, solvers, YACPDB fixes and
 * league diffs) into one document that can be summarised, named, merged and stored. TxtName builds
 * a file name from the non-empty categories. FromExcludedHFiles reads back every file matching
 * that name prefix and pools their YACPDB fixes. Write and Read share one fixed field order, and
 * Read uses the stored version to skip the parts that older streams lack.
 */
using MMProblem;
using MMProblem.Chess.moves;
using MMProblem.Conditions;
using MMUtil;
using MMUtil.Translation;
using IXVIRO.Common.AlgebraicChess;
using IXVIRO.Common.ClipboardHelpers;
using IXVIRO.Common.EventQueueHelpers;
using IXVIRO.Common.SCM;
using IXVIRO.Configuration;
using IXVIRO.Controllers.XCCTasks;
using IXVIRO.Controllers.XCCTasks.Queue;
using IXVIRO.Errors;
using IXVIRO.Models;
using IXVIRO.Models.DB.Directors;
using IXVIRO.Models.DB.Ratings;
using IXVIRO.Models.DB.Solvers;
using IXVIRO.Models.DB.STPDB;
using IXVIRO.Models.DTOs;
using IXVIRO.Models.DTOs.CheckCheck;
using IXVIRO.Models.Elements;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Events.Runtime;
using IXVIRO.Models.Events.Telemetry;
using IXVIRO.Models.Helpers;
using IXVIRO.Models.Helpers.AlgChessCmds;
using IXVIRO.Models.Helpers.LeagueDiffs;
using IXVIRO.Models.Helpers.Telemetry;
using IXVIRO.Models.SCM;
using IXVIRO.Models.Validation.DTOs;
using IXVIRO.Services.DB.Directors;
using IXVIRO.Services.Solving;
using IXVIRO.Services.v3.Webservices.ccserver;
using IXVIRO.Services.v3.Webservices.YACPDB;
using IXVIRO.Services.XCC;
using IXVIRO.YACPDB.data;
using System;
using System.Collections.Generic;
using System.IO;

namespace IXVIRO.Common
{
    /// <summary>
    /// Updates (class type H)
    /// </summary>
    public class XD_H : XDBase, IBinarySerialization
    {
        /// <summary>
        /// Read expects RatingLists only from version 2 and LeagueDiffs only from version 3.
        /// Appending another field needs a higher value here and a matching check in Read.
        /// </summary>
        private const ushort kVer = 3;

        public XD_H(WCfg cfg) : base(cfg)
        {
        }

#region Props

        public override EFormatType Format { get { return EFormatType.XD_H_UPDATES; } }

        /// <summary>
        /// Each collection starts as a new empty instance, which Read keeps for any field an older
        /// stream lacks.
        /// </summary>
        public DirectorList Directors { get; set; } = new DirectorList();
        public RatingListList RatingLists { get; set; } = new RatingListList();
        public SolverList Solvers { get; set; } = new SolverList();

        public FixYacpdbItemList Yacpdbs { get; set; } = new FixYacpdbItemList();

        public LeagueDiffsDto LeagueDiffs { get; set; } = new LeagueDiffsDto();

        /// <summary>
        /// Number of updated items
        /// </summary>
        public int Count
        {
            get
            {
                // Sums the item counts of all five collections. LeagueDiffs contributes its own
                // Count rather than an Items list.
                return Directors.Items.Count + RatingLists.Items.Count + Solvers.Items.Count + Yacpdbs.Items.Count + this.LeagueDiffs.Count;
            }
        }

        public static FixYacpdbItemList FromExcludedHFiles(WCfg cfg, string excludeDir)
        {
            FixYacpdbItemList result = new FixYacpdbItemList();

            // A missing directory throws rather than yielding an empty list. An existing directory
            // with no matching files yields an empty list.
            if (!System.IO.Directory.Exists(excludeDir))
            {
                throw new Exception("[EX-A160D2E3] Missing directory: " + excludeDir);
            }

            // The pattern matches the names TxtName produces, so update files saved under those
            // names are picked up.
            foreach (string item in System.IO.Directory.GetFiles(excludeDir, "(H)-UPDATES-*.txt"))
            {
                // A file that loads as anything other than an XD_H makes this cast throw.
                XD_H x = (XD_H)FromTxt(cfg, item);
                // Only the YACPDB fixes are pooled; the other collections of each file are
                // ignored.
                result.Merge(x.Yacpdbs);
            }

            return result;
        }

        public string TxtName
        {
            get
            {
                // Each non-empty category adds a letter and its count in the fixed order D, R, S,
                // Y, L, joined by hyphens. Two directors and three YACPDB fixes give [D2-Y3], and
                // an empty document gives [].
                var parts = new List<string>();
                int p = this.Directors.Items.Count;
                if (p > 0)
                {
                    parts.Add(string.Format("D{0}", p));
                }

                p = this.RatingLists.Items.Count;
                if (p > 0)
                {
                    parts.Add(string.Format("R{0}", p));
                }

                p = this.Solvers.Items.Count;
                if (p > 0)
                {
                    parts.Add(string.Format("S{0}", p));
                }

                p = this.Yacpdbs.Items.Count;
                if (p > 0)
                {
                    parts.Add(string.Format("Y{0}", p));
                }

                p = this.LeagueDiffs.Count;
                if (p > 0)
                {
                    parts.Add(string.Format("L{0}", p));
                }

                string partsS = string.Join("-", parts);
                // The time is the current UTC time to the minute, not the document's Timestamp, so
                // repeated reads can give different names.
                return string.Format("(H)-UPDATES-{0:yyyy-MM-dd-HH-mm}-[{1}].txt", DateTime.UtcNow, partsS);
            }
        }

        public override XDInfo Info
        {
            get
            {
                IDirectorService dsDirectors = _cfg.DSM.Get<IDirectorService>();
                XDInfo info = new XDInfo() { Timestamp = Timestamp, Type = EXDType.Fixes, User = dsDirectors.Get(UserID).Name };
                _cfg.DSM.Release<IDirectorService>();

                List<string> vl = new List<string>() { _cfg[EM.UU618], _cfg[EM.UU1113] };
                List<string> vvl = new List<string>() { info.User, "UPDATES" };

                // i numbers only the categories that have items, so the list has no gaps. The
                // order here is directors, solvers, rating lists, then YACPDB.
                int i = 1, p;
                p = this.Directors.Items.Count;
                if(p > 0)
                {
                    vl.Add((i++).ToString() + ".");
                    vvl.Add("Updated " + p.ToString() + " 'Director' records.");
                }
                p = this.Solvers.Items.Count;
                if(p > 0)
                {
                    vl.Add((i++).ToString() + ".");
                    vvl.Add("Updated " + p.ToString() + " 'Solver' records.");
                }
                p = this.RatingLists.Items.Count;
                if(p > 0)
                {
                    vl.Add((i++).ToString() + ".");
                    vvl.Add("Added " + p.ToString() + " 'RatingList' records.");
                }
                p = this.Yacpdbs.Items.Count;
                if(p > 0)
                {
                    vl.Add((i++).ToString() + ".");
                    vvl.Add("Updated " + p.ToString() + " YACPDB numbers.");
                }

                info.Info = FormatLabelValueStrings(vl, vvl);

                return info;
            }
        }

        public override UsageItem UsageItem
        {
            get
            {
                UsageItem ui = base.UsageItem;
                ui.Role = EDirectorRole.View;
                ui.Comment = "UPDATED DATA";
                return ui;
            }
        }

#endregion Props

        /// <summary>
        /// Adds the entries from o that are not already present. Directors, rating lists and
        /// solvers are keyed by ID, and YACPDB fixes by the TourneyID and ProblemID pair. On a
        /// clash the existing entry wins. Duplicates inside o are dropped too, because each check
        /// sees the items added earlier in the same loop.
        /// </summary>
        public void Merge(XD_H o)
        {
            foreach (var item in o.Directors.Items)
            {
                if (!this.Directors.Items.Exists(x => x.ID == item.ID)) this.Directors.Items.Add(item);
            }

            foreach (var rl in o.RatingLists.Items)
            {
                if (!this.RatingLists.Items.Exists(x => x.ID == rl.ID))
                    this.RatingLists.Items.Add(rl);
            }

            foreach (var item in o.Solvers.Items)
            {
                if (!this.Solvers.Items.Exists(x => x.ID == item.ID)) this.Solvers.Items.Add(item);
            }

            foreach (var item in o.Yacpdbs.Items)
            {
                if (!this.Yacpdbs.Items.Exists(x => x.TourneyID == item.TourneyID && x.ProblemID == item.ProblemID)) this.Yacpdbs.Items.Add(item);
            }
        }

#region IBinarySerialization

        public override void Write(BinaryWriter bw)
        {
            bw.Write(kVer);
            base.Write(bw);

            // The field order here differs from the declaration order and must match Read exactly.
            this.Directors.Write(bw);

            this.Solvers.Write(bw);

            this.Yacpdbs.Write(bw);

            this.RatingLists.Write(bw);

            LeagueDiffs.Write(bw);
        }

        public override void Read(BinaryReader br)
        {
            ushort version = br.ReadUInt16();
            base.Read(br);
            this.Directors = DirectorList.From(br);

            this.Solvers = SolverList.FromBinaryReader(br);

            this.Yacpdbs = FixYacpdbItemList.From(br);

            // A version 1 stream ends after Yacpdbs, so RatingLists keeps its prior value. A
            // version 2 stream likewise stops before LeagueDiffs.
            if(version > 1)
            {
                this.RatingLists = RatingListList.From(br);
            }

            if(version > 2)
            {
                LeagueDiffs = LeagueDiffsDto.From(br);
            }
        }

#endregion IBinarySerialization
    }
}
