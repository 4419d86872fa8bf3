/*
 * Shows an object's report details, and once a model is assigned through the write-only Model
 * property, makes that model the DataContext which the panel's TextBlocks inherit.
 */
using System.Windows;
using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Controls.Report
{
    /// <summary>
    /// Interaction logic for ReportInformationControl.xaml
    /// </summary>
    public partial class ReportInformationControl : UserControl
    {
        private ViewModel.Report.ReportInformationModel model;

        public ReportInformationControl()
        {
            InitializeComponent();
        }      

        public ViewModel.Report.ReportInformationModel Model
        {
            set
            {
                model = value;

                // Without this step the child elements inherit no data context; assigning a null
                // model leaves them with none.
                this.DataContext = model;
            }
        } 
    }
}
