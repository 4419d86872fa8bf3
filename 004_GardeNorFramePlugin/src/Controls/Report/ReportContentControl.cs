/*
 * Raises SelectionChanged when the tree's selected node changes, but only when it is a
 * ReportProjectItemModel or a ReportProjectModel. Any other node type, or a cleared selection,
 * raises nothing.
 */
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.ViewModel.Report;

namespace GardeNor.Frame.Plugin.Controls.Report
{
    public partial class ReportContentControl : UserControl
    {
        public event GardeNor.Frame.Plugin.ViewModel.Report.SelectedObject SelectionChanged;

        public ReportContentControl()
        {
            this.InitializeComponent();
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // When nothing is subscribed, the selection change is ignored.
            if (SelectionChanged != null)
            {
                if (e.NewValue is ReportProjectItemModel)
                {
                    SelectionChanged(e.NewValue as ReportProjectItemModel);
                }

                if( e.NewValue is ReportProjectModel )
                {
                    SelectionChanged(e.NewValue as ReportProjectModel);
                }
            }
        }
    }
}
