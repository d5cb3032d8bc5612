/*
 * Detects which piece notation the rounds' solutions use, from the pieces found in them, and turns
 * the outcome into status texts, colours and a tooltip for the user interface. An engine is
 * obtained only through Builder, which requires config, rounds and print settings and then runs
 * Initialize. Initialize calls AutodetectNotation once and derives, in a fixed order, the
 * solution, notation and symbol statuses and finally the Scenario, because each later step reads
 * the earlier ones. DetectedSymbols, InvalidSymbols, DetectedNotations, MissingSolutions and
 * StatusMessage only read those stored results.
 */
using MMProblem;
using MMUtil.Translation;
using IXVIRO.Common.Print.ScoreSheet;
using IXVIRO.Models;
using IXVIRO.Models.ConfigData.Print;
using IXVIRO.Models.CP;
using IXVIRO.Models.DB.Rounds;
using IXVIRO.Models.Enums;
using IXVIRO.Models.Helpers;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Converter = System.Converter<MMProblem.PieceFrequency, string>;

namespace IXVIRO.Common.Notation
{
    public class NotationEngine
    {
        private WCfg _cfg;
        private MRoundInfoList _rounds;
        private EProblemIDType _idType;
        /// <summary>
        /// The single AutodetectNotation result that every status and message reads from. It is
        /// null until Initialize runs.
        /// </summary>
        private AutodetectResult _result;

        public ENotation Notation { get; private set; }
        public ESolutionStatus SolutionStatus { get; private set; }
        public EDetectedSymbolsStatus DetectedSymbolsStatus { get; private set; }
        public EDetectedNotationsStatus DetectedNotationsStatus { get; private set; }
        public EScenario Scenario { get; set; }
        /// <summary>
        /// True when Notation is NA, meaning the print settings did not force a notation.
        /// </summary>
        public bool Autodetect => Notation == ENotation.NA;

        private NotationEngine()
        {
            Notation = ENotation.NA;
        }

        private void Initialize()
        {
            // Order matters: the symbol status reads DetectedNotationsStatus, and SetScenario
            // reads all three statuses, so swapping steps would classify on stale defaults.
            SetResult().SetSolutionStatus().SetDetectedNotationsStatus().SetDetectedSymbolsStatus().SetScenario();
        }

        private NotationEngine SetResult()
        {
            _result = AutodetectNotation(_rounds, Notation);
            return this;
        }

        /// <summary>
        /// Example: with 6 problems, 0 missing gives All, 2 missing gives Partial, and 6 missing
        /// gives None.
        /// </summary>
        private NotationEngine SetSolutionStatus()
        {
            int missing = _result.Frequencies.MissingSolutionIDs.Count;

            if (missing == 0)
            {
                SolutionStatus = ESolutionStatus.All;
            }
            else if (missing < _rounds.NumberOfProblems)
            {
                SolutionStatus = ESolutionStatus.Partial;
            }
            else
            {
                SolutionStatus = ESolutionStatus.None;
            }

            return this;
        }

        private NotationEngine SetDetectedSymbolsStatus()
        {
            int pieces = _result.Frequencies.Pieces.Count;
            int invalidPieces = _result.Frequencies.InvalidPieces.Count;                        

            // No pieces gives No, and any invalid piece gives Invalid. Pieces that match no
            // notation give Mixed, and all other cases give Valid; for example, 5 valid pieces
            // with two matching notations give Valid.
            DetectedSymbolsStatus = pieces == 0 ? EDetectedSymbolsStatus.No :
                                    invalidPieces > 0  ? EDetectedSymbolsStatus.Invalid :
                                    pieces > 0 && DetectedNotationsStatus == EDetectedNotationsStatus.No ? EDetectedSymbolsStatus.Mixed :
                                    pieces > 0 && DetectedNotationsStatus != EDetectedNotationsStatus.No ? EDetectedSymbolsStatus.Valid :
                                                                                                           EDetectedSymbolsStatus.No;
            return this;
        }

        private NotationEngine SetDetectedNotationsStatus()
        {
            int count = _result.DetectedNotations.Count;

            DetectedNotationsStatus = count == 0 ? EDetectedNotationsStatus.No : count == 1 ? EDetectedNotationsStatus.Single : EDetectedNotationsStatus.Multiple;

            return this;
        }

