/*
 * Prepares customer pictures for storage and display. ReducePictureSizeIfNeccessary returns the
 * original path when the file is at most 1 MB or the user does not confirm. Otherwise
 * ReduceJpgSize writes a 1024-wide JPEG copy into the temp folder and returns that path, or an
 * empty string on failure. CreateImage builds a WPF Image from stored bytes, scaling down data
 * over 1 MB and falling back to a default picture URI when there are no bytes.
 */
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using _3S.CoDeSys.Core;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Util;
using Image = System.Windows.Controls.Image;

namespace GardeNor.Frame.Plugin.Domain
{
    public static class PictureHandling {        
        
        /// <summary>
        /// 1048576 bytes is 1024 × 1024. Files use &lt;= and byte arrays use &gt;, so exactly 1 MB
        /// is never reduced in either place.
        /// </summary>
        internal static readonly int MAX_SIZE_BEFORE_BEING_REDUCED = 1048576; //1MB        
        internal static readonly int WIDTH_FOR_REDUCED_JPG = 1024;
        /// <summary>
        /// Label|pattern pairs in file-dialog filter syntax, JPEG first and then all files.
        /// </summary>
        public static readonly string jpgFilter = string.Format("{0} (*.jpg)|*.jpg|{1} (*.*)|*.*", new Loc("Properties:CustomerImage_AddCustomerImage_JpgFiles_txt").Text, new Loc("Properties:CustomerImage_AddCustomerImage_AllFiles_txt").Text);        


        public static string ReducePictureSizeIfNeccessary(String filePath, DisposableFolder tempDirectory) {
            FileInfo   info         = new FileInfo(filePath);            
            PromptResult promptResult;

            //if picture size lower then 1MB, save file anyway
            if (info.Length <= MAX_SIZE_BEFORE_BEING_REDUCED) {
                return filePath;
            }

            //if image bigger then 1MB, ask for the need of size reduction
            promptResult = UserMessage.PromptWithCancel(new Loc("Properties:CustomerImage_AddCustomerImage_Save_In_Reduced_Size_txt").Text);
            // Cancel or any other non-OK answer keeps the full-size original.
            if (promptResult != PromptResult.OK) {
                return filePath;
            }

            return ReduceJpgSize(filePath, WIDTH_FOR_REDUCED_JPG, tempDirectory);
        }

        private static string ReduceJpgSize(String path, int width, DisposableFolder tempDirectory) {
            Stream    stream;
            // With no separator in the path, LastIndexOf gives -1 and the whole path becomes the
            // file name.
            String    fileName      = path.Substring(path.LastIndexOf(Path.DirectorySeparatorChar) + 1);
            // Plain concatenation, so the copy lands inside the folder only if Directory ends with
            // a separator.
            String    tempPath = tempDirectory.Directory + fileName;
            
            try {
                BitmapImage     reducedImage;
                JpegBitmapEncoder jpgEncoder;

                reducedImage = ImageConverter.ReduceImageSize(path, width);

                // Quality runs from 1 to 100; 75 trades detail for a smaller file.
                jpgEncoder = new JpegBitmapEncoder {
                    QualityLevel = 75
                };
                jpgEncoder.Frames.Add(BitmapFrame.Create(reducedImage));

                using(stream = File.Create(tempPath)) {
                    jpgEncoder.Save(stream);
                }

                return tempPath;
            }
            catch (Exception ex) {
                Log.Error(ex);
                // Failure yields an empty string rather than the original path, so callers can
                // tell the two cases apart.
                return String.Empty;
            }
        }

        public static Image CreateImage(byte[] picture, Uri sourceForDefaultPicture) {
            Image image;

            image = new Image();
            if (picture != null && picture.Length > 0) {
                if (picture.Length > MAX_SIZE_BEFORE_BEING_REDUCED) {
                    image.Source = ImageConverter.ReduceImageSize(picture, WIDTH_FOR_REDUCED_JPG);
                    return image;
                }
                Stream stream = new MemoryStream(picture);
                JpegBitmapDecoder decoder = new JpegBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                // Only the first frame of the decoded JPEG is shown.
                BitmapSource bitmapSource = decoder.Frames[0];                
                image.Source = bitmapSource;
            }
            else {
                // With no bytes and no default URI, the Image is returned with no Source.
                if (sourceForDefaultPicture != null) {
                    BitmapImage bitmapImage = new BitmapImage();
  
                    bitmapImage.BeginInit();
                    bitmapImage.UriSource = sourceForDefaultPicture;
                    bitmapImage.EndInit();                    
                    
                    image.Source = bitmapImage;
                }                                                
            }
            return image;
        }
    }
}
