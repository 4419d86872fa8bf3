/*
 * Renders a project's information as printable text images for a report. PrintToImage first asks
 * IsPrintable whether the item is the project-information object, and only then does Draw build
 * the text lines. The lines are the title, author, company and index, then the description split
 * into lines, then every custom field that has content. TextPrinter lays these lines out as
 * metafiles. Any other item gets an empty list.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Report;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Util;
using System.Drawing.Imaging;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using _3S.CoDeSys.Core;
using IProject = GardeNor.Frame.Plugin.Domain.IProject;
using Graphics = System.Drawing.Graphics;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
    /// <summary>
    /// Print service for printing a project information.
    /// </summary>
    class ProjectInformationPrintService : IPrintService
    {
        private readonly IProject project;
        /// <summary>
        /// Static, so every instance shares one font and brush, and labels and values look the
        /// same.
        /// </summary>
        private static readonly Font font = new Font("Arial", 10);
        private static readonly Brush brush = Page.textBrush;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="project">The project.</param>
        public ProjectInformationPrintService(IProject project)
        {
            this.project = project;
        }

        /// <summary>
        /// Draws a project information to an image.
        /// </summary>
        /// <param name="projectItem">The project item to print.</param>
        /// <param name="maxWidth">The maximum width.</param>
        /// <param name="maxHeight">The maximum height.</param>
        /// <param name="measurementGraphics">The measurment graphics.</param>
        /// <param name="firstPageOffset">The offset for the first page.</param>
        /// <returns>A collection of images.</returns>
        public IList<Image> PrintToImage(IProjectItem projectItem, int maxWidth, int maxHeight, Graphics measurementGraphics, float firstPageOffset)
        {
            var result = new List<Image>();
            // An item that is not the project-information object yields an empty list rather than
            // null, so callers can always iterate the result.
            if (IsPrintable(projectItem))
            {
                // The content comes from the project passed to the constructor, not from
                // projectItem; the item only decides whether anything is printed.
                var images = Draw(project.GetProjectInformation(), maxWidth, maxHeight);
                images.ToList().ForEach(result.Add);
            }
            return result;
        }

        /// <summary>
        /// Actual drawing.
        /// </summary>
        /// <param name="information">The information.</param>
        /// <param name="maxWidth">Maximum width.</param>
        /// <param name="maxHeight">Maximum height.</param>
        /// <returns>Collection of images.</returns>
        private static ICollection<Metafile> Draw(IProjectInformation information, int maxWidth, int maxHeight)
        {
            // Builds each line as "label: value"; for example, a label "Title" and a value "Plant
            // A" give "Title: Plant A".
            Func<string, string, string> concat = (first, second) => first + ": " + second;
            var lines = new Collection<string>
            {
                concat(new Loc("Properties:ProjectInfo_Title_txt").Text, information.Title ),
                concat(new Loc("Properties:ProjectInfo_Author_txt").Text, information.Author ),
                concat(new Loc("Properties:ProjectInfo_Company_txt").Text, information.Company ),
                concat(new Loc("Properties:ProjectInfo_Index_txt").Text, information.Index ),
            };
            // The description lines go after the four fixed lines and before the custom fields,
            // and this order is the printed order.
            PrepareComment(concat, information).ToList().ForEach(lines.Add);
            // A custom field with null or empty content is left out entirely, its title included.
            information.CustomInformation.ToList().ForEach(field => { if (!String.IsNullOrEmpty(field.Content)) lines.Add(concat(field.Title, field.Content)); });
            // TextPrinter fits the lines within maxWidth and maxHeight and returns the metafiles
            // made by the passed factory method, which uses printer resolution.
            return TextPrinter.Draw(MetafileFactory.CreateMetafileWithPrinterResolution, lines, maxWidth, maxHeight,
                                    font, brush);
        }

        private static ICollection<string> PrepareComment(Func<string, string, string> concat, IProjectInformation information)
        {
            var comment = information.Description;
            // RemoveEmptyEntries drops blank lines, so "a\n\nb" gives the two parts "a" and "b".
            var split = comment.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            if (split.Length > 0)
            {
                // Only the first description line gets the comment label; for example, "x\ny"
                // prints as "Comment: x" followed by "y".
                split[0] = concat(new Loc("Properties:ProjectInfo_Comment_txt").Text, split[0]);
                return split;
            }
            // An empty description, or one made only of newlines, still prints the comment label,
            // on its own and without the ": " separator.
            return new[] { new Loc("Properties:ProjectInfo_Comment_txt").Text };
        }

        public bool IsPrintable(IProjectItem projectItem)
        {
            // Reads the item's object through the object manager using the project handle and the
            // item id; the GUID comparison below decides whether the item is the
            // project-information object.
            var obj = SystemInstances.ObjectMgr.GetObjectToRead(projectItem.Project.Handle, projectItem.Id);
            return obj.ObjectGuid == ProjectInformationService.GUID_PROJECTINFOOBJECT;
        }
    }
}