        /// <summary>
        /// The first matching rule wins, so the order sets the priority: invalid symbols (A) beat
        /// no solutions (B), and a forced notation then succeeds whatever the remaining checks say.
        /// Example: autodetect with all solutions present and two candidate notations yields E,
        /// while partial solutions with Mixed symbols pass C and D and end at F.
        /// </summary>
        public NotationEngine SetScenario()
        {
            Scenario = DetectedSymbolsStatus == EDetectedSymbolsStatus.Invalid ? EScenario.A :
                       SolutionStatus == ESolutionStatus.None ? EScenario.B :
                       !Autodetect ? EScenario.SUCCEEDED :
                       SolutionStatus == ESolutionStatus.Partial && DetectedSymbolsStatus == EDetectedSymbolsStatus.No ? EScenario.C :
                       SolutionStatus == ESolutionStatus.Partial && DetectedNotationsStatus == EDetectedNotationsStatus.Multiple ? EScenario.D :
                       SolutionStatus == ESolutionStatus.All && DetectedNotationsStatus == EDetectedNotationsStatus.Multiple ? EScenario.E :
                       SolutionStatus != ESolutionStatus.None && DetectedSymbolsStatus == EDetectedSymbolsStatus.Mixed ? EScenario.F :
                       EScenario.SUCCEEDED;
            return this;
        }

        /// <summary>
        /// Returns false with an empty string when no pieces were found. Otherwise the string is
        /// the localized PIECES label followed by the comma-separated pieces.
        /// </summary>
        public bool DetectedSymbols(out string symbols)
        {
            symbols = string.Empty;

            int pieces = _result.Frequencies.Pieces.Count;

            if (pieces > 0)
            {
                symbols = $@"{_cfg[EM.PIECES]} " + string.Join(", ", _result.Frequencies.Pieces);
            }

            return pieces > 0;
        }

        /// <summary>
        /// Same pattern, listing only the pieces flagged invalid during detection.
        /// </summary>
        public bool InvalidSymbols(out string symbols)
        {
            symbols = string.Empty;

            int invalidPieces = _result.Frequencies.InvalidPieces.Count;

            if (invalidPieces > 0)
            {
                symbols = $@"{_cfg[EM.INVALID]}: " + string.Join(", ", _result.Frequencies.InvalidPieces.ConvertAll<string>(x => x.Piece));
            }

            return invalidPieces > 0;
        }

        /// <summary>
        /// When a notation is forced the count is zeroed, so nothing is listed. Otherwise one
        /// candidate is shown on light green and several on light yellow.
        /// </summary>
        public bool DetectedNotations(out string notations, out System.Drawing.Color backColor)
        {
            int notation = _result.DetectedNotations.Count;                                                                       

            notations = string.Empty;
            backColor = SystemColors.Control;

            if(Notation != ENotation.NA)
            {
                notation = 0;
            }

            if (notation > 0)
            {
                notations = "➔ " + string.Join<ENotation>(", ", _result.DetectedNotations);
                backColor = notation == 1 ? Color.LightGreen : Color.LightYellow;
            }            

            return notation > 0;
        }

        public bool MissingSolutions(out string missingSolutions)
        {
            int missing = _result.Frequencies.MissingSolutionIDs.Count;

            missingSolutions = string.Empty;

            if (missing > 0)
            {
                // Each missing ID is formatted with CO.ProblemIdStr, using the ID type from the
                // print settings.
                missingSolutions = $@"{_cfg[EM.MISSING_SOLUTIONS]} " + string.Join(", ", _result.Frequencies.MissingSolutionIDs.ConvertAll(x => CO.ProblemIdStr(x, _idType)));
            }

            return missing > 0;
        }    
       
