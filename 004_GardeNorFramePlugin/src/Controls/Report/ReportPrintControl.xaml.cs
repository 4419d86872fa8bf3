using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Controls.Report
{
    /// <summary>
    /// Left-hand panel of the report step: switches between the report and its customisation and
    /// offers print, preview and page setup. Its DataContext is a ReportPrintModel.
    /// </summary>
    public partial class ReportPrintControl : UserControl
    {
        public ReportPrintControl()
        {
            InitializeComponent();
        }
    }
}
