/*
 * Declares a solvers-only tournament document that differs from XDTournamentBase only in the
 * format tag it reports.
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

namespace IXVIRO.Common
{
    /// <summary>
    /// Solvers only tournament (class type F)
    /// </summary>
    public class XD_F : XDTournamentBase
    {
        /// <summary>
        /// Type is left as the base constructor sets it, unlike XD_D, which overrides it.
        /// </summary>
        public XD_F(WCfg cfg) : base(cfg)
        {
        }

#region Props

        /// <summary>
        /// With no Write or Read override here, its binary form is exactly the base class's,
        /// without the leading version word that XD_D puts before the same base data.
        /// </summary>
        public override EFormatType Format { get { return EFormatType.XD_F_SOLVERS; } }

#endregion Props
    }
}
