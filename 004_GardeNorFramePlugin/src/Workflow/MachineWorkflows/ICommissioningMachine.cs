namespace GardeNor.Frame.Plugin.Workflow.MachineWorkflows
{
    /// <summary>
    /// Starting point of special commissioning workflows
    /// </summary>
    public interface ICommissioningMachine
    {
        /// <summary>
        /// Commission existing/imported machine
        /// </summary>
        void ShowCommissioningWorkflow();
    }
}
