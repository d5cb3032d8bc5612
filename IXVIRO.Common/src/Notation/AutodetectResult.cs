/*
 * Carries the result of notation autodetection: a chosen ENotation that starts as Normal, the list
 * of detected notations, piece frequencies, and a ConvertN2S flag that starts false.
 */
using MMProblem;
using IXVIRO.Models.Enums;
using System.Collections.Generic;

namespace IXVIRO.Common.Notation
{
    public class AutodetectResult
    {
        public AutodetectResult()
        {
            Notation = ENotation.Normal;
            DetectedNotations = new List<ENotation>();
            Frequencies = new PieceFrequencies();
            ConvertN2S = false;
        }

        public ENotation Notation { get; set; }
        public List<ENotation> DetectedNotations { get; set; }
        public PieceFrequencies Frequencies { get; set; }
        public bool ConvertN2S { get; set; }
    }
}
