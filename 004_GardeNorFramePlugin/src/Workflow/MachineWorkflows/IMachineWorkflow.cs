namespace GardeNor.Frame.Plugin.Workflow.MachineWorkflows
{
    /// <summary>
    /// All workflows which allows to download something to a machine/project
    /// This can be a certain Runtime, the project itself and some special commissioning workflows
    /// </summary>
    public interface IMachineWorkflow
    {
        /// <summary>
        /// Commission existing/imported machine
        /// </summary>
        void CommissioningMachine();

        /// <summary>
        /// Update the firmware
        /// </summary>
        void UpdateFirmware();

        /// <summary>
        /// Download the actual project
        /// </summary>
        void DownloadToMachine();

        /// <summary>
        /// Commission Project immediately. Browse for device commissioning specific project
        /// </summary>
        void CommissioningUploadProject();

        /// <summary>
        /// Special Commissioning workflow for selecting commissioning tasks (no project)
        /// </summary>
        void CommissioningProject();
    }
}
