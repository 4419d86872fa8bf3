/*
 * Names the workflows as keys: IWorkflowChain.Add registers an item under one,
 * IWorkflowChain.SwitchTo and IWorkOnProject.SwitchTo select one, and WorkflowItemChanged reports
 * the one shown.
 */
namespace GardeNor.Frame.Plugin.Workflow
{
    /// <summary>
    /// Used for fast identification of workflows
    /// </summary>
    public enum AllWorkflows
    {
        /// <summary>
        /// No member has an explicit value, so Start is 0 and each later member is one more than
        /// the one before it; inserting or reordering members changes the numbers of all members
        /// after that point.
        /// </summary>
        Start,
        PreferredImplementation,
        Report,
        ReportPrinting,
        ReportCustomization,
        CreateFromApplication,
        CreateFromExample,
        CreateFromExisting,
        OpenLastUsed,
        OpenExisting,
        WorkOnProject,
        MachineConfigurationWorkflow,
        MachineConfiguration,
        DeviceParameterSetupScreen,
        NetworkParameterSetupScreen,
        Commissioning,
        Programming,
        ProjectProperties,
        CreateFromEmpty,
        CreateNewMachine,
        ConnectionParameterSetupScreen,
        Help,

        /// <summary>
        /// General workflow for special commissioning work on special machine or already running project
        /// </summary>
        MachineWorkflow,
        CommissioningSetupDevices,
        CommissioningMachine,
        CommissioningNetworkParameterSetupScreen,
        CommissioningDeviceParameterSetupScreen,
        UpdateFirmware,
        HelpQuickOverview,
        HelpWhatsNew,
        HelpELearning,
        HelpExamples,
        CommissioningUploadProject,
        CreateStandardMachine,
        HelpTrainingManual
    }
}
