/*
 * Wraps an old-tournament database snapshot, a Stpdb, in a document. The constructor starts with
 * an empty Stpdb, Read replaces it with one parsed from the stream, and Info turns its tourney
 * list into a numbered summary. The binary layout is the version word, then the base data, then
 * the Stpdb, and Read consumes them in that same order.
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
using IXVIRO.Models.DB.STPDB;
using IXVIRO.Models.DTOs;
using IXVIRO.Models.DTOs.CheckCheck;
using IXVIRO.Models.Elements;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Events.Runtime;
using IXVIRO.Models.Events.Telemetry;
using IXVIRO.Models.Helpers;
using IXVIRO.Models.Helpers.AlgChessCmds;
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
    /// LEGACY: Old problem tournaments (class type G)
    /// </summary>
    public class XD_G : XDBase, IBinarySerialization
    {
        private const ushort kVer = 1;

        public XD_G(WCfg cfg) : base(cfg)
        {
            // DBP is non-null on a new instance even before Read assigns it.
            DBP = new Stpdb();
        }

#region Props

        public override EFormatType Format { get { return EFormatType.XD_G_OLD_TOURNEYS; } }
        public Stpdb DBP { get; set; }

        public override XDInfo Info
        {
            get
            {
                // The director service is taken from DSM only long enough to look up the user's
                // name, then released.
                IDirectorService dsDirectors = _cfg.DSM.Get<IDirectorService>();
                XDInfo info = new XDInfo() { Timestamp = Timestamp, Type = EXDType.OldProblems, User = dsDirectors.Get(UserID).Name };
                _cfg.DSM.Release<IDirectorService>();

                // vl holds labels and vvl the matching values. After the next Add, both have two
                // entries, the user and a configured second value, so each tourney appended
                // afterwards keeps them the same length: two tourneys give four of each.
                List<string> vl = new List<string>() { _cfg[EM.UU618], _cfg[EM.UU1113] };
                List<string> vvl = new List<string>() { info.User };

                vvl.Add(_cfg[EM.UU477]);
                for(int i = 0; i < DBP.Tourneys.Items.Count; i++)
                {
                    Tourney t = DBP.Tourneys.Items[i];
                    vl.Add((i + 1).ToString() + ".");
                    // Each value reads as [ID - start date] name, numbered from 1 in the label
                    // column.
                    vvl.Add("[" + t.ID + " - " + t.StartDate.Value + "] " + t.Name);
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
                ui.Comment = "OLD TOURNAMENTS (PROBLEMS)";
                return ui;
            }
        }

#endregion Props

#region IBinarySerialization

        public override void Write(BinaryWriter bw)
        {
            bw.Write(kVer);
            base.Write(bw);
            DBP.Write(bw);
        }

        public override void Read(BinaryReader br)
        {
            ushort version = br.ReadUInt16();
            base.Read(br);
            // DBP is replaced rather than filled, so any Stpdb set before Read is discarded.
            DBP = Stpdb.FromBinaryReader(br);
        }

#endregion IBinarySerialization
    }
}
