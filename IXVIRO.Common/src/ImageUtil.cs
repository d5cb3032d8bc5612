/*
 * Center-crops bitmaps to a target aspect ratio and scales the crop to exactly w by h pixels, 75
 * by 100 by default. The path and bitmap overloads all lead to the bitmap version, which crops and
 * then calls ResizeImage; the path-target overloads save the result as JPEG. Bitmaps that an
 * overload creates internally are disposed within it, and any returned bitmap belongs to the
 * caller.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace IXVIRO.Common
{
    public static class ImageUtil
    {
        public static Bitmap CropAndResizeImage(Bitmap srcBmp, int w = 75, int h = 100)
        {
            var sourceWidth = srcBmp.Width;
            var sourceHeight = srcBmp.Height;
            // Despite its name, this is the target ratio w/h, not the ratio of the source.
            float sourceRatio = (float)w / (float)h;

            Rectangle cropRect;
            // A source narrower than the target keeps its full width and loses equal bands at top
            // and bottom; otherwise it keeps its full height and loses bands at the sides. For a
            // 300×600 source and 75×100 target, 0.5 < 0.75, so the crop is 300×400 starting at y =
            // 100.
            if ((float)sourceWidth / (float)sourceHeight < sourceRatio)
            {
                int newsourceHeight = sourceWidth * h / w;
                cropRect = new Rectangle(0, (sourceHeight - newsourceHeight) / 2, sourceWidth, newsourceHeight);
            }
            else
            {
                int newsourceWidth = sourceHeight * w / h;
                cropRect = new Rectangle((sourceWidth - newsourceWidth) / 2, 0, newsourceWidth, sourceHeight);
            }
            Rectangle destRect = new Rectangle(0, 0, cropRect.Width, cropRect.Height);

            // The intermediate crop is disposed once ResizeImage has drawn it into a new bitmap.
            using (Bitmap cropped = new Bitmap(destRect.Width, destRect.Height))
            {
                using (var g = Graphics.FromImage(cropped))
                {
                    g.DrawImage(srcBmp, destRect, cropRect, GraphicsUnit.Pixel);
                }
                return ResizeImage(cropped, w, h);
            }
        }

        public static void CropAndResizeImage(Bitmap srcBmp, string tarImgPath, int w = 75, int h = 100)
        {
            using (Bitmap target = CropAndResizeImage(srcBmp, w, h))
            {
                target.Save(tarImgPath, ImageFormat.Jpeg);
            }
        }

        public static void CropAndResizeImage(string srcImgPath, string tarImgPath, int w = 75, int h = 100)
        {
            using (Bitmap srcBmp = (Bitmap)FromFile(srcImgPath))
            {
                CropAndResizeImage(srcBmp, tarImgPath, w, h);
            }
        }

        public static Bitmap CropAndResizeImage(string srcImgPath, int w = 75, int h = 100)
        {
            using (Bitmap srcBmp = (Bitmap)FromFile(srcImgPath))
            {
                return CropAndResizeImage(srcBmp, w, h);
            }
        }

        /// <summary>
        /// Stretches the whole image to exactly width by height without keeping its ratio, and
        /// copies the source resolution so the DPI metadata carries over.
        /// </summary>
        public static Bitmap ResizeImage(Image image, int width, int height)
        {
            var destRect = new Rectangle(0, 0, width, height);
            var destImage = new Bitmap(width, height);

            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

                using (var wrapMode = new ImageAttributes())
                {
                    // Mirrored tiling gives the bicubic filter real pixels to sample past the
                    // edges, so the borders are not blended with an empty frame.
                    wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect, 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }

        /// <summary>
        /// Reading the bytes into memory first keeps the file from staying locked while the Image
        /// exists; the memory stream is left open because GDI+ needs its stream for the image's
        /// lifetime.
        /// </summary>
        public static Image FromFile(string path)
        {
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(path)));
        }
    }
}
