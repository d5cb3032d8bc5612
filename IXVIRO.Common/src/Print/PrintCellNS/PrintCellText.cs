/*
 * Draws one run of text in a cell and trims its width where it touches other items. Position, set
 * by the owning cell, decides the trim: one sixth of the font height off each side that has a
 * neighbour. MeasureSize and Print apply the same amount, so the measured width matches the drawn
 * advance.
 */
using System;
using System.Drawing;

namespace IXVIRO.Common.Print.PrintCellNS
{
    public class PrintCellText : PrintCellItemBase
    {
        private PrintCellText()
        {
            // reserve...
        }

        public PrintCellText(Action<PrintCellText> builder)
		 :
			this()
        {
			builder(this);
			
            // The builder must leave non-blank text; null, empty or whitespace-only text makes
            // construction throw.
            if (string.IsNullOrWhiteSpace(Text))
            {
                throw new System.Exception("[EX-CE81B32A] Unexpected!");
            }
        }

        public string Text { get; set; }

        public override SizeF MeasureSize(Graphics g, Font font)
        {
            var size = g.MeasureString(Text, font);

            if (Position != ArrayPosition.None)
            {
                var fg = new FontGeometry(font);
                // The trim unit is one sixth of the font height; First and Last lose one unit and
                // Middle loses two, e.g. height 18 gives a unit of 3, and a 40-wide middle text
                // measures 34.
                var d = fg.Height / 6.0f;

                switch (Position)
                {
                    case ArrayPosition.First:
                    case ArrayPosition.Last:
                        size.Width -= d;
                        break;

                    case ArrayPosition.Middle:
                        size.Width -= 2 * d;
                        break;
                }
            }

            return size;
        }

        public override void Print(ref float left, float top, Graphics g, Font font, PrintDto dto)
        {
            // Drawing uses the full untrimmed size; only the advance w and the start point are
            // trimmed.
            var original = g.MeasureString(Text, font);
            var w = original.Width;

            var r = new SolidBrush(ForeColor);
            var r1 = new RectangleF(left, top, original.Width, original.Height);
            var strFormat = new StringFormat
            {
                Alignment = StringAlignment.Near,
                LineAlignment = StringAlignment.Center
            };

            // zkracování texty...
            if (Position != ArrayPosition.None)
            {
                var fg = new FontGeometry(font);
                var d = fg.Height / 6.0f;

                switch (Position)
                {
                    case ArrayPosition.First:
                        {
                            w = w - d;
                            break;
                        }

                    case ArrayPosition.Middle:
                        {
                            w = w - 2 * d;
                            // Middle and Last texts start one unit left of the cursor, overlapping
                            // the previous item, while First starts at the cursor and gives up
                            // only its right-hand unit.
                            r1 = new RectangleF(left - d, top, original.Width, original.Height);
                            break;
                        }

                    case ArrayPosition.Last:
                        {
                            w = w - d;
                            r1 = new RectangleF(left - d, top, original.Width, original.Height);
                            break;
                        }
                }
            }

            // debug...
            if (dto.DrawBoxes)
            {
                var pen = new Pen(Brushes.Blue);
                // The debug box shows the trimmed advance, not the full drawn rectangle.
                var rect = new Rectangle((int)r1.Left, (int)r1.Top, (int)w, (int)r1.Height);
                g.DrawRectangle(pen, rect);
            }

            // just...
            g.DrawString(Text, font, r, r1, strFormat);

            // left...
            left += w;
        }

        public PrintCellText WithText(string text)
        {
            Text = text;

            return this;
        }

        public PrintCellText WithColor(Color color)
        {
            ForeColor = color;

            return this;
        }
    }
}
