/*
 * Shows the commissioning choices bound to the given model, and each Expanded event of the
 * setup-devices expander calls SetupDevices on the workflow. No other workflow call is made here.
 */
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;
using GardeNor.Frame.Plugin.Workflow.Commissioning;

namespace GardeNor.Frame.Plugin.Controls.Commissioning
{
    public partial class CommissioningSelectionControl : UserControl
    {
        private readonly ICommissioningWorkflow controller;

        public CommissioningSelectionControl(ICommissioningWorkflow commissioningWorkflow,
            CommissioningModel commissioningModel)
        {
            InitializeComponent();
            controller = commissioningWorkflow;
            DataContext = commissioningModel;
        }

        private void SetupDevices_Expanded(object sender, RoutedEventArgs e)
        {
            controller.SetupDevices();
        }
    }
}
