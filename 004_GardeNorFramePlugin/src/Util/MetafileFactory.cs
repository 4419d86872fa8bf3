/*
 * Renders content into Windows enhanced metafiles (EMF only) whose resolution comes from a
 * reference device, either the default printer or the screen, and loads them from disk. For web
 * pages, a hidden WebBrowser navigates to a URL while the calling thread pumps messages. When the
 * document completes, BreakIntoPages resizes and scrolls the browser, draws the visible body into
 * a metafile through CaptureImage, picks a split row and copies the part above it into a page. All
 * pages share one measurement Graphics built for the first listed paper size that fits the page.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace GardeNor.Frame.Plugin.Util
{
	public class MetafileFactory
	{
		/// <summary>
		/// The graphics' device context is the reference device that sets the metafile's
		/// resolution. It is released right after construction, because the Graphics cannot be
		/// drawn on while its HDC is held.
		/// </summary>
		public static Metafile CreateMetafile(Graphics graphics, string path)
		{
			IntPtr hdc = graphics.GetHdc();
			Metafile result = new Metafile(path, hdc, EmfType.EmfOnly);

			graphics.ReleaseHdc(hdc);

			return result;
		}

		/// <summary>
		/// Same as the overload above, but the metafile is kept in memory instead of being written
		/// to a file.
		/// </summary>
		public static Metafile CreateMetafile(Graphics graphics)
		{
			IntPtr hdc = graphics.GetHdc();
			Metafile result = new Metafile(hdc, EmfType.EmfOnly);

			graphics.ReleaseHdc(hdc);

			return result;
		}

		public static Metafile LoadMetaFile(string path)
		{
			return new Metafile(path);
		}

		/// <summary>
		/// The default printer's measurement graphics is the reference, so the metafile takes
		/// printer resolution; that Graphics is disposed once the metafile exists.
		/// </summary>
		public static Metafile CreateMetafileWithPrinterResolution()
		{
			PrinterSettings printerSettings = new PrinterSettings();
			using (Graphics graphics = printerSettings.CreateMeasurementGraphics())
				return CreateMetafile(graphics);
		}

		public static Metafile CreateMetafileWithScreenResolution()
		{
			// The 1 by 1 bitmap only supplies a Graphics with screen resolution to act as
			// reference.
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics graphics = Graphics.FromImage(bitmap))
				return CreateMetafile(graphics);
		}

        /// <summary>
        /// Returns one metafile per page of the rendered web page. pageWidth also sets the browser
        /// width, and firstPageOffset shortens only the first page. Throws TimeoutException if
        /// loading takes more than 30 seconds.
        /// </summary>
        public static IList<Metafile> CreateMetafilePagesFromWebpage(string url, int pageWidth, int pageHeight, float firstPageOffset, int pageBreakThreshold)
        {
            IList<Metafile> metafiles = new List<Metafile>();

            using (WebBrowser browser = new WebBrowser())
            {
                browser.Width = pageWidth;
                browser.ScrollBarsEnabled = false;
                // Paging runs inside the completion handler while the browser holds the loaded
                // document; its result replaces the empty list created above.
                browser.DocumentCompleted += delegate(object sender, WebBrowserDocumentCompletedEventArgs e)
                {
                    metafiles = BreakIntoPages(browser, pageWidth, pageHeight, firstPageOffset, pageBreakThreshold);
                };

                browser.Navigate(url);

                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();

                // Wait for the page to complete
                while (browser.ReadyState != WebBrowserReadyState.Complete)
                {
                    TimeSpan timeout = TimeSpan.FromSeconds(30);
                    if (stopwatch.Elapsed > timeout)
                    {
                        browser.Stop();
                        throw new System.TimeoutException(string.Format("Webbrowser did not complete navigating to {0} in {1} seconds.", url, timeout.TotalSeconds));
                    }
                    // The browser runs on this thread's message loop, so messages must be pumped
                    // here, or ReadyState would not advance and the handler would not run.
                    Application.DoEvents();
                }
            }

            return metafiles;
        }

		/// <summary>
		/// Walks down the body in page-sized slices. Each slice is captured and rasterised to
		/// choose a split row, only the part above that row is kept, and the next slice starts just
		/// below it.
		/// </summary>
		private static IList<Metafile> BreakIntoPages(WebBrowser browser, int pageWidth, int pageHeight, float firstPageOffset, int pageBreakThreshold)
		{
			browser.Height = pageHeight;

            Size screenSize = new Size(browser.Document.Body.ScrollRectangle.Width, browser.Document.Body.ScrollRectangle.Height);
            Graphics measurementGraphics = CreateMeasurementGraphics(pageWidth, pageHeight);

            List<Metafile> metafiles = new List<Metafile>();
            int toHeight = 0; // Stores the height at which to split, test for pagebreak

            // Example: pageHeight 1000 and firstPageOffset 100 ask for a split near 900 on the
            // first pass. If GetBrightestLine returns 880 and the captured height equals the
            // browser height, the correction is 0 and the next pass starts at 881.
            for (int fromHeight = 0, offsetForAccParentHeight = 0; fromHeight + offsetForAccParentHeight < screenSize.Height; fromHeight += toHeight + 1)
            {
                using (Metafile temp = CaptureImage(browser, fromHeight, pageHeight, measurementGraphics))
                {
                    SizeF size = temp.GetSizeInHundretsOfInch();
                    using (Bitmap tempBitmap = new Bitmap(temp, (int)size.Width, (int)size.Height))
                    {
                        if (fromHeight == 0)
                            toHeight = pageHeight - (int)firstPageOffset;
                        else
                            toHeight = pageHeight;

                        toHeight = tempBitmap.GetBrightestLine(toHeight, pageBreakThreshold);

                        Metafile curr = temp.CopyRegion(new RectangleF(0, 0, size.Width, toHeight), measurementGraphics);
                        // Slices whose copied region has no height are dropped.
                        if (curr.Height > 0)
                            metafiles.Add(curr);

                        // The captured height can differ from the browser height. Subtracting the
                        // difference shortens the next step by that amount, and the same value
                        // enters the loop condition.
                        offsetForAccParentHeight = (int)size.Height - browser.Height;
                        toHeight -= offsetForAccParentHeight;
                    }
                }
            }

            measurementGraphics.Dispose();
            return metafiles;
		}

		/// <summary>
		/// Sizes the browser to the remaining content, capped at maxPageHeight, and scrolls to
		/// fromHeight, so only that slice renders. The body element draws itself onto the HDC of a
		/// new metafile whose reference device is measurementGraphics.
		/// </summary>
		private static Metafile CaptureImage(WebBrowser browser, int fromHeight, int maxPageHeight, Graphics measurementGraphics)
		{
			browser.Height = Math.Min(browser.Document.Body.ScrollRectangle.Height - fromHeight, maxPageHeight);
			browser.Document.Body.ScrollTop = fromHeight;

			// Draw the metafile, show visually what will be printed
			Metafile returnValue = CreateMetafile(measurementGraphics);
			if (browser.Document != null)
			{
				if (browser.Document.Body != null)
				{
					var bodyElementRender = (IHTMLElementRender)browser.Document.Body.DomElement;
					using (Graphics metaFileGraphics = returnValue.GetGraphics())
					{
						IntPtr hdc = metaFileGraphics.GetHdc();
						bodyElementRender.DrawToDC(hdc);
					}
				}
			}

			return returnValue;
		}

        private static Graphics CreateMeasurementGraphics(int pageWidth, int pageHeight)
		{
			PageSettings pageSettings = new PageSettings();
			pageSettings.PaperSize = GetBestFittingPageSize(pageWidth, pageHeight);
			
			PrinterSettings printerSettings = new PrinterSettings();
			return printerSettings.CreateMeasurementGraphics(pageSettings);
		}
		
        /// <summary>
        /// Returns the first paper size in the printer's listed order whose width and height, minus
        /// twice the default hard margins, can hold the page. This is the first match, not the
        /// closest. For example, width 800 fits paper 850 wide with HardMarginX 25. If none fits,
        /// the default paper size is returned.
        /// </summary>
        public static PaperSize GetBestFittingPageSize(int pageWidth, int pageHeight)
		{
			PrinterSettings printerSettings = new PrinterSettings();
			foreach (PaperSize printerSettingsPaperSize in new PrinterSettings().PaperSizes)
			{
				bool canFitWidth = pageWidth <= printerSettingsPaperSize.Width - printerSettings.DefaultPageSettings.HardMarginX * 2;
				bool canFitHeight = pageHeight <= printerSettingsPaperSize.Height - printerSettings.DefaultPageSettings.HardMarginY * 2;

				if (canFitWidth && canFitHeight)
					return printerSettingsPaperSize;
			}
			return printerSettings.DefaultPageSettings.PaperSize;
		}
	}
}
