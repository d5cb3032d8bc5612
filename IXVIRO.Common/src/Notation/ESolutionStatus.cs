/*
 * Three-valued enum in which None is zero and therefore the default.
 */
#region Using Directives


#endregion

namespace IXVIRO.Common.Notation
{
    public enum ESolutionStatus
    {
        None,
        Partial,
        All
    }
}
