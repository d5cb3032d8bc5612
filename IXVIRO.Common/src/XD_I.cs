/*
 * Represents a confirmation of a program version. It adds no data of its own, and its Info reports
 * who confirmed which StmbVersion on which day. Its stream is a version word followed by the base
 * data, read back in that order.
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
    /// Version confirmation (class type I)
    /// </summary>
    public class XD_I : XDBase, IBinarySerialization
    {
        /// <summary>
        /// Written before the base data on every Write.
        /// </summary>
        private const ushort kVer = 1;

        public XD_I(WCfg cfg) : base(cfg)
        {
        }

#region Props

        public override EFormatType Format { get { return EFormatType.XD_I_VERSION_CONFIRM; } }

        public override XDInfo Info
        {
            get
            {
                // The director service is held only for the name lookup and released right after.
                IDirectorService dsDirectors = _cfg.DSM.Get<IDirectorService>();
                XDInfo info = new XDInfo() { Timestamp = Timestamp, Type = EXDType.Fixes, User = dsDirectors.Get(UserID).Name };
                _cfg.DSM.Release<IDirectorService>();

                // Four labels pair with four values: the user, a fixed caption, StmbVersion as
                // text, and the Timestamp's date. The dd.MM.yyyy format keeps only day, month and
                // year, so the time of day is dropped.
                List<string> vl = new List<string>() { _cfg[EM.UU618], _cfg[EM.UU1113], _cfg[EM.UU1116], _cfg[EM.UU1117] };
                List<string> vvl = new List<string>() { info.User, "VERSION CONFIRMATION", StmbVersion.ToString(), string.Format("{0:dd.MM.yyyy}", Timestamp) };

                info.Info = FormatLabelValueStrings(vl, vvl);

                return info;
            }
        }

#endregion Props

#region IBinarySerialization

        public override void Write(BinaryWriter bw)
        {
            bw.Write(kVer);
            base.Write(bw);
        }

        public override void Read(BinaryReader br)
        {
            // The ushort version word is read first so that base.Read starts where base.Write
            // began.
            ushort version = br.ReadUInt16();
            base.Read(br);
        }

#endregion IBinarySerialization
    }
}
