/*
 * Draws a report title page onto the inherited page graphics. The title is centred near the top,
 * and the metadata follows as a two-column key/value table. Both methods move consumedHeight down,
 * so the order of calls sets the order on the page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GardeNor.Frame.Plugin.Domain.Report
{
	public class TitlePage : Page, ITitlePage
	{
		public TitlePage(Graphics measurementGraphics, int pageWidth, int pageHeight, IHeaderPrinter headerPrinter)
			: base(measurementGraphics, pageWidth, pageHeight, headerPrinter)
		{
		}

		public void AppendTitle(string title)
		{
			DrawTitle(title);
		}
		
		private void DrawTitle(string title){
			Title = title;
			// Four paddings of space go above the title, and its measured wrapped height plus two
			// paddings go below it.
			this.consumedHeight += Page.padding*4;
			graphics.DrawString(title, titleFont, textBrush, new RectangleF(0, this.consumedHeight, this.pageWidth, this.pageHeight), this.centreFontFormat);
			this.consumedHeight += GetStringHeight(title, Page.titleFont, pageWidth) + (padding * 2);
		}
		
		public void AppendMetaData(IDictionary<string, string> metaData)
		{
			// The key column is as wide as the widest key plus two paddings, and First throws when
			// the dictionary is empty.
			string longestKey = metaData.Keys.OrderByDescending(key => GetStringWidth(key, Page.bodyFont, pageWidth)).First();
			float columnWidth = padding*2 + GetStringWidth(longestKey, Page.bodyFont, pageWidth);
			float valueWidth = pageWidth-columnWidth;
			
			foreach (KeyValuePair<string,string> meta in metaData){
				this.graphics.DrawString(meta.Key + ":", Page.bodyFont, textBrush, 0, this.consumedHeight);
				this.graphics.DrawString(meta.Value, Page.bodyFont, textBrush, new RectangleF(columnWidth, this.consumedHeight, valueWidth, this.pageHeight));
				// Row height is measured at the value column width from the value, or from the key
				// when the value is empty, so an empty value still moves down one line.
				string textToDraw = string.IsNullOrEmpty(meta.Value) ? meta.Key : meta.Value;
				float calculatedMetaHeight = GetStringHeight(textToDraw, Page.bodyFont, System.Convert.ToInt32(valueWidth));
				this.consumedHeight += calculatedMetaHeight + padding;
			}
		}
	}
}
