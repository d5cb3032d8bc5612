/*
 * Declares a two-valued colour enum and two bit-flag enums whose members combine with bitwise OR;
 * NONE is zero in both and means no bits set.
 */
#region Using Directives

using System;

#endregion

namespace IXVIRO.Common.PopeyeParsingEngine
{
    public enum EColor
    {
        White = 0,
        Black = 1
    }

    /// <summary>
    /// The bit values do not follow declaration order, so CAPTURE|THREAT gives 0x0A.
    /// </summary>
    [Flags]
    public enum EHalfMoveFlags : long
    {
        ANY = 0x00000001,
        CAPTURE = 0x00000002,
        EMPTY = 0x00000020,
        NEW_ROW = 0x00000010,
        NONE = 0x00000000,
        THREAT = 0x00000008,
        ZZ = 0x00000004
    }

    [Flags]
    public enum ERowFlags : ulong
    {
        NEW_VARIATION = 0x00000004,
        DUAL = 0x00000002,
        NONE = 0x00000000,
        SHORT = 0x00000001,
        TO_DELETE = 0x00000008
    }
}
