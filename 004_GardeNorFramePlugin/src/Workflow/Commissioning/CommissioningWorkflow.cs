/*
 * Runs commissioning as a nested screen flow inside the main frame. Show builds a fresh
 * commissioning model, the selection control and a private WorkflowChain of three screens: device
 * setup, device parameters and network parameters. It then opens device setup. The setup screen
 * gets the two SetModelAndSwitch methods as callbacks, and both parameter screens get lambdas that
 * lead back to setup. MainFrame must be set before Show, and Cleanup expects Show to have run,
 * because it uses the bottom panel state and the network screen that Show creates.
 */
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.Controls.Commissioning;
using GardeNor.Frame.Plugin.Controls.MachineWorkflows;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.ViewModel.MachineWorkflows;
using GardeNor.Frame.Plugin.Workflow.Configuration;
using GardeNor.Frame.Plugin.Workflow.MachineWorkflows;

namespace GardeNor.Frame.Plugin.Workflow.Commissioning
{
    public class CommissioningWorkflow : IWorkflowItem, ICommissioningWorkflow, IWorflowItemCleanup, IWorkflowChainCleanup
    {
        /// <summary>
        /// Recreated on every Show and shared by the selection control and the device setup screen,
        /// so getters return null until Show has run.
        /// </summary>
        private GardeNor.Frame.Plugin.ViewModel.Commissioning.CommissioningModel commissioningModel;

        private CommissioningSelectionControl commissioningSelectionControl;

        private readonly IDevicesService devicesService;
        private readonly IOnlineService onlineService;

        public IMachineWorkflow MachineWorkflow { get; set; }

        // if true work on a task else on a machine
        private readonly bool commissioningAsTask;
        private readonly IFirmwareLoader firmwareLoader;
        private readonly ISystemEngine systemEngine;
        private readonly IProjectService projectService;
        /// <summary>
        /// Holds whatever the WorkflowChain setter received until Show replaces it with the
        /// sub-chain; after that, SetupDevices and the back lambdas switch only within the
        /// commissioning screens.
        /// </summary>
        private IWorkflowChain chain;
        private IMainFrame mainFrame;
        private CommissioningSetupDevices setupDevices;
        private WorkflowChain workflowChain;
        private readonly IClassicFrameHost classicFrameHost;
        private DeviceParameterSetupScreen deviceParameterSetupScreen;
        private NetworkParameterSetupScreen networkParameterSetupScreen;
        /// <summary>
        /// Bottom panel state captured in Show so Cleanup can put it back after Show forces the
        /// panel open.
        /// </summary>
        private bool messageViewHadBeenOpenBeforeShow;

        public CommissioningWorkflow(IProjectService projectService, IDevicesService devicesService, IOnlineService onlineService, bool commissioningAsTask, IFirmwareLoader firmwareLoader, ISystemEngine systemEngine, IClassicFrameHost classicFrameHost)
        {
            this.projectService = projectService;
            this.devicesService = devicesService;
            this.onlineService = onlineService;
            this.commissioningAsTask = commissioningAsTask;
            this.firmwareLoader = firmwareLoader;
            this.systemEngine = systemEngine;
            this.classicFrameHost = classicFrameHost;
        }

        public IWorkflowChain WorkflowChain
        {
            set { chain = value; }
        }

        public CommissioningSelectionControl GetCommissioningSelection()
        {
            return commissioningSelectionControl;
        }

        public bool IsCommissioningAsTask()
        {
            return commissioningAsTask;
        }

        public void SetupDevices()
        {
            chain.SwitchTo(AllWorkflows.CommissioningSetupDevices);
        }

        public void Cleanup()
        {
            mainFrame.IsBottomPanelExpanded = messageViewHadBeenOpenBeforeShow;
            networkParameterSetupScreen.Dispose();
        }

        public WorkflowChain SubWorkflowChain()
        {
            return workflowChain;
        }

