/*
 * Workflow step that shows the machine configuration during commissioning: a selection panel on
 * the left, the configuration view in the center and device information on the right. Show
 * rebuilds every control and view model through initControls, starts the commissioning model's
 * polling with RefreshOnlineState as the callback, and places the controls in the main frame. When
 * commissioning runs as a task, a tab control is also shown at the top center. Cleanup stops the
 * polling. MainFrame must be set before Show, and RefreshOnlineState and
 * CreateScreenshotFromCurrentConfiguration need objects that exist only after Show has run.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.Controls;
using GardeNor.Frame.Plugin.Controls.Configuration;
using GardeNor.Frame.Plugin.Controls.Commissioning;
using GardeNor.Frame.Plugin.Controls.MachineWorkflows;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.Configuration.Routing;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Workflow.Commissioning
{
    public class CommissioningSetupDevices : IWorkflowItem, IWorflowItemCleanup
    {
        private readonly GardeNor.Frame.Plugin.ViewModel.Commissioning.ICommissioningModel commissioningModel;
        private readonly GardeNor.Frame.Plugin.Domain.IProject project;
        private IProjectModel projectModel;
        private readonly IOnlineService onlineService;
        private readonly IDevicesService devicesService;
        private readonly ICommissioningWorkflow controller;
        private readonly Action<IDeviceModel, Image> switchToDeviceParameterWorkflowItem;
        private readonly Action<IConnectionModel, Image> switchToNetworkParameterWorkflowItem;
        private IMainFrame mainFrame;
        private CommissioningSelectionControl commissioningSelectionControl;
        private MachineConfigurationControl machineConfigurationControl;
        private MachineConfigurationModel machineModel;
        private DeviceInformationControl deviceInformationControl;
        private readonly IFirmwareLoader firmwareLoader;
        private CommissioningMachineTabControl commissioningMachineTabControl;

        public CommissioningSetupDevices(
          GardeNor.Frame.Plugin.ViewModel.Commissioning.ICommissioningModel commissioningModel,
          GardeNor.Frame.Plugin.Domain.IProject project,
          IOnlineService onlineService,
          IDevicesService devicesService,
          ICommissioningWorkflow controller,
          Action<IDeviceModel, Image> switchToDeviceParameterWorkflowItem,
          Action<IConnectionModel, Image> switchToNetworkParameterWorkflowItem,
          IFirmwareLoader firmwareLoader)
        {
            this.commissioningModel = commissioningModel;
            this.project = project;
            this.onlineService = onlineService;
            this.devicesService = devicesService;
            this.controller = controller;
            this.switchToDeviceParameterWorkflowItem = switchToDeviceParameterWorkflowItem;
            this.switchToNetworkParameterWorkflowItem = switchToNetworkParameterWorkflowItem;
            this.firmwareLoader = firmwareLoader;
        }

        /// <summary>
        /// Creates fresh view models and controls on every call. The commissioning model is given
        /// SwitchToDeviceParameterWorkflowItem so it can request a device's parameter view by Guid.
        /// </summary>
        private void initControls()
        {
            commissioningSelectionControl = controller.GetCommissioningSelection();

            commissioningModel.SwitchToDeviceParameterWorkflowItem = new Action<Guid>(SwitchToDeviceParameterWorkflowItem);

            projectModel = new GardeNor.Frame.Plugin.ViewModel.ProjectModel(project, new GardeNor.Frame.Plugin.CoDeSys.MachineLayoutManager(project, Pictures.GetLayoutPicture()), new GardeNor.Frame.Plugin.CoDeSys.CoDeSysService(project));

            // The lambda reads the timeout setting, in seconds, each time it is invoked rather
            // than once here.
            var routingManager = new RoutingManager(() => TimeSpan.FromSeconds(GardeNor.Frame.Plugin.Properties.Settings.Default.TimeoutForRouting));

            // The machine view starts read-only and offline; RefreshOnlineState updates it from
            // the commissioning model.
            machineModel = new GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.MachineConfigurationModel(projectModel, onlineService, devicesService, firmwareLoader, routingManager) { IsEditable = false, IsOnlineState = false};
            machineConfigurationControl = new GardeNor.Frame.Plugin.Controls.Configuration.MachineConfigurationControl(machineModel, switchToDeviceParameterWorkflowItem, switchToNetworkParameterWorkflowItem, null);
            machineConfigurationControl.RegisterWith(routingManager);

            var onlineDeviceInformationControl = new OnlineDeviceInformationControl();
            onlineDeviceInformationControl.SetCommissioningModel(commissioningModel);
            deviceInformationControl = new DeviceInformationControl(machineConfigurationControl, onlineDeviceInformationControl);
            // Selection changes from both the control and the machine model go to the same
            // commissioning model handler.
            machineConfigurationControl.DeviceInformationSelectionChanged += commissioningModel.InformationModelSelectionChanged;
            machineModel.DeviceInformationSelectionChanged += commissioningModel.InformationModelSelectionChanged;

            // The tab control exists only in task mode; Show checks the same condition and the
            // null case before displaying it.
            if (controller.IsCommissioningAsTask())
            {
                commissioningMachineTabControl = new CommissioningMachineTabControl();
            }
        }

        /// <summary>
        /// Only stops the polling started in Show; handlers and controls are left as they are.
        /// </summary>
        public void Cleanup()
        {
            commissioningModel.StopPolling();
        }

        public IMainFrame MainFrame
        {
            set { mainFrame = value; }
        }

        public void Show()
        {
            initControls();

           // Polling starts only after initControls, because its callback uses machineModel.
           commissioningModel.StartPolling(RefreshOnlineState);
            commissioningModel.InformationModelSelectionChanged(null, null);
            // Refreshes once straight away, so the view does not wait for the first poll.
            RefreshOnlineState();
            machineConfigurationControl.MachineModel.InitConfigurationModel(false);

            if (commissioningSelectionControl != null) commissioningSelectionControl.SetupDevicesExpander.IsExpanded = true;

            mainFrame.ShowLeft(commissioningSelectionControl);
            mainFrame.ShowCenter(machineConfigurationControl);
            mainFrame.ShowRight(deviceInformationControl);

            if (controller.IsCommissioningAsTask() && commissioningMachineTabControl != null)
            {
                mainFrame.ShowTopCenter(commissioningMachineTabControl);
            }
        }

        public void RefreshOnlineState()
        {
            machineModel.RefreshOnlineState(commissioningModel);
        }

        public Image CreateScreenshotFromCurrentConfiguration()
        {
            return machineConfigurationControl.CreateScreenshotFromCurrentConfiguration();
        }
        
        /// <summary>
        /// Looks the Guid up in the project model. An unknown device is ignored, and the switch is
        /// passed a null image.
        /// </summary>
        public void SwitchToDeviceParameterWorkflowItem(Guid guid)
        {
            var device = projectModel.GetDeviceModel(guid);
            if (device == null) return;

            switchToDeviceParameterWorkflowItem(device, null);
        }
    }
}
