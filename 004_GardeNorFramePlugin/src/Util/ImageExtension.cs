using System.Drawing;

namespace GardeNor.Frame.Plugin.Util
{
    /// <summary>
    /// This class provides extensions for images
    /// </summary>
    public static class ImageExtension
    {
        /// <summary>
        /// Get the size of a given image in hundredths of an inch
        /// </summary>
        /// <param name="file">The bit map</param>
        public static SizeF GetSizeInHundretsOfInch(this Image file)
        {
            // Width uses the horizontal and height the vertical resolution, so images with
            // non-square pixels still get the right printed size.
            return new SizeF(ToHundretsOfInch(file.Width, file.HorizontalResolution),
                ToHundretsOfInch(file.Height, file.VerticalResolution));
        }

        /// <summary>
        /// converts hundredths of an inch to pixels
        /// </summary>
        /// <param name="valueInHundretsOfInch">value in hundredths of an inch</param>
        /// <param name="resolution">dpi</param>
        /// <returns>pixels</returns>
        public static float ToPixels(float valueInHundretsOfInch, float resolution)
        {
            // Multiplies before dividing to keep float precision; for example 150 hundredths at 96
            // dpi gives 144 pixels.
            return (valueInHundretsOfInch * resolution) / 100;
        }

        /// <summary>
        /// converts pixels to hundredths of an inch
        /// </summary>
        /// <param name="pixels">The pixels</param>
        /// <param name="resolution">dpi</param>
        public static float ToHundretsOfInch(float pixels, float resolution)
        {
            // A resolution of zero yields infinity or NaN rather than an exception, because the
            // math is float; for example 144 pixels at 96 dpi gives 150.
            return pixels / resolution * 100;
        }

        /// <summary>
        /// Get associated graphics
        /// </summary>
        /// <param name="image">The image</param>
        /// <returns>Returns a graphics class for our image</returns>
        public static Graphics GetGraphics(this Image image)
        {
            // The caller owns the returned Graphics and must dispose it; indexed-pixel images
            // cannot provide one.
            return Graphics.FromImage(image);
        }
    }
}
