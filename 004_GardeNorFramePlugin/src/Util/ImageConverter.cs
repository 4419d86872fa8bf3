/*
 * Image helpers. Three ReduceImageSize overloads decode an image from a stream, a file or a byte
 * array at a given pixel width into a frozen BitmapImage; the file and byte overloads wrap their
 * input in a stream and delegate to the stream overload. ImageToByteArray encodes a System.Drawing
 * image to bytes, and ControlToRenderedImage draws a WPF Canvas scaled to fit a maximum size into
 * a JPEG-encoded System.Drawing image.
 */
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Image = System.Drawing.Image;

namespace GardeNor.Frame.Plugin.Util
{
    public class ImageConverter
    {
        /// <summary>
        /// Reduce the given image to the width but maintain aspect ratio
        /// </summary>
        /// <param name="stream">Input image</param>
        /// <param name="width">Image output width</param>
        /// <returns>image source of type bitmapimage</returns>
        public static BitmapImage ReduceImageSize(Stream stream, int width)
        {
            var bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            // OnLoad decodes the whole image during EndInit, which is why the other overloads may
            // dispose their stream right after the call.
            bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
            bitmapImage.StreamSource = stream;
            // Only the width is set, so the height follows the aspect ratio: an 800x600 image
            // decoded at width 200 becomes 200x150. Freeze makes the result read-only and usable
            // from other threads.
            bitmapImage.DecodePixelWidth = width;
            bitmapImage.EndInit();
            bitmapImage.Freeze();
            return bitmapImage;
        }

        /// <summary>
        /// Reduce the given image to the width but maintain aspect ratio
        /// </summary>
        /// <param name="filename">Input path of the image</param>
        /// <param name="width">Image output width</param>
        /// <returns>image source of type bitmapimage</returns>
        public static BitmapImage ReduceImageSize(string filename, int width)
        {
            using (FileStream stream = File.Open(filename, FileMode.Open, FileAccess.Read))
            {
                return ReduceImageSize(stream, width);
            }
        }

        /// <summary>
        /// Reduce the given image to the width but maintain aspect ratio
        /// </summary>
        /// <param name="imagedata">Byte array of the input image</param>
        /// <param name="width">Image output width</param>
        /// <returns>image source of type bitmapimage</returns>
        public static BitmapImage ReduceImageSize(byte[] imagedata, int width)
        {
            // A read-only stream over the given array.
            using (var stream = new MemoryStream(imagedata, false))
            {
                return ReduceImageSize(stream, width);
            }
        }

        /// <summary>
        /// Convert a image to a byte array
        /// </summary>
        /// <param name="imageIn">Input image</param>
        /// <param name="imageFommat">Image format e.g. Png, jpeg</param>
        /// <returns>a byte array</returns>
        public static byte[] ImageToByteArray(Image imageIn, ImageFormat imageFommat)
        {
            byte[] bytearr;
            using (var ms = new MemoryStream())
            {
                // ToArray returns the stream contents in the given format, for example PNG bytes
                // for ImageFormat.Png.
                imageIn.Save(ms, imageFommat);
                bytearr = ms.ToArray();
            }
            return bytearr;
        }

        /// <summary>
        /// Convert a WPF control to an Image
        /// </summary>
        /// <param name="MyCanvas">Input WPF control</param>
        /// <param name="maxWidth">Output image width</param>
        /// <param name="maxHeight">Output image height</param>
        /// <returns>an Image</returns>
        public static Image ControlToRenderedImage(System.Windows.Controls.Canvas MyCanvas, int maxWidth, int maxHeight)
        {
            // Uses the canvas's explicit Width and Height. The smaller ratio keeps the aspect: a
            // 400x200 canvas with a 100x100 maximum gives ratioX 0.25 and ratioY 0.5, so ratio
            // 0.25 and a 100x50 pixel output.
            double ratioX = maxWidth/MyCanvas.Width;
            double ratioY = maxHeight/MyCanvas.Height;
            double ratio = ratioX <= ratioY ? ratioX : ratioY; // use whichever multiplier is smaller
            var width = (int) System.Math.Floor(MyCanvas.Width*ratio);
            var height = (int) System.Math.Floor(MyCanvas.Height*ratio);

            // Drawing happens in canvas units, and the ScaleTransform set afterwards shrinks the
            // whole visual by ratio; the white rectangle spans maxWidth/ratio by maxHeight/ratio,
            // 400x400 in the example, so after scaling it covers the whole output area.
            var dv = new DrawingVisual();
            using (DrawingContext dc = dv.RenderOpen())
            {
                //Render white label background
                dc.DrawRectangle(Brushes.White, null, new Rect(0, 0, (maxWidth/ratio), (maxHeight/ratio)));
                // Viewport 0,0,1,1 is relative, so the brush fills the whole rectangle it paints,
                // which is sized to the canvas.
                VisualBrush visBrush = new VisualBrush
                {
                    Visual = MyCanvas,
                    TileMode = TileMode.None,
                    Stretch = Stretch.Uniform,
                    Viewport = new Rect(0, 0, 1, 1)
                };

                // Render the content
                dc.DrawRectangle(visBrush, null, new Rect(0, 0, MyCanvas.Width, MyCanvas.Height));
            }
            dv.Transform = new ScaleTransform(ratio, ratio);

            // At 96 dpi one device-independent unit is one pixel, so the scaled visual matches the
            // width by height bitmap.
            var rtarget = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            rtarget.Render(dv);
            var encoderJpeg = new JpegBitmapEncoder();
            encoderJpeg.Frames.Add(BitmapFrame.Create(rtarget));
            Stream stream = new MemoryStream();
            encoderJpeg.Save(stream);
            // Saving leaves the position at the end, so it is rewound before Image.FromStream
            // reads it; the stream is left open, as a System.Drawing image needs its source stream
            // for its lifetime.
            stream.Position = 0;
            Image image = Image.FromStream(stream);
            return image;
        }
    }
}
