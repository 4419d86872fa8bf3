using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    /// <summary>
    /// Draws lines of text into report images.
    /// </summary>
    public static class TextPrinter
    {
        /// <summary>
        /// Draws the lines one below the other, each wrapped to maxWidth, into metafiles made by
        /// createMetafile; a line that no longer fits within maxHeight starts the next metafile.
        /// </summary>
        public static ICollection<Metafile> Draw(Func<Metafile> createMetafile, ICollection<string> lines, int maxWidth, int maxHeight,
                                                 Font font, Brush brush)
        {
            var metafiles = new List<Metafile>();
            Graphics graphics = null;
            float top = 0;
            try
            {
                foreach (string line in lines)
                {
                    if (graphics != null && top > 0 && top + graphics.MeasureString(line, font, maxWidth).Height > maxHeight)
                    {
                        graphics.Dispose();
                        graphics = null;
                    }
                    if (graphics == null)
                    {
                        Metafile metafile = createMetafile();
                        metafiles.Add(metafile);
                        graphics = Graphics.FromImage(metafile);
                        top = 0;
                    }

                    SizeF size = graphics.MeasureString(line, font, maxWidth);
                    graphics.DrawString(line, font, brush, new RectangleF(0, top, maxWidth, size.Height));
                    top += size.Height;
                }
            }
            finally
            {
                if (graphics != null)
                    graphics.Dispose();
            }
            return metafiles;
        }
    }
}
