/*
 * Prints the parameters of a motion or counter page: each group code as a heading, each data
 * element as "name = value unit" below it, one line after the other over as many pages as needed.
 */
using System.Collections.Generic;
using System.Drawing;
using _3S.CoDeSys.Core.Printing;
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor.MXXXPrint
{
    public class Printer : IPrintPainterEx
    {
        private readonly List<object> _rawData;
        private int _next;

        public Printer() : this(new List<object>())
        {
        }

        public Printer(List<object> rawData)
        {
            _rawData = rawData;
        }

        /// <summary>The printed lines: a group code as it is, an element indented with its value.</summary>
        public IList<string> Lines
        {
            get
            {
                List<string> lines = new List<string>();
                foreach (object item in _rawData)
                {
                    IDataElement element = item as IDataElement;
                    lines.Add(element == null
                        ? item.ToString()
                        : string.Format("    {0} = {1} {2}", element.VisibleName, element.Value, element.Unit).TrimEnd());
                }
                return lines;
            }
        }

        public bool PrintPage(IPrintContext context, out int consumedHeight)
        {
            Graphics graphics = context.Graphics;
            Rectangle bounds = context.ThisPageRect;
            IList<string> lines = Lines;
            using (Font font = new Font(FontFamily.GenericSansSerif, 9f))
            {
                float y = bounds.Top;
                float height = font.GetHeight(graphics);
                while (_next < lines.Count && y + height <= bounds.Bottom)
                {
                    graphics.DrawString(lines[_next++], font, Brushes.Black, bounds.Left, y);
                    y += height;
                }
                consumedHeight = (int)(y - bounds.Top);
            }
            return _next < lines.Count;
        }
    }
}
