/*
 * Turns an image stored as an auxiliary project file into report pages, but only for items whose
 * underlying object is a CustomHiddenMetaObject with a key from the list given at construction.
 * PrintToImage first asks IsPrintable, then loads the stream by that object's key, and returns an
 * empty list, one decoded image, or one error metafile.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
    internal class AuxiliaryPicturePrintService : IPrintService
    {
        private readonly string[] keysOfObjectsToPrint;

        public AuxiliaryPicturePrintService(string[] keysOfObjectsToPrint)
        {
            this.keysOfObjectsToPrint = keysOfObjectsToPrint;
        }

        public IList<Image> PrintToImage(IProjectItem projectItem, int maxWidth, int maxHeight,
            Graphics measurementGraphics, float firstPageOffset)
        {
            if (!IsPrintable(projectItem))
            {
                return new List<Image>();
            }

            var hiddendObject = projectItem.GetUnderlyingObject<CustomHiddenMetaObject>();
            var fileHandling = new AuxiliaryFileHandling();
            using (var imageStream = fileHandling.Load(projectItem.Project, hiddendObject.KeyForAuxiliaryFile))
            {
                // A zero-length stream means nothing is stored for the key, so the item adds no
                // pages instead of failing to decode.
                if (imageStream.Length == 0)
                {
                    return new List<Image>();
                }
                try
                {
                    using (var loadedImage = Image.FromStream(imageStream))
                    {
                        var copy = new Bitmap(loadedImage);
                        copy.SetResolution(loadedImage.HorizontalResolution, loadedImage.VerticalResolution);
                        return new List<Image> { copy };
                    }
                }
                catch (System.ArgumentException argumentException)
                {
                   Log.Error(argumentException);
                   return new List<Image>
                   {
                       StandardPrintService.GetErrorMessageMetafile(argumentException.Message)
                   };
                }
                catch (System.OutOfMemoryException oomException )
                {
                   Log.Error(oomException);
                   return new List<Image>
                   {
                       StandardPrintService.GetErrorMessageMetafile(new Loc("Report:Image_To_Big_Msg").Text)
                   };
 
                }
            }
        }

        public bool IsPrintable(IProjectItem projectItem)
        {
            if (!projectItem.UnderlyingObjectIsOfType<CustomHiddenMetaObject>())
            {
                return false;
            }

            var hiddendObject = projectItem.GetUnderlyingObject<CustomHiddenMetaObject>();
            // The match is exact string equality, so a key that differs only in letter case is not
            // printed.
            return keysOfObjectsToPrint.ToList().Contains(hiddendObject.KeyForAuxiliaryFile);
        }
    }
}
