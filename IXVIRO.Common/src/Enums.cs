/*
 * Declares five enumerations with no explicit values, so each member equals its position counting
 * from zero; for example, Unrated2Rated is 8.
 */
#region Using Directives


#endregion

namespace IXVIRO.Common
{
    #region Enums

    public enum ArrayPosition
    {
        /// <summary>
        /// None is zero, so it is the value of any ArrayPosition field left unset.
        /// </summary>
        None,
        First,
        Middle,
        Last
    }

    public enum EFixType
    {
        UpgradeDB
    }

    public enum ERatingCategory
    {
        All,
        Seniors,
        Juniors
    }

    public enum ERatingListChange
    {
        HalfRated2Rated,
        HalfRated2Unrated,
        NewHalfRated,
        NewRated,
        NewUnrated,
        NonActive2Rated,
        Rated2NonActive,
        Unrated2HalfRated,
        Unrated2Rated
    }

    public enum EXDType
    {
        CC2Helper,
        CC2LC,
        CC2Master,
        Fixes,
        Helper2CC,
        LC2CC,
        OldProblems,
        OpenData,
        Problems,
        Wsc2Master
    }

    #endregion Enums
}
