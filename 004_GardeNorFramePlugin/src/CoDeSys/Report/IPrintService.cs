/*
 * Renders a project item into a list of images bounded by a maximum width and height, with an
 * offset for the first page, and checks whether an item is printable.
 */
using System.Collections.Generic;
using System.Drawing;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.CoDeSys.Report
{
	public interface IPrintService
	{
		IList<Image> PrintToImage(IProjectItem projectItem, int maxWidth, int maxHeight, Graphics measurementGraphics,
		                          float firstPageOffset);

		bool IsPrintable(IProjectItem projectItem);
	}
}
