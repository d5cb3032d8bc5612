/*
 * Image output settings: quality 85, metadata stripped and WebP off unless changed.
 */
namespace IXVIRO.Common.Models
{
    public class ImageProcessingOptions
    {
        public int Quality { get; set; } = 85;
        public bool StripMetadata { get; set; } = true;
        public bool UseWebP { get; set; } = false;
    }
}
