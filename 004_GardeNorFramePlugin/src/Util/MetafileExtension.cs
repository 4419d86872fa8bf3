/*
 * Copies a metafile, either whole or limited to a clip rectangle. It records a new metafile
 * obtained from MetafileFactory and draws the source into it at the origin. The measurement
 * graphics is passed to the factory, and the overloads that take a path hand the factory that path
 * as well.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace GardeNor.Frame.Plugin.Util
{
    public static class MetafileExtension
    {
        public static Metafile CopyRegion(this Metafile metafile, RectangleF clipRegion, Graphics measurementGraphics)
        {
            var newMetafile = MetafileFactory.CreateMetafile(measurementGraphics);
            // Disposing the Graphics ends recording, so the new metafile is complete only after
            // this block. The caller owns the returned metafile and must dispose it.
            using (var newGraphics = ImageExtension.GetGraphics(newMetafile))
            {
                // The clip limits which part of the source is recorded but does not move it, so
                // the kept region stays at its original coordinates.
                newGraphics.SetClip(clipRegion);
                newGraphics.DrawImage(metafile, 0, 0);
            }
            return newMetafile;
        }

         public static Metafile CopyRegion(this Metafile metafile, RectangleF clipRegion, Graphics measurementGraphics, string path)
        {
            var newMetafile = MetafileFactory.CreateMetafile(measurementGraphics, path);
            using (var newGraphics = ImageExtension.GetGraphics(newMetafile))
            {
                newGraphics.SetClip(clipRegion);
                newGraphics.DrawImage(metafile, 0, 0);
            }
            return newMetafile;
        }

         public static Metafile Copy(this Metafile metafile, Graphics measurementGraphics, string path)
        {
            var newMetafile = MetafileFactory.CreateMetafile(measurementGraphics, path);
            using (var newGraphics = ImageExtension.GetGraphics(newMetafile))
            {
                
                newGraphics.DrawImage(metafile, 0, 0);
            }
            return newMetafile;
        }

        public static Metafile Copy(this Metafile metafile, Graphics measurementGraphics)
        {
            var newMetafile = MetafileFactory.CreateMetafile(measurementGraphics);
            using (var newGraphics = ImageExtension.GetGraphics(newMetafile))
            {

                newGraphics.DrawImage(metafile, 0, 0);
            }
            return newMetafile;
        }
    }
}
