/*
 * Gives the view layer one device model for a project by joining devices from the controller
 * project with custom, non-CoDeSys devices supplied by the layout manager. Most operations forward
 * to IProject. Those that create, look up or remove devices also keep a GUID-keyed dictionary of
 * custom devices in step. Custom devices enter that dictionary only through a read of Devices or
 * the create and add methods, so GUID lookups made before that fall through to the project.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.ViewModel
{
	/// <summary>
	/// A model of the project; content, layout etc
	/// </summary>
    public class ProjectModel: IProjectModel
    {
		/// <summary>
		/// Replaced with a new collection on every read of Devices.
		/// </summary>
		private ObservableCollection<IDeviceModel> deviceModels;
		/// <summary>
		/// Custom devices keyed by ObjectGuid; adding a device whose GUID is already present throws
		/// ArgumentException.
		/// </summary>
		private Dictionary<System.Guid, INonCoDeSysDeviceModel> customNonCoDeSysDevicesRepository = new Dictionary<System.Guid, INonCoDeSysDeviceModel>();
		/// <summary>
		/// Emptied each time the device list is parsed; exposed through NonVisibleBusDevices.
		/// </summary>
		private readonly ObservableCollection<INetworkBus> nonVisibleBusDevices = new ObservableCollection<INetworkBus>();

        private readonly IMachineLayoutManager layout;
        private readonly ICoDeSysService coDeSysService;
        private readonly IProject project;

        public ProjectModel(IProject project, IMachineLayoutManager layout, ICoDeSysService coDeSysService)
		{
            this.project = project;
            this.layout = layout;
			this.coDeSysService = coDeSysService;
		}

        public IProject Project
        {
            get
            {
                return this.project;
            }
        }

        /// <summary>
        /// Each read builds a new collection: parsed project devices first, then non-null custom
        /// devices from the layout, which also replace the dictionary contents. The whole
        /// collection goes to Layout.InitializeDevices before it is returned, so collections from
        /// earlier reads do not see later changes.
        /// </summary>
        public ObservableCollection<IDeviceModel> Devices
        {
            get
            {
				deviceModels = ParseDevicesCollection(project.Devices);
				var NonCoDeSysDevices = Layout.InitializeCustomDevices();
				customNonCoDeSysDevicesRepository.Clear();
					
				foreach (var nonCoDeSysDeviceModel in NonCoDeSysDevices)
				{
					if (nonCoDeSysDeviceModel != null)
					{
						deviceModels.Add(nonCoDeSysDeviceModel);
						customNonCoDeSysDevicesRepository.Add(nonCoDeSysDeviceModel.ObjectGuid, nonCoDeSysDeviceModel);
					}
				}
				
				Layout.InitializeDevices(deviceModels);
				return deviceModels;
            }
        }

        public IList<IConnectionModel> ConnectionModels
        {
            get
            {
                // Fetched again from the layout manager on every access.
                return Layout.DeviceConnections();
            }
        }

        public IDeviceModel GetFielBusDeviceOfConnectionPort(IConnectionPort connectionPort)
        {
            return project.GetPortManagerOfConnectionPort(connectionPort);
        }

        public IMachineLayoutManager Layout
        {
            get
            {
                return this.layout;
            }
        }

        /// <summary>
        /// Custom devices are not part of the controller project, so removing one only drops it
        /// from the lookup and always reports success without touching the project.
        /// </summary>
        public bool Remove(IDeviceModel model)
        {
			if (model is INonCoDeSysDeviceModel)
			{
				customNonCoDeSysDevicesRepository.Remove(model.ObjectGuid);
				return true;
			}
            return project.RemoveDeviceFromProject(model.ObjectGuid);
        }

        /// <summary>
        /// The layout manager creates custom meta devices, which are then registered under their
        /// GUID; the project creates and adds all others.
        /// </summary>
        public IDeviceModel CreateNewDevice(IMetaDevice metaDevice)
        {
			IDeviceModel result;
			if (metaDevice is INonCoDeSysMetaDevice)
			{
				INonCoDeSysDeviceModel customDevice = CreateNewNonCoDeSysDevice(metaDevice as INonCoDeSysMetaDevice);
				customNonCoDeSysDevicesRepository.Add(customDevice.ObjectGuid, customDevice);
				result = customDevice;
				
			}
			else
			{
            	result = project.CreateAndAddNewDeviceObject(metaDevice);
			}
			return result;
        }

        public void PersistMachineModelLayout(List<IMachineConfigurationItem> layoutObjectsCollection, bool allowSetDirty)
        {
            this.layout.PersistMachineLayout(layoutObjectsCollection, allowSetDirty);
        }

        public bool CheckDeviceNameUniqueness(string newDeviceName, IDeviceModel deviceModel)
        {
            // DeviceObjectHelper decides uniqueness against the whole project, identified by its
            // handle.
            bool result =  DeviceObjectHelper.CheckUniqueIdentifier(project.Handle, newDeviceName);
            return result;
        }

        public IConnectionPort GetConnectionPort(System.Guid connectionPortGuid)
        {
            return project.GetConnectionPort(connectionPortGuid);
        }

        /// <summary>
        /// A custom device takes precedence over a project device with the same GUID.
        /// </summary>
        public IDeviceModel GetDeviceModel(System.Guid deviceGUID)
        {
            if (customNonCoDeSysDevicesRepository.ContainsKey(deviceGUID))
            {
                return customNonCoDeSysDevicesRepository[deviceGUID];
            }
            return project.GetDeviceModel(deviceGUID);
        }

        /// <summary>
        /// The GUID of a custom device gives null without asking the project.
        /// </summary>
        public IExpansionModuleDeviceModel GetExpansionModuleDeviceModel(System.Guid expansionModuleGuid)
        {
            if (customNonCoDeSysDevicesRepository.ContainsKey(expansionModuleGuid))
            {
                return null;
            }
            return project.GetExpansionModuleDeviceModel(expansionModuleGuid);
        }

        /// <summary>
        /// The project creates the object. If it is a custom device it is also registered, so later
        /// GetDeviceModel calls find it.
        /// </summary>
        public IDeviceModel AddNewObject(IMetaDevice deviceToAdd, System.Guid contextGuid)
        {
            IDeviceModel newDevice = project.AddNewObject(deviceToAdd, contextGuid);
            if (newDevice != null)
            {
                if (newDevice is INonCoDeSysDeviceModel)
                {
                    customNonCoDeSysDevicesRepository.Add(newDevice.ObjectGuid,
                                                 newDevice as INonCoDeSysDeviceModel);
                }
            }
            return newDevice;
        }

        /// <summary>
        /// Returns Guid.Empty when the dialog yields no device. Otherwise custom devices are
        /// registered as in AddNewObject and the new GUID is returned.
        /// </summary>
        public System.Guid OpenAddObjectDialog(System.Guid objectGuid, string dialogTitle, bool showNewGUIspecificDevices)
        {
            IDeviceModel newDevice = project.OpenAddObjectDialog(objectGuid, dialogTitle, showNewGUIspecificDevices);
                        
            if (newDevice == null)
            {
                return System.Guid.Empty;
            }

            if (newDevice is INonCoDeSysDeviceModel)
            {
                customNonCoDeSysDevicesRepository.Add(newDevice.ObjectGuid, newDevice as INonCoDeSysDeviceModel);
            }
            return newDevice.ObjectGuid; 
        }

        public System.Guid OpenClassicAddObjectDialog(System.Guid objectGuid, string dialogTitle)
        {
            return project.OpenClassicAddObjectDialog(objectGuid, dialogTitle);
        }

        public IList<IConnectionPort> AddExpansionModule(IDeviceModel deviceModel, System.Guid expansionModuleGuid)
        {
            return project.AddExpansionModule(deviceModel, expansionModuleGuid);
        }

        public void RemoveExpansionModule(IDeviceModel parentDeviceModel, IDeviceModel deviceModelToBeRemoved)
        {
            project.RemoveExpansionModule(parentDeviceModel, deviceModelToBeRemoved);
        }

		public void RemoveDeviceFromProject(System.Guid objectGuid)
        {
            project.RemoveDeviceFromProject(objectGuid);
        }
        public void setActiveApplicationInProject(IDeviceApplication application)
        {
            project.setActiveApplication(application);
        }
        
        public void ReInitSingleDeviceModel(IDeviceModel deviceModel)
        {
            project.ReInitDeviceModel(deviceModel);
        }

        public void SelectNodeInDevicesStructuredView(System.Guid objectGuid)
        {
            project.SelectNodeInDevicesStructuredView(objectGuid);
        }

        public void BringVijeoDesignerIntoFront(IDeviceModel hmiDeviceModel)
      {
            project.BringVijeoDesignerIntoFront(hmiDeviceModel);
      }

        public INonCoDeSysDeviceModel CreateNewNonCoDeSysDevice(INonCoDeSysMetaDevice nonCoDeSysMetaDevice)
		{
			return layout.CreateNewNonCoDeSysDevice(nonCoDeSysMetaDevice.Type, nonCoDeSysMetaDevice.CustomName, nonCoDeSysMetaDevice.ObjectGuid);
		}

		public ICoDeSysService CoDeSysService
		{
			get { return coDeSysService; }
		}

		public ObservableCollection<INetworkBus> NonVisibleBusDevices
		{
			get { return nonVisibleBusDevices; }
		}

		/// <summary>
		/// Connection lines are considered only when the device may not sit on them and a list of
		/// connections is given; otherwise the simpler check runs.
		/// </summary>
		public void CheckAndCorrectDeviceModelPosition(IEnumerable<IDeviceModel> devicesList, IDeviceModel deviceModel, bool deviceCanBePlacedOnConnectionLines, IEnumerable<IConnectionModel> connectionModelsList)
		{
			if (deviceCanBePlacedOnConnectionLines || connectionModelsList == null)
			{
				layout.CheckAndCorrectDeviceModelPosition(devicesList, deviceModel);
			}
			else
			{
				layout.CheckAndCorrectDeviceModelPositionIncludingConnectionLines(devicesList, connectionModelsList, deviceModel);
			}

		}

		/// <summary>
		/// Keeps top-level devices except special runtime components. Among nested devices it keeps
		/// only master Modbus managers, network buses, and bus devices that are not port managers.
		/// Devices the project has no model for are skipped.
		/// </summary>
		private ObservableCollection<IDeviceModel> ParseDevicesCollection(IList<IDevice> devices)
		{
			ObservableCollection<IDeviceModel> devicesCollection = new ObservableCollection<IDeviceModel>();
			nonVisibleBusDevices.Clear();
			
			foreach (IDevice device in devices)
			{
				var deviceModel = project.GetDeviceModel(device.ObjectGuid);
				
				if (deviceModel == null)
				{
					continue;
				}

				if (device.ParentGuid == System.Guid.Empty)
				{ //  is not nested into another device
					if (deviceModel.DeviceType == Domain.EnumerationsAndConstants.DeviceTypes.SpecialRuntimeComponent)
					{
						continue;
					}

					devicesCollection.Add(deviceModel);
					continue;
				}

				// Exact type comparison: nested devices of type DeviceModel itself are skipped,
				// while subclasses still go through the checks below.
				if (deviceModel.GetType() != typeof(DeviceModel))
				{
					// The module is parsed only in case it is Modbus master
					// The reason is: 
					// slaves can be nested inside master and not belong to canBus (their bus port is used)
					if (deviceModel is ModbusManagerDeviceModel)
					{
						var modbusMasterDeviceModel = deviceModel as ModbusManagerDeviceModel;
						if (modbusMasterDeviceModel.IsMaster)
						{
							devicesCollection.Add(deviceModel);
						}

					} 
					else if (deviceModel is INetworkBus || (deviceModel is IBusDeviceModel && !(deviceModel is IPortManager)))
					{
						devicesCollection.Add(deviceModel);
					}
				}
				
			}
			return devicesCollection;
		}

		public bool CheckIfObjectCanBeRemoved(IDeviceModel deviceModel)
		{
			return project.CheckIfObjectCanBeRemoved(deviceModel);
		}
		
		public void OpenDefaultEditorInClassicView(System.Guid objectGuidToOpenDefaultEditorFor)
		{
			project.OpenDefaultEditorInClassicView(objectGuidToOpenDefaultEditorFor);
		}
	}
}
