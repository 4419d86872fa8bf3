/*
 * Workflow step for configuring a machine. The constructor wires a device-selection tree, a
 * machine configuration model over the primary project, and a routing manager into three controls,
 * and Show places those controls in the main frame's left, centre and right areas. MainFrame must
 * be set before Show, which re-initialises the configuration model and tries to restore the device
 * that was selected before. The two persist methods forward to the configuration control or to its
 * model.
 */
using System;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Controls.Configuration;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.Configuration.Routing;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.Properties;
using GardeNor.Frame.Plugin.Domain.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Workflow.Configuration {

  public class MachineConfiguration : IWorkflowItem, IWorflowItemCleanup {
    private readonly DeviceSelectionControl deviceSelectionControl;
    private readonly MachineConfigurationControl machineConfigurationControl;
    private readonly DeviceInformationControl deviceInformationControl;

    private IMainFrame mainFrame;

    public MachineConfiguration(IDevicesService devicesService, IProjectService projectService, IOnlineService onlineService, Action<IDeviceModel, Image> switchToDeviceParameterWorkflowItem, Action<IConnectionModel, Image> switchToNetworkParameterWorkflowItem, Action switchToProgrammingWorkflow, IFirmwareLoader firmwareLoader, IMainWindow mainWindow) {
      DeviceSelectionTreeModel deviceSelectionTreeViewModel = new DeviceSelectionTreeModel(devicesService);
      DevicesSelectionModel deviceModel = new DevicesSelectionModel(deviceSelectionTreeViewModel);

      // The primary project is read once, at construction, and the same instance goes to the
      // project model, the layout manager and the CoDeSys service.
      IProject project = projectService.PrimaryProject;
      IProjectModel projectModel = new ProjectModel(project, new  MachineLayoutManager(project, Pictures.GetLayoutPicture()), new CoDeSysService(project));

      // The timeout is a delegate, so Settings.Default.TimeoutForRouting is read when the manager
      // invokes it, not now. For example, a setting of 5 gives a 5-second timeout.
      RoutingManager routingManager = new RoutingManager(() => TimeSpan.FromSeconds(Settings.Default.TimeoutForRouting));

      MachineConfigurationModel machineModel = new MachineConfigurationModel (projectModel, onlineService, devicesService, firmwareLoader, mainWindow, routingManager);
      deviceSelectionControl = new DeviceSelectionControl(deviceModel);
      machineConfigurationControl = new MachineConfigurationControl(machineModel, switchToDeviceParameterWorkflowItem, switchToNetworkParameterWorkflowItem, switchToProgrammingWorkflow);
      // Registers the control with the same routing manager that the model received.
      machineConfigurationControl.RegisterWith(routingManager);

      deviceInformationControl = new DeviceInformationControl(machineConfigurationControl, deviceSelectionControl);
    }

    public void Show() {
      // The selection is captured before InitConfigurationModel runs, so that it can be reselected
      // by ObjectGuid afterwards. Nothing is reselected when no device was selected.
      IDeviceModel selectedDeviceModel = machineConfigurationControl.MachineModel.SelectedDeviceModel;
      machineConfigurationControl.MachineModel.InitConfigurationModel (true);
      deviceInformationControl.CleanUpInformation ();
      if (selectedDeviceModel != null)
        machineConfigurationControl.MachineModel.TryToSelectDevice (selectedDeviceModel.ObjectGuid);

      // mainFrame is only assigned through the MainFrame setter, so it must be set before Show.
      this.mainFrame.ShowLeft(deviceSelectionControl);
      this.mainFrame.ShowCenter(machineConfigurationControl);
      this.mainFrame.ShowRight(deviceInformationControl);
    }

    public IMainFrame MainFrame {
      set { mainFrame = value;
      }
    }

    public  void PersistLayoutImageInProject(Boolean allowSetDirty) {
      if (machineConfigurationControl != null)
        machineConfigurationControl.PersistLayoutImageInProject(allowSetDirty);
    }

    /// <summary>
    /// Saves the layout through the model, whereas PersistLayoutImageInProject goes through the
    /// control; allowSetDirty is passed on unchanged.
    /// </summary>
    public void PersistMachineLayout(Boolean allowSetDirty) {
      if (machineConfigurationControl != null) {
        machineConfigurationControl.MachineModel.PersistMachineLayout(allowSetDirty);
      }
    }

    /// <summary>
    /// Empty: no control is released when this workflow item is cleaned up.
    /// </summary>
    public void Cleanup() {
    }
  }
}
