/*
 * Gathers what an add-device dialog needs for a chosen node. It selects that node in the project's
 * device view, then exposes the node's object, the device catalogue, the version updater and the
 * filter strings built for it. All four stay null when the machine model has no project model or
 * project; the parameterless constructor also leaves them null.
 */
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs
{
  public class NewGUIAddObjectViewModel
  {
    private IMetaObject contextObject;
    private IDeviceCatalogue deviceCatalogue;
    private IUpdateDeviceVersion updateDeviceVersion;
    private string[] filterInterfaceStrings;
    private readonly CanBeBusy canBeBusy = new CanBeBusy();

    public CanBeBusy Busy { get { return this.canBeBusy; } }
    public NewGUIAddObjectViewModel() { }

    public NewGUIAddObjectViewModel(System.Guid contextGuid, IMachineConfigurationModel machineModel)
    { 
      IProjectModel projectModel = machineModel.GetProjectModel;

      if (projectModel != null)
      {
        IProject project = projectModel.Project;
        if (project != null)
        {
          project.SelectNodeInDevicesStructuredView(contextGuid);
          contextObject = project.GetObjectFromGuid(contextGuid);
          deviceCatalogue = project.DeviceCatalog;
          updateDeviceVersion = project.UpdateDeviceVersion;
          // contextObject is passed by ref, so CreateFilterForAddDeviceDialog may replace it, and
          // ContextObject then returns the replaced object.
          filterInterfaceStrings = project.CreateFilterForAddDeviceDialog(ref contextObject);
        }
      }
    }

    public IMetaObject ContextObject { get { return contextObject; } }
    public IDeviceCatalogue DeviceCatalog { get { return deviceCatalogue; } }
    public IUpdateDeviceVersion UpdateDeviceVersion { get { return updateDeviceVersion; } }
    public string[] FilterInterfaceStrings { get { return filterInterfaceStrings; } }
  }
}
