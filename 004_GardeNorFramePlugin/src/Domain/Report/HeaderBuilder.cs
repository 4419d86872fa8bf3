/*
 * Turns the report customization's left, center and right choices into printable values for one
 * page's header or footer and hands them to an IHeaderPrinter. BuildHeader and BuildFooter read
 * the slot options from the shared customization model, and Convert maps each option to a string
 * or a Bitmap, which is why the slots travel as Object. The printer is passed on each call, so one
 * builder can serve several printers and pages.
 */
using System;
using System.Drawing;
using System.IO;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.Domain.Report
{
    public class HeaderBuilder : IHeaderBuilder
    {
        #region Fields

        private readonly IReportCustomization customizationModel;

        /// <summary>
        /// Looked up once, when the class is first initialized, so the localized pattern follows
        /// the culture active at that moment, not the culture at each page.
        /// </summary>
        private static readonly String PAGE_FORMAT_PATTERN = new Loc("Report:Page_Format_Pattern").Text;

        #endregion // Fields

        #region Constructors

        public HeaderBuilder(IReportCustomization customizationModel)
        {
            this.customizationModel = customizationModel;
        }

        #endregion // Constructors

        #region Getters and Setters

        public bool HeaderHasImage
        {
            get { return customizationModel.HasImage; }
        }

        #endregion // Getters and Setters

        /// <summary>
        /// Decodes the customization's image bytes. GDI+ needs the stream behind a Bitmap to stay
        /// open for the image's lifetime, so the decoded source is copied into a new Bitmap that no
        /// longer depends on the stream disposed at the end of the using block. Each call decodes a
        /// fresh copy.
        /// </summary>
        private Bitmap CreateImage()
        {
            var image = customizationModel.GetImageAsByteArray();
            using (var ms = new MemoryStream(image))
            using (var source = new Bitmap(ms))
            {
                var bitmap = new Bitmap(source);
                return bitmap;
            }
        }

        #region IHeaderBuilder Members

        public void BuildHeader(System.Drawing.Graphics graphics, IHeaderPrinter headerPrinter, String pageTitle, String projectName, int pageNumber, int numberOfPages)
        {
            var headerCustomization = customizationModel.Header;
            var left = Convert(headerCustomization.Left, projectName, pageNumber, numberOfPages, pageTitle);
            var center = Convert(headerCustomization.Center, projectName, pageNumber, numberOfPages, pageTitle);
            var right = Convert(headerCustomization.Right, projectName, pageNumber, numberOfPages, pageTitle);

            headerPrinter.BuildHeader(graphics, left, center, right);
        }

        public void BuildFooter(System.Drawing.Graphics graphics, IHeaderPrinter headerPrinter, String pageTitle, String projectName, int pageNumber, int numberOfPages)
        {
            var footerCustomization = customizationModel.Footer;
            var left = Convert(footerCustomization.Left, projectName, pageNumber, numberOfPages, pageTitle);
            var center = Convert(footerCustomization.Center, projectName, pageNumber, numberOfPages, pageTitle);
            var right = Convert(footerCustomization.Right, projectName, pageNumber, numberOfPages, pageTitle);

            headerPrinter.BuildFooter(graphics, left, center, right);
        }

        #endregion

        /// <summary>
        /// Returns a string for every option except Logo with an image, which yields a Bitmap. Logo
        /// without an image yields an empty string, so the slot prints blank. Any option not listed
        /// throws ArgumentException naming it.
        /// </summary>
        private Object Convert(ReportCustomizationOptions option, String projectName, int pageNumber, int numberOfPages, String pageTitle)
        {
            switch (option)
            {
                case ReportCustomizationOptions.Text1:
                    return customizationModel.Text1;
                case ReportCustomizationOptions.Text2:
                    return customizationModel.Text2;
                case ReportCustomizationOptions.Logo:
                    if (customizationModel.HasImage)
                    {
                        return CreateImage();
                    }
                    return "";
                case ReportCustomizationOptions.PageNumber:
                        // For page 3 of 10 the localized pattern receives 3 as format argument 0
                        // and 10 as argument 1.
                        return String.Format(PAGE_FORMAT_PATTERN, pageNumber, numberOfPages); ;
                case ReportCustomizationOptions.ProjectName:
                    return projectName;
                case ReportCustomizationOptions.Date:
                    // Read from the clock on each call, in the current culture's short date form,
                    // so pages printed across midnight can show different dates.
                    return DateTime.Now.ToShortDateString();
                case ReportCustomizationOptions.PageTitle:
                    return pageTitle;
                // ReSharper disable LocalizableElement
                default:
                    throw new ArgumentException("Cannot convert " + Enum.GetName(typeof(ReportCustomizationOptions), option));
                // ReSharper restore LocalizableElement
            }
        }
    }
}
