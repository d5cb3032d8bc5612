/*
 * Contract for a cell that prints itself with a given graphics surface and font; left is passed by
 * reference, so the caller sees any change made to it.
 */
#region Using Directives

using System.Drawing;

#endregion

namespace IXVIRO.Common.Print.PrintCellNS
{
    #region Interfaces

    public interface IPrintCell
    {
        #region Public Methods

        void Print(ref float left, float top, Graphics g, Font f, PrintDto dto);

        #endregion Public Methods
    }

    #endregion Interfaces
}
