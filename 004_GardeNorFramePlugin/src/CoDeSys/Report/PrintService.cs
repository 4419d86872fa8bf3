/*
 * Renders a project item to page images by asking a chain of print services in turn, and the first
 * service that returns at least one image decides the result. An item counts as printable when any
 * service in the chain accepts it. The default chain tries the standard renderer before the
 * external-file renderer, so list order sets precedence.
 */
using GardeNor.Frame.Plugin.Domain;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
    public class PrintService : IPrintService
    {
        private readonly List<IPrintService> services;
        public PrintService()
        {
            services = new List<IPrintService> {
                new StandardPrintService(),
                new ExternalFilePrintService()
            };
        }
        public PrintService(List<IPrintService> services)
        {
            this.services = services;
        }
        public IList<Image> PrintToImage(IProjectItem projectItem, int maxWidth, int maxHeight, Graphics measurementGraphics, float firstPageOffset)
        {
            foreach (IPrintService service in services)
            {
                IList<Image> images = service.PrintToImage(projectItem, maxWidth, maxHeight, measurementGraphics, firstPageOffset);
                if (images.Count > 0) return images;
            }
            // When no service produced a page, a single 1x1 bitmap is returned, so callers always
            // get at least one image.
            return new List<Image> { new Bitmap(1, 1) };
        }
        public bool IsPrintable(IProjectItem projectItem)
        {
            return services.Any(service => service.IsPrintable(projectItem));
        }
    }
}