        /// <summary>
        /// Returns true only for scenarios A to F, which carry a warning text and colour.
        /// SUCCEEDED, and any other value, keeps the default control colour and an empty message.
        /// The tooltip is built in every case.
        /// </summary>
        public bool StatusMessage(out string message, out string toolTip, out System.Drawing.Color backColor)
        {
            message = string.Empty;
            backColor = SystemColors.Control;
            bool internalScenario = true;

            switch (Scenario)
            {
                case EScenario.A:
                    backColor = System.Drawing.Color.LightPink;
                    message = _cfg[EM.NO_VALID_SYMBOLS_FOUND];
                    break;
                case EScenario.B:
                    backColor = System.Drawing.Color.LightYellow;
                    message = _cfg[EM.AUTODETECT_BROKEN];
                    break;
                case EScenario.C:
                    backColor = System.Drawing.Color.LightYellow;
                    message = _cfg[EM.NOT_ENOUGH_SYMBOLS_TO_YIELD_NOTATION];
                    break;
                case EScenario.D:
                    backColor = System.Drawing.Color.LightYellow;
                    message = _cfg[EM.NOT_ENOUGH_SOLUTIONS_TO_YIELD_NOTATION];
                    break;
                case EScenario.E:
                    backColor = System.Drawing.Color.Cyan;
                    message = _cfg[EM.MULTIPLE_INTERPRETATIONS_FOUND];
                    break;
                case EScenario.F:
                    backColor = System.Drawing.Color.LightPink;
                    message = _cfg[EM.MIXED_NOTATION_FOUND];
                    break;
                default:
                    internalScenario = false;
                    break;
            }

            StringBuilder toolTipBuilder = new StringBuilder(string.Empty);

            toolTipBuilder.AppendLine($@"{_cfg[EM.SYMBOLS].ToUpper()} / {_cfg[EM.FREQUENCY].ToUpper()} / {_cfg[EM.PROBLEM_ID].ToUpper()}");
            int lineLength = 50;
            toolTipBuilder.AppendLine(new string('-', lineLength));

            // One line per scanned piece: its symbol, how often it occurs and the problems it
            // occurs in.
            foreach (var item in _result.Frequencies.Items)
            {
                toolTipBuilder.AppendLine($@"{item.Piece} / {item.Frequency} / " + string.Join(", ", item.ProblemIDs.ConvertAll<string>(x => CO.ProblemIdStr(x, _idType))));
            }

            toolTipBuilder.AppendLine();

            if (_result.DetectedNotations.Count > 0)
            {
                toolTipBuilder.AppendLine($@"{_cfg[EM.PIECES].ToUpper()}");
                toolTipBuilder.AppendLine(new string('-', lineLength));

                foreach (var item in _result.DetectedNotations)
                {
                    toolTipBuilder.AppendLine($@"	- {item}");
                }

                toolTipBuilder.AppendLine();
            }

            if (MissingSolutions(out string missingSolutions))
            {
                toolTipBuilder.AppendLine($@"{_cfg[EM.MISSING_SOLUTIONS].ToUpper()}");
                toolTipBuilder.AppendLine(new string('-', lineLength));
                toolTipBuilder.AppendLine($@"	{missingSolutions}");
            }

            // The internal statuses are appended only for administrators.
            if (_cfg.IsAdmin)
            {
                toolTipBuilder.AppendLine();
                toolTipBuilder.AppendLine($@"ADMINS ONLY SECTION");
                toolTipBuilder.AppendLine(new string('-', lineLength));
                toolTipBuilder.AppendLine($@"[SolutionStatus: {SolutionStatus}]");
                toolTipBuilder.AppendLine($@"[Autodetect: {Autodetect}]");
                toolTipBuilder.AppendLine($@"[DetectedNotations: {DetectedNotationsStatus}]");
                toolTipBuilder.AppendLine($@"[Scenario: {Scenario}]");
            }

            toolTip = toolTipBuilder.ToString();

            return internalScenario;
        }

        /// <summary>
        /// Assembles a NotationEngine with its three setters, which can be called in any order but
        /// only once each. A repeated call, or a Build with a setter missing, throws
        /// InvalidProgramException.
        /// </summary>
        public class Builder
        {
            private NotationEngine _notationEngine;
            private bool _configEntered;
            private bool _roundsEntered;
            private bool _printSettingsEntered;

            public Builder()
            {
                _notationEngine = new NotationEngine();
            }

            public Builder UseConfig(WCfg cfg)
            {
                if (_configEntered)
                {
                    throw new InvalidProgramException("The UseConfig method can be used only once!");
                }

                _notationEngine._cfg = cfg;
                _configEntered = true;

                return this;
            }

            public Builder UsePrintSettings(PrintSettings ps)
            {
                if (_printSettingsEntered)
                {
                    throw new InvalidProgramException("The UsePrintSettings can be used only once!");
                }

                // Replaces the NA default, so a forced notation here turns Autodetect off.
                _notationEngine.Notation = ps.Notation;
                _notationEngine._idType = ps.ProblemIDType;
                _printSettingsEntered = true;

                return this;
            }

            public Builder WithRounds(MRoundInfoList rounds)
            {
                if (_roundsEntered)
                {
                    throw new InvalidProgramException("The WithRounds method can be used only once!");
                }

                _notationEngine._rounds = rounds;
                _roundsEntered = true;

                return this;
            }

            public NotationEngine Build()
            {
                if (!_configEntered)
                {
                    throw new InvalidProgramException("Invoke UseConfig(WCfg cfg) method first!");
                }

                if (!_roundsEntered)
                {
                    throw new InvalidProgramException("Invoke WithRounds(MRoundInfoList rounds) method first!");
                }

                if (!_printSettingsEntered)
                {
                    throw new InvalidProgramException("Invoke UsePrintSettings method first!");
                }

                // Detection runs only here, after all three inputs have been set.
                _notationEngine.Initialize();

                return _notationEngine;
            }
        }

