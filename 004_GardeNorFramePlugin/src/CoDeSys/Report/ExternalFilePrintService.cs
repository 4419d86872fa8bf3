/*
 * Prints project items that hold external files by decoding the file data into a single image.
 * Items that are not external files, or whose data cannot be read as an image, produce no pages.
 * IsPrintable and PrintToImage each decode the image again on every call.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using _3S.CoDeSys.ExternalFileObject;
using GardeNor.Frame.Plugin.CoDeSys.Report;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
    using _3S.CoDeSys.Core.Objects;

    public class ExternalFilePrintService : IPrintService
    {
        #region IPrintService Members

        public IList<Image> PrintToImage(IProjectItem projectItem, int maxWidth, int maxHeight,
                                         Graphics measurementGraphics, float firstPageOffset)
        {
            // The list holds zero or one image, and its caller owns that image.
            Image image = TryGetImage(projectItem);
            if(image != null)
                return new List<Image>{image};

            return new List<Image>();
        }

        public bool IsPrintable(IProjectItem projectItem)
        {
            return IsImage(projectItem);
        }

        #endregion

        public bool IsImage(IProjectItem projectItem)
        {
            using (Image image = TryGetImage(projectItem))
            {
                return image != null;
            }
        }

        public Image TryGetImage(IProjectItem projectItem)
        {
            IMetaObject metaObject = GetMetaObjectFromProjectItem(projectItem);
            // Only external file objects are considered, and every other item gives null.
            if (metaObject.Object is IExternalFileObject)
            {
                var obj = (metaObject.Object as IExternalFileObject);
                using (var memoryStream = new MemoryStream(obj.FileReference.GetPhysicalData()))
                {
                    try
                    {
                        using (Image loaded = Image.FromStream(memoryStream))
                        {
                            var copy = new Bitmap(loaded);
                            copy.SetResolution(loaded.HorizontalResolution, loaded.VerticalResolution);
                            return copy;
                        }
                    }
                    catch (ArgumentException ex)
                    {
                        Plugin.Logging.Log.Error(ex);
                    }
                    catch (System.OutOfMemoryException ex)
                    {
                        Plugin.Logging.Log.Error(ex);
                        return StandardPrintService.GetErrorMessageMetafile(new Localisation.Loc("Report:Image_To_Big_Msg").Text);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the item's object by its project handle and item id.
        /// </summary>
        private static IMetaObject GetMetaObjectFromProjectItem(IProjectItem projectItem)
        {
            return _3S.CoDeSys.Core.SystemInstances.
                ObjectMgr.GetObjectToRead(projectItem.Project.Handle, projectItem.Id);
        }
    }
}
