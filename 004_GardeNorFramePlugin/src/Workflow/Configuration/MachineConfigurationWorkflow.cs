/*
 * Runs the machine configuration workflow. Show builds a WorkflowChain of three screens (machine
 * configuration, device parameter setup, network parameter setup) in the assigned main frame and
 * starts on the configuration screen. The configuration screen opens a parameter screen through a
 * callback that hands over a model and an image and persists the layout first, and both parameter
 * screens switch back to the configuration screen. The layout is also persisted when the project
 * is about to be saved and once more in Cleanup, which unhooks that handler, cleans up the chain
 * and disposes the network screen. MainFrame has to be set before Show, since each screen is added
 * to the chain with it.
 */
using System;
using System.Windows.Controls;

using ValidationResult = System.Windows.Controls.ValidationResult;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.Controls;
using System.Windows;
using _3S.CoDeSys;
using log4net;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;

namespace GardeNor.Frame.Plugin.Workflow.Configuration
{
    public class MachineConfigurationWorkflow : IWorkflowItem, IWorflowItemCleanup
    {
        private readonly IDevicesService devicesService;
        private readonly IProjectService projectService;
        private readonly IOnlineService onlineService;
        private readonly Action switchToProgrammingWorkflow;
        private readonly IFirmwareLoader firmwareLoader;
        private readonly IMainWindow mainWindow;
        private readonly ISystemEngine systemEngine;

        /// <summary>
        /// Stores all workflow item. Controls switching between screens.
        /// </summary>
        private WorkflowChain chain;
        /// <summary>
        /// Assigned only through the MainFrame setter and read in Show when each screen is added to
        /// the chain.
        /// </summary>
        private IMainFrame mainFrame;
        private DeviceParameterSetupScreen deviceParameterSetupScreen;
        private NetworkParameterSetupScreen networkParameterSetupScreen;
        private MachineConfiguration machineConfiguration;

        public MachineConfigurationWorkflow(IDevicesService devicesService, IProjectService projectService, IOnlineService onlineService, Action switchToProgrammingWorkflow, 
                                            IFirmwareLoader firmwareLoader, IMainWindow mainWindow, ISystemEngine systemEngine)
        {
            this.devicesService = devicesService;
            this.projectService = projectService;
            this.onlineService = onlineService;
            this.switchToProgrammingWorkflow = switchToProgrammingWorkflow;
            this.firmwareLoader = firmwareLoader;
            this.mainWindow = mainWindow;
            this.systemEngine = systemEngine;
        }

        public void Show()
        {
            //register on the projects BeforeSaving event so that we can persist the machine layout when the project is being saved
            projectService.BeforeSavingProject += PersistMachineLayoutAllowSetDirty;
            // Each Show creates a new chain and new screens, replacing those in the fields.
            chain = new WorkflowChain();
            machineConfiguration = new MachineConfiguration(devicesService, projectService, onlineService, SetModelAndSwitchToDeviceParameterScreen, 
                                                            SetModelAndSwitchToNetworkParameterScreen, switchToProgrammingWorkflow, firmwareLoader, mainWindow);
            chain.Add(machineConfiguration, mainFrame, AllWorkflows.MachineConfiguration);

            // The back callback reads the chain field when invoked, so it switches within
            // whichever chain is current at that time.
            deviceParameterSetupScreen = new DeviceParameterSetupScreen(devicesService, projectService, () => chain.SwitchTo(AllWorkflows.MachineConfiguration), systemEngine);
            chain.Add(deviceParameterSetupScreen, mainFrame, AllWorkflows.DeviceParameterSetupScreen);

            networkParameterSetupScreen = new NetworkParameterSetupScreen(devicesService, projectService, () => chain.SwitchTo(AllWorkflows.MachineConfiguration), systemEngine);
            chain.Add(networkParameterSetupScreen, mainFrame, AllWorkflows.NetworkParameterSetupScreen);

            chain.SwitchTo(AllWorkflows.MachineConfiguration);
        }

        private void SetModelAndSwitchToNetworkParameterScreen(Domain.Configuration.IConnectionModel connectionModel, Image img)
        {
            // Image and model are handed over before switching, so the screen already has its data
            // when shown.
            networkParameterSetupScreen.SetConfigurationImage(img);
            networkParameterSetupScreen.SetConnectionModel(connectionModel);

            if (machineConfiguration != null)
                machineConfiguration.PersistMachineLayout(false);

            chain.SwitchTo(AllWorkflows.NetworkParameterSetupScreen);
        }

        public void SetModelAndSwitchToDeviceParameterScreen(IDeviceModel deviceModel, Image img)
        {
            deviceParameterSetupScreen.SetConfigurationImage(img);
            deviceParameterSetupScreen.SetDeviceModel(deviceModel);

            if (machineConfiguration != null)
                machineConfiguration.PersistMachineLayout(false);

            chain.SwitchTo(AllWorkflows.DeviceParameterSetupScreen);
        }

       /// <summary>
       /// Write-only; the value is used only by a later Show.
       /// </summary>
       public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }

        public void Cleanup()
        {
            //unregister
            projectService.BeforeSavingProject -= PersistMachineLayoutAllowSetDirty;
            //persist
            PersistMachineLayout(false);

            // Chain and screens are null if Show never ran; only the network screen is disposed
            // here.
            if (chain != null)
                chain.CleanUp();

            //dispose network parameters panel
            if(networkParameterSetupScreen != null)
                networkParameterSetupScreen.Dispose();
        }

        /// <summary>
        /// if the project is saved, the machine layout is persisted
        /// </summary>
        private void PersistMachineLayoutAllowSetDirty()
        {
            PersistMachineLayout(true);
        }

        private void PersistMachineLayout(bool allowSetDirty)
        {
            // Does nothing before Show; the layout image is persisted before the layout itself.
            if (machineConfiguration != null)
            {
                machineConfiguration.PersistLayoutImageInProject(allowSetDirty);
                machineConfiguration.PersistMachineLayout(allowSetDirty);
            }
        }
    }
}