        /// <summary>
        /// Counts pieces across the rounds' solutions, marks any piece that no candidate notation
        /// contains as invalid, and lists each candidate containing all scanned pieces. Notation in
        /// the result is set only when detection is unambiguous: one candidate, the NH special
        /// case, or several candidates that place every scanned piece at the same index.
        /// </summary>
        public static AutodetectResult AutodetectNotation(MRoundInfoList rounds, ENotation notation)
        {
            AutodetectResult result = new AutodetectResult { Frequencies = rounds.SolutionPieces };
            List<string> scannedPieces = result.Frequencies.Pieces;

            // With no pieces, nothing is checked and no notation is detected.
            if (scannedPieces.Count == 0)
            {
                return result;
            }

            SolutionNotationItemList allNotations = SolutionNotationItemList.Default;

            //we are forcing notation for report
            if (notation != ENotation.NA)
            {
                // A forced notation shrinks the candidate list to that one entry. Notations
                // present in WC.ImageNotations are rebuilt from the symbols of their mapped
                // MNotationMapList entry instead of being taken from the default list.
                SolutionNotationItem selectedNotation;

                if (WC.ImageNotations.Keys.Contains(notation))
                {
                    selectedNotation = new SolutionNotationItem(MNotationMapList.ALL[WC.ImageNotations[notation]].Items.ConvertAll(x => x.Symbol));
                }
                else
                {
                    selectedNotation = allNotations[notation];
                }

                allNotations = new SolutionNotationItemList
                {
                    Items =
                    new List<SolutionNotationItem>(1)
                    {
                        selectedNotation
                    }
                };
            }

            // Every frequency item whose piece no candidate contains is flagged Invalid. Under a
            // forced notation, this means any symbol outside that one notation.
            var foundPieces = result.Frequencies.Items.Where(x => !allNotations.Contains(x.Piece));
            foreach (var piece in foundPieces)
            {
                piece.Invalid = true;
            }

            // Any invalid piece stops detection here, and this method leaves DetectedNotations and
            // Notation unset.
            if (result.Frequencies.InvalidPieces.Count > 0)//non-standard notation
            {
                return result;
            }

            // When rounds.ContainsNightrider is false but both S and N appear, N is left out and
            // the remaining pieces are checked. If NH accepts them, the result is NH with
            // ConvertN2S set, and the general search is skipped.
            if (!rounds.ContainsNightrider && scannedPieces.Contains("S") && scannedPieces.Contains("N"))
            {
                List<string> scannedPiecesCopy = scannedPieces.Where(x => x != "N").ToList();
                List<SolutionNotationItem> notation2check = allNotations.Items.Where(x => x.Contains(scannedPiecesCopy)).ToList();

                if (notation2check.ConvertAll(x => x.Notation).Contains(ENotation.NH))
                {
                    result.ConvertN2S = true;
                    result.Notation = ENotation.NH;
                    result.DetectedNotations = new List<ENotation> { ENotation.NH };
                    return result;
                }
            }

            // A candidate is kept only if it contains every scanned piece, so more pieces can only
            // narrow the list.
            result.DetectedNotations = allNotations.Items.Where(x => x.Contains(scannedPieces)).ToList().ConvertAll(x => x.Notation);

            if (result.DetectedNotations.Count == 1)
            {
                result.Notation = result.DetectedNotations[0];
                return result;
            }

            if (result.DetectedNotations.Count > 1)
            {
                bool theSame = true;

                // Example: if the scanned pieces sit at indexes 0 and 3 in both detected
                // notations, the first notation is chosen. If one piece is at 3 in one notation
                // and 5 in another, theSame turns false and Notation stays unset.
                for (int i = 0; i < scannedPieces.Count; i++)
                {
                    int index1 = allNotations[result.DetectedNotations[0]].PieceIndex(scannedPieces[i]);

                    for (int j = 1; j < result.DetectedNotations.Count; j++)
                    {
                        int index2 = allNotations[result.DetectedNotations[j]].PieceIndex(scannedPieces[i]);

                        if (index1 != index2)
                        {
                            theSame = false;
                            break;
                        }
                    }
                }

                if (theSame)
                {
                    result.Notation = result.DetectedNotations[0];
                    return result;
                }
            }

            // Reached with no candidates, or with candidates that disagree on piece indexes.
            // DetectedNotations still lists them for the status methods.
            return result;
        }
    }    
}
