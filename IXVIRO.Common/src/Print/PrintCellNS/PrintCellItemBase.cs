/*
 * Base for the text and figurine items that a cell measures and draws in sequence, carrying their
 * colour and the First/Middle/Last position the cell assigns.
 */
using System.Drawing;

namespace IXVIRO.Common.Print.PrintCellNS
{
    public abstract class PrintCellItemBase : IPrintCell
    {
        public Color ForeColor { get; protected set; } = Color.Black;

        public PrintCellItemBase()
        {
            // reserve...
        }

        public ArrayPosition Position { get; set; }

        public abstract SizeF MeasureSize(Graphics g, Font font);

        public abstract void Print(ref float left, float top, Graphics g, Font f, PrintDto dto);
    }
}
