/*
 * Finds, within a limited number of bitmap rows directly above a starting row, the row with the
 * highest average brightness. Each row's average is the mean of Color.GetBrightness over its
 * pixels, and fully transparent pixels count as brightness 1.
 */
using System.Drawing;

namespace GardeNor.Frame.Plugin.Util
{
    public static class BitmapExtension
    {
        public static int GetBrightestLine(this Bitmap image, int fromLine, int limitNumberOfLines)
        {
            // When fromLine is at or past the bottom, the bitmap height is returned unchanged and
            // no row is scanned.
            if (fromLine >= image.Height)
                return image.Height;

            var brightestLinePosition = fromLine;
            double maximumBrightness = 0.0;

            // Scans fromLine-1, fromLine-2 and so on up to limitNumberOfLines rows, stopping at
            // row 0. For example, fromLine 10 and limit 3 checks rows 9, 8 and 7. Equal values
            // keep the row nearer fromLine, and if every row averages 0, fromLine itself is
            // returned.
            for (int i = 0; i < limitNumberOfLines; i++)
            {
                if (fromLine - i - 1 < 0)
                    break;

                double brightnessAverage = GetBrightnessAverage(image, fromLine - i - 1);
                if (brightnessAverage > maximumBrightness)
                {
                    maximumBrightness = brightnessAverage;
                    brightestLinePosition = fromLine - i - 1;

                    // A row averaging exactly 1.0 cannot be beaten, so the scan stops there.
                    if (brightnessAverage == 1.0)
                    {
                        break;
                    }
                }
            }

            return brightestLinePosition;
        }

        private static double GetBrightnessAverage(Bitmap image, int line)
        {
            double brightnessAccumulator = 0;

            for (int j = 0; j < image.Width; j++)
            {
                Color pixel = image.GetPixel(j, line);
                brightnessAccumulator += pixel.A == 0 ? 1 : pixel.GetBrightness();
            }

            return brightnessAccumulator / image.Width;
        }
    }
}
