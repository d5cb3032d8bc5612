/*
 * Gives a solvers-list document its format tag and a versioned binary layout, while the list
 * itself and its storage come from XDSolversBase. The stream holds a ushort version word followed
 * by whatever the base class writes, so Write and Read keep exactly that order.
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
using System.IO;

namespace IXVIRO.Common
{
    /// <summary>
    /// Solvers list (class type E)
    /// </summary>
    public class XD_E : XDSolversBase, IBinarySerialization
    {
        /// <summary>
        /// Write puts this first. A change to the fields this class adds to the stream would need a
        /// higher value here.
        /// </summary>
        private const ushort kVer = 1;

        public XD_E(WCfg cfg) : base(cfg)
        {
        }

#region Props

        public override EFormatType Format { get { return EFormatType.XD_E_SOLVERS; } }

#endregion Props

#region IBinarySerialization

        public override void Write(BinaryWriter bw)
        {
            bw.Write(kVer);
            base.Write(bw);
        }

        public override void Read(BinaryReader br)
        {
            // Reading the ushort first moves the stream past the version word, so base.Read sees
            // the same bytes that base.Write produced.
            ushort version = br.ReadUInt16();
            base.Read(br);
        }

#endregion IBinarySerialization
    }
}
