using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Windows.Forms;

namespace GardeNor.Frame.Plugin.Controls.Report
{
    /// <summary>
    /// A system printing preview control.
    /// </summary>
    public class PrintPreview : PrintPreviewDialog
    {
        private System.Type _T;
        private FieldInfo _Position;
        private MethodInfo _SetPositionMethod;
        private int pages = 0;
        private float _LineHeight = 0;
        private PrintPreviewControl printPreviewControl;

        /// <summary>
        /// Initializes a new instance of the <see cref="GardeNor.Frame.Plugin.Controls.Report.PrintPreview"/> class.
        /// </summary>
        public PrintPreview() : base()
        {
            printPreviewControl = this.PrintPreviewControl;
            _T = typeof(PrintPreviewControl);
            // Reads the control's private scroll offset by reflection; if the field is not found,
            // later scrolling throws and the wheel handler swallows it.
            _Position = _T.GetField("position", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.ExactBinding);
            // Private setter that moves the view without forcing a repaint; located the same way
            // as the position field.
            _SetPositionMethod = _T.GetMethod("SetPositionNoInvalidate", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.ExactBinding);

            printPreviewControl.MouseWheel += new MouseEventHandler(PrintPreviewControl_MouseWheel);

            // Grab the width and height of a single line of text
            using (Graphics gp = printPreviewControl.CreateGraphics())
            {
                using (Font ft = new Font("Arial", 12, FontStyle.Regular, GraphicsUnit.Point))
                {
                    // The height of one rendered line at 12 point sets how far one wheel notch
                    // scrolls.
                    SizeF size = gp.MeasureString(@"A", ft);
                    _LineHeight = size.Height;
                }
            }
        }

        /// <summary>
        /// Scroll when mouse wheel is wheeled
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.MouseEventArgs"/> instance containing the event data.</param>
        private void PrintPreviewControl_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Any failure while scrolling, including reflection errors, is ignored so the wheel
            // never breaks the dialog.
            try
            {
                if (printPreviewControl.Document != null)
                {
                    int scroll = getScrollAmount(e.Delta);
                    performScrollVertical(scroll);
                }
            }
            catch (System.Exception) { }
        }

        public int PageCount
        {
            get
            {
                return pages;
            }
        }

        /// <summary>
        /// Resets the count.
        /// </summary>
        protected void resetCount()
        {
            pages = 0;
        }

        /// <summary>
        /// Gets or sets the document.
        /// </summary>
        /// <value>The document.</value>
        new public PrintDocument Document
        {
            get
            {
                return printPreviewControl.Document;
            }
            set
            {
                printPreviewControl.Document = value;
                // A new document starts a fresh page count; the count grows only as pages are
                // rendered.
                resetCount();
                if (printPreviewControl.Document != null)
                {
                    printPreviewControl.Document.PrintPage += new PrintPageEventHandler(Document_PrintPage);
                }
            }
        }

        /// <summary>
        /// Handles the PrintPage event of the Document control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Drawing.Printing.PrintPageEventArgs"/> instance containing the event data.</param>
        private void Document_PrintPage(object sender, PrintPageEventArgs e)
        {
            pages++;
        }

        /// <summary>
        /// Gets the scroll amount.
        /// </summary>
        /// <param name="delta">The delta.</param>
        /// <returns></returns>
        private int getScrollAmount(int delta)
        {
            // Converts wheel delta to pixels: notches times lines per notch times line height
            // times zoom. With delta 120, a 120 notch, 3 lines, 18.4 px lines and zoom 1.0, that
            // gives 55 px.
            float delt = System.Math.Abs(delta) / (float)SystemInformation.MouseWheelScrollDelta;
            delt = delt * SystemInformation.MouseWheelScrollLines;
            delt = delt * _LineHeight;
            delt = delt * (float)printPreviewControl.Zoom;
            // Wheel up (positive delta) gives a negative amount, scrolling toward the top.
            return ((delta < 0) ? (int)delt : -(int)delt);
        }

        /// <summary>
        /// Performs the scroll vertical.
        /// </summary>
        /// <param name="amount">The amount.</param>
        public void performScrollVertical(int amount)
        {
            Point position = (Point)_Position.GetValue(printPreviewControl);
            Point newPosition;

            _SetPositionMethod.Invoke(printPreviewControl, new object[] { new Point(position.X, position.Y + amount) });
            newPosition = (Point)_Position.GetValue(printPreviewControl);

            // An unchanged offset means the view hit the top or bottom edge, so the scroll moves
            // to the neighbouring page instead.
            if (newPosition.Y == position.Y)
            {
                if (amount > 0)
                {
                    // Advances only while another counted page exists and a single row is shown.
                    if (printPreviewControl.StartPage + 1 < pages && printPreviewControl.Rows <= 1)
                    {
                        printPreviewControl.StartPage += 1;
                        _SetPositionMethod.Invoke(printPreviewControl, new object[] { new Point(position.X, 0) });
                    }
                }
                else if (amount < 0 && printPreviewControl.StartPage > 0)
                {
                    printPreviewControl.StartPage -= 1;
                    // Moving back starts the previous page at its bottom, using the client height
                    // as the offset.
                    _SetPositionMethod.Invoke(printPreviewControl, new object[] { new Point(position.X, this.ClientSize.Height) });
                }
            }
        }
    }
}
