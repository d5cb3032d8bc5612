/*
 * Draws one chess piece image inside a printed cell, sized from the font so it sits in line with
 * the text. MeasureSize and Print both take the width from the font ascent, and Print advances the
 * shared left coordinate by that width. A non-black colour set through WithColor is applied by
 * ChangeColor, which builds a recoloured copy pixel by pixel and uses FromAhsb to turn hue,
 * saturation and brightness back into RGB. The constructor runs the options callback and requires
 * WithPiece to have been called.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

using MMProblem;

namespace IXVIRO.Common.Print.PrintCellNS
{
    public class PrintCellFigurine : PrintCellItemBase
    {
        /// <summary>
        /// Multiplier on the font ascent that gives a figurine's horizontal advance; at 1.0 the
        /// advance equals the image width.
        /// </summary>
        private const float WIDTH_CORRECTION = 1.0f;

        private PrintCellFigurine()
        {
            Piece = null;
        }

        public PrintCellFigurine(Action<PrintCellFigurine> options)
		  :
			this()
        {
			options(this);
			
            // Construction fails unless the options callback supplied a piece.
            if (Piece == null)
            {
                throw new System.Exception($"[EX-2B7A9FBB] Invoke 'WithPiece' method!");
            }
        }

        public MPieceID Piece { get; set; }

        public override SizeF MeasureSize(Graphics g, Font font)
        {
            var ffg = new FontGeometry(font);
            // The width comes from the ascent and the height from the line spacing.
            var w = WIDTH_CORRECTION * ffg.Ascent;

            var size = new SizeF(w, ffg.LineSpacing);
            return size;
        }

        public override void Print(ref float left, float top, Graphics g, Font f, PrintDto printDto)
        {
            var ffg = new FontGeometry(f);
            var w = WIDTH_CORRECTION * ffg.Ascent;

            var image = printDto.GetImage(Piece);

            // The image is drawn as an ascent-sized square, shifted down by the font's image
            // offset.
            var rectf = new RectangleF(left, top + ffg.ImageOffset, ffg.Ascent, ffg.Ascent);

            // bounding boxes...
            if (printDto.DrawBoxes)
            {
                var rect = new Rectangle((int)left, (int)(top + ffg.ImageOffset), (int)w, (int)ffg.Ascent);
                var pen = new Pen(Brushes.DarkOrange);
                g.DrawRectangle(pen, rect);
            }

            // custom foreground color...
            if (ForeColor != Color.Black)
            {
                // The recoloured bitmap is a new image, so it is disposed once drawn; black draws
                // the source image directly.
                using (var recolored = ChangeColor(image, ForeColor))
                {
                    g.DrawImage(recolored, rectf);
                }
            }
            else
            {
                g.DrawImage(image, rectf);
            }

            // new left...
            left += w;
        }

        /// <summary>
        /// Keeps each pixel's alpha, saturation and brightness and takes only the hue of the target
        /// colour. Grey and black pixels (saturation 0) therefore keep their shade, while coloured
        /// pixels shift to the target hue. The returned bitmap is new and the caller must dispose
        /// it.
        /// </summary>
        public static Bitmap ChangeColor(Bitmap scrBitmap, Color color)
        {
            Color newColor = color; 

            Color actualColor;

            //make an empty bitmap the same size as scrBitmap
            Bitmap newBitmap = new Bitmap(scrBitmap.Width, scrBitmap.Height);
            for (int i = 0; i < scrBitmap.Width; i++)
            {
                for (int j = 0; j < scrBitmap.Height; j++)
                {
                    //get the pixel from the scrBitmap image
                    actualColor = scrBitmap.GetPixel(i, j);

                    Color rescaled = FromAhsb(actualColor.A, newColor.GetHue(), actualColor.GetSaturation(), actualColor.GetBrightness());

                    //set the recolored pixel in the new image
                    newBitmap.SetPixel(i, j, rescaled);                    
                }
            }

            return newBitmap;
        }

        public static Color FromAhsb(int alpha, float hue, float saturation, float brightness)
        {
            if (0 > alpha || 255 < alpha)
            {
                throw new ArgumentOutOfRangeException("alpha", alpha,
                   "Value must be within a range of 0 - 255.");
            }

            if (0f > hue || 360f < hue)
            {
                throw new ArgumentOutOfRangeException("hue", hue,
                   "Value must be within a range of 0 - 360.");
            }

            if (0f > saturation || 1f < saturation)
            {
                throw new ArgumentOutOfRangeException("saturation", saturation,
                   "Value must be within a range of 0 - 1.");
            }

            if (0f > brightness || 1f < brightness)
            {
                throw new ArgumentOutOfRangeException("brightness", brightness,
                   "Value must be within a range of 0 - 1.");
            }

            // Zero saturation means grey: all channels equal brightness × 255, e.g. brightness 0.5
            // gives 128.
            if (0 == saturation)
            {
                return Color.FromArgb(alpha, Convert.ToInt32(brightness * 255),
                   Convert.ToInt32(brightness * 255), Convert.ToInt32(brightness * 255));
            }

            float fMax, fMid, fMin;
            int iSextant, iMax, iMid, iMin;

            // fMax and fMin are the levels of the strongest and weakest channels, and their
            // formula depends on whether brightness is above one half.
            if (0.5 < brightness)
            {
                fMax = brightness - (brightness * saturation) + saturation;
                fMin = brightness + (brightness * saturation) - saturation;
            }
            else
            {
                fMax = brightness + (brightness * saturation);
                fMin = brightness - (brightness * saturation);
            }

            // The hue's 60-degree sextant decides which channel gets max, mid and min, and fMid is
            // interpolated from the hue's offset within that sextant. Example: hue 120, saturation
            // 1 and brightness 0.5 give fMax 1, fMin 0, sextant 2, adjusted hue 0 and fMid 0, so
            // case 2 returns red 0, green 255, blue 0.
            iSextant = (int)Math.Floor(hue / 60f);

            // Hues of 300 and above are shifted negative so that sextant 5 interpolates toward
            // red; hue 360 gives sextant 6 and falls to the default case.
            if (300f <= hue)
            {
                hue -= 360f;
            }

            hue /= 60f;
            hue -= 2f * (float)Math.Floor(((iSextant + 1f) % 6f) / 2f);

            if (0 == iSextant % 2)
            {
                fMid = hue * (fMax - fMin) + fMin;
            }
            else
            {
                fMid = fMin - (hue * (fMax - fMin));
            }

            iMax = Convert.ToInt32(fMax * 255);
            iMid = Convert.ToInt32(fMid * 255);
            iMin = Convert.ToInt32(fMin * 255);

            switch (iSextant)
            {
                case 1:
                    return Color.FromArgb(alpha, iMid, iMax, iMin);
                case 2:
                    return Color.FromArgb(alpha, iMin, iMax, iMid);
                case 3:
                    return Color.FromArgb(alpha, iMin, iMid, iMax);
                case 4:
                    return Color.FromArgb(alpha, iMid, iMin, iMax);
                case 5:
                    return Color.FromArgb(alpha, iMax, iMin, iMid);
                default:
                    return Color.FromArgb(alpha, iMax, iMid, iMin);
            }
        }

        /// <summary>
        /// Must be called from the constructor's options callback, or construction throws.
        /// </summary>
        public PrintCellFigurine WithPiece(MPieceID pieceId)
        {
            Piece = pieceId;

            return this;
        }

        public PrintCellFigurine WithColor(Color color)
        {
            ForeColor = color;

            return this;
        }
    }
}
