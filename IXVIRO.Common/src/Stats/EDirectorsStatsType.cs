/*
 * Five-member enum in which All is zero and therefore the default.
 */
#region Using Directives


#endregion

namespace IXVIRO.Common.Stats
{
    public enum EDirectorsStatsType
    {
        All,
        Counts,
        NotUsing,
        ToDelete,
        Using
    }
}
