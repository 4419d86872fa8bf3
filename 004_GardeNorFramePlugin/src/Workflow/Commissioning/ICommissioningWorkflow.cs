namespace GardeNor.Frame.Plugin.Workflow.Commissioning
{
    using GardeNor.Frame.Plugin.Controls.Commissioning;

    /// <summary>
    /// A screen which can be shown, get the actual device/network commissioning screen
    /// and show the devices/networks in the commissioning screen
    /// </summary>
    public interface ICommissioningWorkflow
    {
        /// <summary>
        /// determine the devices connected to the PC and add them to the commissioning screen
        /// </summary>
        void SetupDevices();

        /// <summary>
        /// Returns the control that SetupDevices fills with the devices found.
        /// </summary>
        CommissioningSelectionControl GetCommissioningSelection();

        /// <summary>
        /// check if Commissioning is supported and if there is a Task for it that is supported
        /// </summary>
        bool IsCommissioningAsTask();
    }
}
