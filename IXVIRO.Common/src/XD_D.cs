/*
 * Marks a tournament document of the CC2LC kind. All tournament state and its storage come from
 * XDTournamentBase, and this class only fixes the type, the format tag and a leading version word
 * in the binary stream. Write and Read must stay mirror images, because the version word comes
 * before the base data and both sides must agree on that order.
 */
using MMProblem;
using MMProblem.Chess.moves;
using MMProblem.Conditions;
using MMUtil;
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
using IXVIRO.Models.SCM;
using IXVIRO.Models.Validation.DTOs;
using IXVIRO.Services.DB.Directors;
using IXVIRO.Services.Solving;
using IXVIRO.Services.v3.Webservices.ccserver;
using IXVIRO.Services.v3.Webservices.YACPDB;
using IXVIRO.Services.XCC;
using IXVIRO.YACPDB.data;
using System;
using System.IO;

namespace IXVIRO.Common
{
    /// <summary>
    /// CC2LC Tournament (class type D)
    /// </summary>
    public class XD_D : XDTournamentBase, IBinarySerialization
    {
        /// <summary>
        /// Version word written ahead of the base data. Raise it if fields are ever appended after
        /// base.Write, so that Read can tell the older streams apart.
        /// </summary>
        private const ushort kVer = 1;

        public XD_D(WCfg cfg) : base(cfg)
        {
            Type = EXDType.CC2LC;
        }

#region Props

        public override EFormatType Format { get { return EFormatType.XD_D_CC2LC; } }

#endregion Props

#region IBinarySerialization

        public override void Write(BinaryWriter bw)
        {
            bw.Write(kVer);
            base.Write(bw);
        }

        public override void Read(BinaryReader br)
        {
            // Reading the two-byte version word first keeps base.Read aligned with the bytes that
            // Write emitted after it.
            ushort version = br.ReadUInt16();
            base.Read(br);
        }

#endregion IBinarySerialization
    }
}
