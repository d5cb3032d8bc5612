/*
 * Checks the solution pieces of a round list against one notation's piece table and formats the
 * outcome as text. The constructor stores the rounds and notation, then Initialize takes the
 * rounds' SolutionPieces frequencies and marks the pieces the table does not accept. InvalidPieces
 * and MissingSolutions are computed from Frequencies again on every read. IdType decides how
 * problem IDs are written, so set it before calling ToolTipMessage or reading MissingSolutions.
 */
using MMProblem;
using MRoundInfoList = IXVIRO.Models.DB.Rounds.MRoundInfoList;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ENotation = IXVIRO.Models.Enums.ENotation;
using CT = MMUtil.Translation.EM;
using CO = IXVIRO.Models.CO;
using EProblemIDType = IXVIRO.Models.Enums.EProblemIDType;
using MCTable = IXVIRO.Models.ConfigData.Print.SolutionNotationItemList;

namespace IXVIRO.Common.Notation
{
    public class CheckNotationResult
    {
        #region Private Locals

        private readonly MRoundInfoList _rounds;
        private readonly ENotation _notation;

        #endregion Private Locals

        #region ctor

        public CheckNotationResult(MRoundInfoList rounds, ENotation notation)
        {
            _rounds = rounds;
            _notation = notation;
            // Initialize reads both fields, so it must run after they are assigned.
            Initialize();
        }

        #endregion ctor

        #region Properties

        public EProblemIDType IdType { get; set; }
        public PieceFrequencies Frequencies { get; set; }
        /// <summary>
        /// A new filtered list is built on every access, so GetStatusMessage builds it twice.
        /// </summary>
        public List<PieceFrequency> InvalidPieces { get { return Frequencies.Items.Where(x => x.Invalid).ToList(); } }
        public string MissingSolutions { get { return string.Join(", ", Frequencies.MissingSolutionIDs.ConvertAll(x => CO.ProblemIdStr(x, IdType))); } }

        #endregion Properties

        #region Methods

        private void Initialize()
        {
            // The Invalid flags set below go onto the items of whatever object SolutionPieces
            // returns.
            Frequencies = _rounds.SolutionPieces;

            var x = MCTable.Default[_notation];

            //now check for known pieces
            foreach (var item in Frequencies.Items)
            {
                if (!x.Contains(item.Piece))
                {
                    // A piece is flagged only when the table neither contains it nor treats it as
                    // a pawn. This loop only sets flags to true and never clears them.
                    if (!x.IsPawn(item.Piece))
                    {
                        item.Invalid = true;
                    }
                }
            }
        }

        public string ToolTipMessage(WCfg cfg)
        {
            var sb = new StringBuilder(string.Empty);
            // The header columns match each row written below: piece, then frequency, then the
            // comma-separated problem IDs.
            sb.AppendLine(cfg[CT.Piece].ToUpper() + " / " + cfg[CT.Frequency].ToUpper() + " / " + cfg[CT.ProblemId].ToUpper());

            // The same 50-dash rule separates both the frequency table and the missing-solutions
            // section.
            int width = 50;
            sb.AppendLine(new string('-', width));

            foreach (var item in Frequencies.Items)
            {
                sb.AppendLine(item.Piece + " / " + item.Frequency.ToString() + " / " + string.Join(", ", item.ProblemIDs.ConvertAll(x => CO.ProblemIdStr(x, IdType))));
            }
            sb.AppendLine();
            var s = MissingSolutions;
            // string.Join over an empty ID list returns an empty string, so this section is left
            // out when no solutions are missing.
            if (s != string.Empty)
            {
                sb.AppendLine(cfg[CT.ProblemsWithNoSolutons].ToUpper());
                sb.AppendLine(new string('-', width));
                sb.AppendLine("\t" + s);
            }
            return sb.ToString();
        }

        public string GetStatusMessage(WCfg cfg)
        {
            if (InvalidPieces.Count > 0)
            {
                // For example, if pieces X and Y are invalid, the result is the translated label
                // followed by ": X, Y".
                return cfg[CT.InvalidPiecesInNotation] + ": " + string.Join(", ", InvalidPieces.ConvertAll(x => x.Piece));
            }

            return string.Empty;
        }

        #endregion Methods
    }
}