        public void Show()
        {
            if (classicFrameHost != null)
            {
                classicFrameHost.InitialShow();
            }

            // Record the state before changing it; swapping these two lines would make Cleanup
            // always leave the panel expanded.
            messageViewHadBeenOpenBeforeShow = mainFrame.IsBottomPanelExpanded;
            mainFrame.IsBottomPanelExpanded = true;
            var project = projectService.PrimaryProject;

            // In task mode a machine tab strip goes in the top centre, and the model below is
            // bound to MachineWorkflow, so that property must be set before Show.
            if (commissioningAsTask)
            {
                var commissioningTop = new CommissioningMachineTabControl();
                mainFrame.ShowTopCenter(commissioningTop);
            }
            IApplicationSelector applicationSelector = new ApplicationSelector();
            commissioningModel = new GardeNor.Frame.Plugin.ViewModel.Commissioning.CommissioningModel(project, devicesService, onlineService, applicationSelector, projectService, commissioningAsTask);
            if (commissioningAsTask)
                commissioningModel.SetController(MachineWorkflow);
            commissioningSelectionControl = new CommissioningSelectionControl(this, commissioningModel);

            workflowChain = new WorkflowChain();
            // From here on, switching goes through the new sub-chain rather than the chain that
            // was injected.
            chain = workflowChain;

            // Setup receives the two switch methods below as delegates; that is how a device or
            // connection chosen there reaches a parameter screen.
            setupDevices = new CommissioningSetupDevices(commissioningModel, project, onlineService, devicesService, this, SetModelAndSwitchToDeviceParameterScreen, SetModelAndSwitchToNetworkParameterScreen, firmwareLoader);
            workflowChain.Add(setupDevices, mainFrame, AllWorkflows.CommissioningSetupDevices);
            // The lambda reads the chain field when it is called, not when it is created, so it
            // follows any later reassignment of the field.
            deviceParameterSetupScreen = new DeviceParameterSetupScreen(devicesService, projectService, () => chain.SwitchTo(AllWorkflows.CommissioningSetupDevices), systemEngine);
            workflowChain.Add(deviceParameterSetupScreen, mainFrame, AllWorkflows.CommissioningDeviceParameterSetupScreen);
            networkParameterSetupScreen = new NetworkParameterSetupScreen(devicesService, projectService, () => chain.SwitchTo(AllWorkflows.CommissioningSetupDevices), systemEngine);
            workflowChain.Add(networkParameterSetupScreen, mainFrame, AllWorkflows.CommissioningNetworkParameterSetupScreen);

            // Each Show rebuilds the sub-chain and starts on device setup, so a previous parameter
            // screen is never restored.
            chain.SwitchTo(AllWorkflows.CommissioningSetupDevices);
        }

        public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }

        public GardeNor.Frame.Plugin.ViewModel.Commissioning.CommissioningModel GetCommissioningModel()
        {
            return commissioningModel;
        }

        /// <summary>
        /// Does nothing before Show has created the screen. Unlike the device variant, a null image
        /// is passed through unchanged.
        /// </summary>
        public void SetModelAndSwitchToNetworkParameterScreen(IConnectionModel connectionModel, Image img)
        {
            if (networkParameterSetupScreen == null) return;
            networkParameterSetupScreen.SetConfigurationImage(img);
            networkParameterSetupScreen.SetConnectionModel(connectionModel);
            chain.SwitchTo(AllWorkflows.CommissioningNetworkParameterSetupScreen);
        }

        public void SetModelAndSwitchToDeviceParameterScreen(IDeviceModel deviceModel, Image img)
        {
            if (deviceParameterSetupScreen == null) return;
            // When the caller has no image, device setup supplies a screenshot of its current
            // configuration.
            if (img == null) img = setupDevices.CreateScreenshotFromCurrentConfiguration();
            deviceParameterSetupScreen.SetConfigurationImage(img);
            // The image and model are loaded before the switch, so the screen is displayed with
            // the new data already in place.
            deviceParameterSetupScreen.SetDeviceModel(deviceModel);
            chain.SwitchTo(AllWorkflows.CommissioningDeviceParameterSetupScreen);
        }
    }
}
