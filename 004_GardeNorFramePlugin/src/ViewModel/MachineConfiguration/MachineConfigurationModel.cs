using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.Configuration.Routing;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
	/// <summary>
	/// View model of the machine configuration canvas. It holds the devices and connections drawn
	/// on the canvas, keeps them in step with the project model and its stored layout, and checks
	/// the buses for address and baud rate conflicts. WPF drawing types are used only by
	/// PersistMachineLayoutImage.
	/// </summary>
	public class MachineConfigurationModel : IMachineConfigurationModel, INotifyPropertyChanged
	{
		#region fields

		private readonly IProjectModel projectModel;
		private readonly IOnlineService onlineService;
		private readonly IDevicesService devicesService;
		private readonly IFirmwareLoader firmwareLoader;
		private readonly IMainWindow mainWindow;
		private readonly IRoutingManager routingManager;

		private readonly ObservableCollection<IMachineConfigurationItem> genericItemsCollection = new ObservableCollection<IMachineConfigurationItem>();

		/// <summary>
		/// Expander state of each device before the first collapse or expand of all, so Restore can
		/// bring it back.
		/// </summary>
		private readonly Dictionary<Guid, bool> savedExpansionModulesExpandedState = new Dictionary<Guid, bool>();

		private bool isEditable = true;
		private bool isOnlineState;
		private bool centerOrigin;
		private IDeviceModel selectedDeviceModel;

		#endregion

		#region constructors

		public MachineConfigurationModel(IProjectModel projectModel, IOnlineService onlineService, IDevicesService devicesService, IFirmwareLoader firmwareLoader, IMainWindow mainWindow, IRoutingManager routingManager)
		{
			this.projectModel = projectModel;
			this.onlineService = onlineService;
			this.devicesService = devicesService;
			this.firmwareLoader = firmwareLoader;
			this.mainWindow = mainWindow;
			this.routingManager = routingManager;
		}

		/// <summary>
		/// Without a main window, nothing is brought to the front after a firmware update.
		/// </summary>
		public MachineConfigurationModel(IProjectModel projectModel, IOnlineService onlineService, IDevicesService devicesService, IFirmwareLoader firmwareLoader, IRoutingManager routingManager)
			: this(projectModel, onlineService, devicesService, firmwareLoader, null, routingManager)
		{
		}

		#endregion

		#region events

		public event EventHandler<InformationEventArgs> DeviceInformationSelectionChanged;

		public event PropertyChangedEventHandler PropertyChanged;

		private void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		#endregion

		#region properties

		public IProjectModel GetProjectModel
		{
			get { return projectModel; }
		}

		public ObservableCollection<IMachineConfigurationItem> GenericItemsCollection
		{
			get { return genericItemsCollection; }
		}

		public bool IsEditable
		{
			get { return isEditable; }
			set
			{
				isEditable = value;
				NotifyPropertyChanged("IsEditable");
			}
		}

		public bool IsOnlineState
		{
			get { return isOnlineState; }
			set
			{
				isOnlineState = value;
				NotifyPropertyChanged("IsOnlineState");
			}
		}

		/// <summary>
		/// Set by InitConfigurationModel: whether the view brings the layout origin back into view.
		/// </summary>
		public bool CenterOrigin
		{
			get { return centerOrigin; }
			private set
			{
				centerOrigin = value;
				NotifyPropertyChanged("CenterOrigin");
			}
		}

		public IOnlineService GetOnlineService
		{
			get { return onlineService; }
		}

		public bool IsMachineConfigurationEmpty
		{
			get { return !Devices.Any(); }
		}

		public IDeviceModel SelectedDeviceModel
		{
			get { return selectedDeviceModel; }
		}

		private IEnumerable<IDeviceModel> Devices
		{
			get { return genericItemsCollection.OfType<IDeviceModel>(); }
		}

		private IEnumerable<IConnectionModel> Connections
		{
			get { return genericItemsCollection.OfType<IConnectionModel>(); }
		}

		private IEnumerable<INetworkBus> NetworkBuses
		{
			get { return Devices.OfType<INetworkBus>().Concat(projectModel.NonVisibleBusDevices).Distinct(); }
		}

		#endregion

		#region layout

		public void InitConfigurationModel(bool centerOrigin)
		{
			routingManager.DeRegisterAll();
			genericItemsCollection.Clear();
			savedExpansionModulesExpandedState.Clear();
			selectedDeviceModel = null;

			// The devices are read first: reading them hands them to the layout, which the stored
			// connections are then rebuilt from.
			foreach (IDeviceModel deviceModel in projectModel.Devices)
			{
				AddDeviceItem(deviceModel);
			}
			foreach (IConnectionModel connectionModel in projectModel.ConnectionModels)
			{
				AddConnectionItem(connectionModel);
			}
			foreach (INetworkBus networkBus in Devices.OfType<INetworkBus>().ToList())
			{
				JoinNetworkBus(networkBus);
			}

			DoAllConsistencyChecks();
			CenterOrigin = centerOrigin;
		}

		/// <summary>
		/// Nothing is stored while a bus is blocked, as a half made connection would not load again.
		/// </summary>
		public void PersistMachineLayout(bool allowSetDirty)
		{
			if (NetworkBuses.Any(bus => bus.IsBusBlocked))
			{
				return;
			}
			projectModel.PersistMachineModelLayout(genericItemsCollection.ToList(), allowSetDirty);
		}

		/// <summary>
		/// An empty configuration removes the stored image.
		/// </summary>
		public void PersistMachineLayoutImage(Canvas controlToRender, bool allowSetDirty)
		{
			if (controlToRender == null || IsMachineConfigurationEmpty || controlToRender.ActualWidth < 1 || controlToRender.ActualHeight < 1)
			{
				projectModel.Layout.PersistLayoutPicture(null, allowSetDirty);
				return;
			}

			var bitmap = new System.Windows.Media.Imaging.RenderTargetBitmap((int)Math.Ceiling(controlToRender.ActualWidth), (int)Math.Ceiling(controlToRender.ActualHeight), 96, 96, System.Windows.Media.PixelFormats.Pbgra32);
			bitmap.Render(controlToRender);
			var encoder = new System.Windows.Media.Imaging.PngBitmapEncoder();
			encoder.Frames.Add(System.Windows.Media.Imaging.BitmapFrame.Create(bitmap));
			using (var stream = new MemoryStream())
			{
				encoder.Save(stream);
				stream.Position = 0;
				projectModel.Layout.PersistLayoutPicture(stream, allowSetDirty);
			}
		}

		public void CheckAndCorrectDeviceModelPosition(IDeviceModel deviceModelToCheck)
		{
			CheckAndCorrectDeviceModelPosition(deviceModelToCheck, true);
		}

		private void CheckAndCorrectDeviceModelPosition(IDeviceModel deviceModelToCheck, bool deviceCanBePlacedOnConnectionLines)
		{
			projectModel.CheckAndCorrectDeviceModelPosition(Devices.ToList(), deviceModelToCheck, deviceCanBePlacedOnConnectionLines, Connections.ToList());
		}

		public void Route(IEnumerable<IConnectionModel> connectionModels)
		{
			routingManager.Route(connectionModels);
		}

		public void CollapseAllExpansionModules()
		{
			SetAllExpansionModulesExpanded(false);
		}

		public void ExpandAllExpansionModules()
		{
			SetAllExpansionModulesExpanded(true);
		}

		public void RestoreAllExpansionModules()
		{
			foreach (IDeviceModel deviceModel in Devices.ToList())
			{
				RestoreDeviceModelExpansionModulesExpandedState(deviceModel);
			}
			savedExpansionModulesExpandedState.Clear();
		}

		public void RestoreDeviceModelExpansionModulesExpandedState(IDeviceModel deviceModel)
		{
			bool expanded;
			if (savedExpansionModulesExpandedState.TryGetValue(deviceModel.ObjectGuid, out expanded))
			{
				deviceModel.ExpansionModulesExpanderExpanded = expanded;
			}
		}

		private void SetAllExpansionModulesExpanded(bool expanded)
		{
			foreach (IDeviceModel deviceModel in Devices)
			{
				if (!savedExpansionModulesExpandedState.ContainsKey(deviceModel.ObjectGuid))
				{
					savedExpansionModulesExpandedState.Add(deviceModel.ObjectGuid, deviceModel.ExpansionModulesExpanderExpanded);
				}
				deviceModel.ExpansionModulesExpanderExpanded = expanded;
			}
		}

		#endregion

		#region devices

		public IDeviceModel AddDeviceToProject(IDeviceInformation metaDevice, Point position)
		{
			IMetaDevice deviceToAdd = metaDevice as IMetaDevice;
			IDeviceModel deviceModel = deviceToAdd == null ? null : projectModel.CreateNewDevice(deviceToAdd);
			if (deviceModel != null)
			{
				AddExistingDeviceModelToConfiguration(deviceModel, position, false);
				PersistMachineLayout(true);
			}
			return deviceModel;
		}

		public void AddExistingDeviceModelToConfiguration(IDeviceModel deviceModel, Point position, bool deviceModelCanBePlacedOnConnectionLines)
		{
			deviceModel.Position = position;
			AddDeviceItem(deviceModel);
			CheckAndCorrectDeviceModelPosition(deviceModel, deviceModelCanBePlacedOnConnectionLines);
		}

		/// <summary>
		/// The device added under parentDevice is placed below it; the caller joins it up.
		/// </summary>
		public IDeviceModel AddExistingDeviceModelToConfiguration(IDeviceModel parentDevice, Guid addedDeviceGUID)
		{
			IDeviceModel addedDeviceModel = projectModel.GetDeviceModel(addedDeviceGUID);
			if (addedDeviceModel != null)
			{
				// A port manager that is not drawn stands for the device it sits under.
				IDeviceModel drawnParent = Devices.FirstOrDefault(device => device.ObjectGuid == parentDevice.ObjectGuid)
					?? Devices.FirstOrDefault(device => device.ObjectGuid == parentDevice.ParentObjectGuid) ?? parentDevice;
				AddExistingDeviceModelToConfiguration(addedDeviceModel, BelowOf(drawnParent), false);
				PersistMachineLayout(true);
			}
			return addedDeviceModel;
		}

		public void AddExistingDeviceModelToNetworkBusAndConfiguration(INetworkBus networkBus, Guid addedDeviceGUID, bool deviceCanBePlacedOnConnectionLines)
		{
			IBusDeviceModel busDeviceModel = projectModel.GetDeviceModel(addedDeviceGUID) as IBusDeviceModel;
			if (busDeviceModel == null)
			{
				return;
			}

			IConnectionModel connectionModel = networkBus.AddObjectToBus(busDeviceModel);
			AddExistingDeviceModelToConfiguration(busDeviceModel, BelowOf(networkBus), deviceCanBePlacedOnConnectionLines);
			AddConnectionItem(connectionModel);
			TryToAssignValidAddressToBusDevice(networkBus, busDeviceModel);
			PersistMachineLayout(true);
		}

		/// <summary>
		/// The bus is drawn above or below the port it is attached to and joined to it; bus devices
		/// already on the canvas are joined to the bus.
		/// </summary>
		public void AddNetworkBusObject(INetworkBus networkBus, IConnectionPort connectorPosition, bool isBottomConnector)
		{
			double offset = isBottomConnector ? 60 : -60 - networkBus.Height;
			AddExistingDeviceModelToConfiguration(networkBus, new Point(connectorPosition.Position.X, connectorPosition.Position.Y + offset), false);
			AddConnectionItem(new ConnectionModel(connectorPosition, networkBus.ConnectionPortToDevice));
			JoinNetworkBus(networkBus);
			DoAllNetworkBusConsistencyChecks(networkBus);
			PersistMachineLayout(true);
		}

		public void AddExpansionModule(IDeviceModel contextDeviceModel, IDeviceModel addedDeviceModel)
		{
			projectModel.AddExpansionModule(contextDeviceModel, addedDeviceModel.ObjectGuid);
			CheckAndCorrectDeviceModelPosition(contextDeviceModel);
			PersistMachineLayout(true);
		}

		/// <summary>
		/// Expansion modules go under the HMI expansion bus connector or the M258 expansion module
		/// manager where the device has one, else under the device itself.
		/// </summary>
		public Guid GetContextGuidForAddExpansionModule(IDeviceModel deviceModel)
		{
			IHMIDeviceModel hmiDeviceModel = deviceModel as IHMIDeviceModel;
			if (hmiDeviceModel != null && hmiDeviceModel.ExpansionBusConnectorGuid != Guid.Empty)
			{
				return hmiDeviceModel.ExpansionBusConnectorGuid;
			}
			return deviceModel.M258_ExpansionModules_Manager_Guid != Guid.Empty ? deviceModel.M258_ExpansionModules_Manager_Guid : deviceModel.ObjectGuid;
		}

		/// <summary>
		/// The device leaves the project and the canvas with its connections and the devices under
		/// it; a bus device leaves its buses, an expansion module its base device.
		/// </summary>
		public bool RemoveDeviceModelFromProject(IDeviceModel deviceModel)
		{
			if (deviceModel == null || deviceModel is INonDeletableDevice || !projectModel.CheckIfObjectCanBeRemoved(deviceModel) || !projectModel.Remove(deviceModel))
			{
				return false;
			}

			IBusDeviceModel busDeviceModel = deviceModel as IBusDeviceModel;
			foreach (INetworkBus networkBus in NetworkBuses.Where(bus => busDeviceModel != null && bus.ConnectedObjectsGuids.Contains(deviceModel.ObjectGuid)).ToList())
			{
				networkBus.RemoveObjectFromBus(busDeviceModel);
			}
			IExpansionModuleDeviceModel expansionModule = deviceModel as IExpansionModuleDeviceModel;
			IDeviceModel baseDevice = expansionModule == null ? null : Devices.FirstOrDefault(device => device.ObjectGuid == expansionModule.GuidOfDeviceThisIsAnExpansionTo);
			if (baseDevice != null)
			{
				projectModel.RemoveExpansionModule(baseDevice, expansionModule);
			}

			RemoveFromConfiguration(deviceModel);
			PersistMachineLayout(true);
			DoAllConsistencyChecks();
			return true;
		}

		public bool CheckAndChangeDeviceName(string newDeviceName, IDeviceModel selectedDeviceModel)
		{
			if (!selectedDeviceModel.CheckNameIsValid(newDeviceName) || !projectModel.CheckDeviceNameUniqueness(newDeviceName, selectedDeviceModel))
			{
				return false;
			}
			selectedDeviceModel.CustomName = newDeviceName;
			return true;
		}

		public IDeviceModel AddNewObject(IMetaDevice deviceToAdd, Guid contextGuid)
		{
			return projectModel.AddNewObject(deviceToAdd, contextGuid);
		}

		public Guid OpenAddObjectDialog(Guid objectGuid, string dialogTitle, bool showNewGUIspecificDevices)
		{
			return projectModel.OpenAddObjectDialog(objectGuid, dialogTitle, showNewGUIspecificDevices);
		}

		public Guid OpenClassicAddObjectDialog(Guid objectGuid, string dialogTitle)
		{
			return projectModel.OpenClassicAddObjectDialog(objectGuid, dialogTitle);
		}

		public void ReinitSingleDeviceModel(IDeviceModel deviceModel)
		{
			projectModel.ReInitSingleDeviceModel(deviceModel);
		}

		public void SelectNodeInDevicesStructuredView(Guid objectGuid)
		{
			projectModel.SelectNodeInDevicesStructuredView(objectGuid);
		}

		public void BringVijeoDesignerIntoFront(IDeviceModel hmiDeviceModel)
		{
			projectModel.BringVijeoDesignerIntoFront(hmiDeviceModel);
		}

		public void OpenDefaultEditorInClassicView(Guid objectGuidToOpenDefaultEditorFor)
		{
			projectModel.OpenDefaultEditorInClassicView(objectGuidToOpenDefaultEditorFor);
		}

		/// <summary>
		/// Each device on the canvas marks the given application active if it holds it, else none.
		/// </summary>
		public void SetActiveApplicationInProject(IDeviceApplication application)
		{
			projectModel.setActiveApplicationInProject(application);
			foreach (IDeviceModel deviceModel in Devices)
			{
				if (deviceModel.DeviceApplications.Contains(application))
				{
					deviceModel.SetApplicationAsActive(application);
				}
				else
				{
					deviceModel.SetApplicationsAsInactive();
				}
			}
		}

		public void UpdateFirmware(IDeviceModel deviceModel)
		{
			if (firmwareLoader.CanUpdateFirmware(deviceModel.ObjectGuid))
			{
				firmwareLoader.UpdateFirmware(deviceModel.ObjectGuid);
				BringMainWindowToFront();
			}
		}

		public void UpdateFirmware(IFirmwareLoaderIdentification firmwareLoaderIdentification)
		{
			firmwareLoader.UpdateFirmware(firmwareLoaderIdentification);
			BringMainWindowToFront();
		}

		/// <summary>
		/// Gives each device on the canvas, and its expansion modules, the online state the
		/// commissioning model reports for it.
		/// </summary>
		public void RefreshOnlineState(ICommissioningModel commissioningModel)
		{
			foreach (IDeviceModel deviceModel in Devices)
			{
				deviceModel.OnlineState = commissioningModel.GetDeviceOnlineState(deviceModel.ObjectGuid);
				foreach (IExpansionModuleDeviceModel expansionModule in deviceModel.ExpansionModuleDevices)
				{
					expansionModule.OnlineState = commissioningModel.GetDeviceOnlineState(expansionModule.ObjectGuid);
				}
			}
			IsOnlineState = true;
		}

		private void BringMainWindowToFront()
		{
			if (mainWindow != null)
			{
				mainWindow.BringToFrontAgain();
			}
		}

		private static Point BelowOf(IDeviceModel deviceModel)
		{
			return new Point(deviceModel.Position.X, deviceModel.Position.Y + deviceModel.Height + 60);
		}

		/// <summary>
		/// Its connections go first, then the device and the devices under it.
		/// </summary>
		private void RemoveFromConfiguration(IDeviceModel deviceModel)
		{
			foreach (IConnectionModel connectionModel in ConnectionsOf(deviceModel).ToList())
			{
				RemoveConnectionAndReleaseBusPorts(connectionModel);
			}
			genericItemsCollection.Remove(deviceModel);
			foreach (IDeviceModel childDeviceModel in Devices.Where(device => device.ParentObjectGuid == deviceModel.ObjectGuid).ToList())
			{
				RemoveFromConfiguration(childDeviceModel);
			}
			if (selectedDeviceModel != null && !genericItemsCollection.Contains(selectedDeviceModel))
			{
				UnselectSelectedDeviceModel();
			}
		}

		private void AddDeviceItem(IDeviceModel deviceModel)
		{
			if (genericItemsCollection.Contains(deviceModel))
			{
				return;
			}
			deviceModel.IsRemoveEnabled = IsEditable && !(deviceModel is INonDeletableDevice);
			deviceModel.IsFirmwareLoaderDefined = firmwareLoader != null && firmwareLoader.CanUpdateFirmware(deviceModel.ObjectGuid);
			genericItemsCollection.Add(deviceModel);
		}

		#endregion

		#region selection

		public void SelectDeviceModelAndUpdateInformationView(IDeviceModel deviceModel)
		{
			selectedDeviceModel = deviceModel;
			INetworkBus networkBus = deviceModel as INetworkBus;
			object informationModel = networkBus != null ? (object)new NetworkBusInformationModel(networkBus, this) : new DeviceInformationModel(deviceModel);
			OnDeviceInformationSelectionChanged(informationModel);
		}

		public void UnselectSelectedDeviceModel()
		{
			selectedDeviceModel = null;
			OnDeviceInformationSelectionChanged(null);
		}

		public void TryToSelectDevice(Guid deviceGuid)
		{
			IDeviceModel deviceModel = Devices.FirstOrDefault(device => device.ObjectGuid == deviceGuid);
			if (deviceModel != null)
			{
				SelectDeviceModelAndUpdateInformationView(deviceModel);
			}
		}

		private void OnDeviceInformationSelectionChanged(object informationModel)
		{
			NotifyPropertyChanged("SelectedDeviceModel");
			if (DeviceInformationSelectionChanged != null)
			{
				DeviceInformationSelectionChanged(this, new InformationEventArgs { InformationModel = informationModel });
			}
		}

		#endregion

		#region connections

		public void AddConnectionModel(IConnectionModel connectionModel)
		{
			AddConnectionItem(connectionModel);
			PersistMachineLayout(true);
		}

		public void RemoveConnectionModel(IConnectionPort connectionPort)
		{
			foreach (IConnectionModel connectionModel in Connections.Where(connection => connection.StartConnectionPort == connectionPort || connection.EndConnectionPort == connectionPort).ToList())
			{
				RemoveConnectionModelAndPossibleBusDeviceAndVirtualBusPortsFromConfiguration(connectionModel);
			}
		}

		/// <summary>
		/// Where one end is a bus's port to a connected device, the bus lets go of that device and
		/// its port; a device that only lives on that bus leaves the project too.
		/// </summary>
		public void RemoveConnectionModelAndPossibleBusDeviceAndVirtualBusPortsFromConfiguration(IConnectionModel connectionModel)
		{
			foreach (KeyValuePair<INetworkBus, Guid> released in RemoveConnectionAndReleaseBusPorts(connectionModel))
			{
				IDeviceModel busDevice = Devices.FirstOrDefault(device => device.ObjectGuid == released.Value);
				if (busDevice != null && busDevice.ParentObjectGuid == released.Key.ObjectGuid && projectModel.Remove(busDevice))
				{
					RemoveFromConfiguration(busDevice);
				}
			}
			PersistMachineLayout(true);
		}

		/// <summary>
		/// The bus keeps its devices; only the lines between them and the bus go.
		/// </summary>
		public void RemoveAllBusConnectionModels(INetworkBus networkBus)
		{
			foreach (IConnectionModel connectionModel in BusConnections(networkBus).ToList())
			{
				RemoveConnectionItem(connectionModel);
			}
			PersistMachineLayout(true);
		}

		/// <summary>
		/// A null device is returned for an end whose port belongs to no device on the canvas.
		/// </summary>
		public void GetStartAndEndDeviceOfConnectionModel(IConnectionModel connectionModel, out IDeviceModel startDevice, out IDeviceModel endDevice)
		{
			startDevice = DeviceOfPort(connectionModel.StartConnectionPort);
			endDevice = DeviceOfPort(connectionModel.EndConnectionPort);
		}

		/// <summary>
		/// The port of the device that the bus is attached to, or the bus's own port to its device
		/// while it is not attached.
		/// </summary>
		public IConnectionPort GetNetworkBusConnectionPort(INetworkBus networkBus)
		{
			IConnectionPort busPort = networkBus.ConnectionPortToDevice;
			return Connections.Where(connection => connection.StartConnectionPort == busPort || connection.EndConnectionPort == busPort)
				.Select(connection => connection.StartConnectionPort == busPort ? connection.EndConnectionPort : connection.StartConnectionPort)
				.FirstOrDefault() ?? busPort;
		}

		/// <summary>
		/// The port at the far end of the line between the bus and the bus device: the connector of
		/// the base device that the bus device hangs under.
		/// </summary>
		public IConnectionPort GetBaseDeviceConnectorBusDeviceIsChildOf(IBusDeviceModel busDeviceModel, INetworkBus networkBus)
		{
			foreach (IConnectionModel connectionModel in BusConnections(networkBus))
			{
				bool busAtStart = networkBus.VirtualConnectionPorts.Contains(connectionModel.StartConnectionPort);
				IConnectionPort busPort = busAtStart ? connectionModel.StartConnectionPort : connectionModel.EndConnectionPort;
				Guid connectedDeviceGuid;
				if (TryGetConnectedDeviceGuid(busPort, out connectedDeviceGuid) && connectedDeviceGuid == busDeviceModel.ObjectGuid)
				{
					return busAtStart ? connectionModel.EndConnectionPort : connectionModel.StartConnectionPort;
				}
			}
			return busDeviceModel.VirtualConnectionPort;
		}

		/// <summary>
		/// Joins the bus to the port of the device that it manages, and its devices on the canvas
		/// to the bus, wherever the stored layout had no line for them.
		/// </summary>
		private void JoinNetworkBus(INetworkBus networkBus)
		{
			IConnectionPort busPort = networkBus.ConnectionPortToDevice;
			if (busPort != null && !busPort.IsAlreadyConnected)
			{
				IConnectionPort devicePort = Devices.SelectMany(device => device.ConnectionPorts).FirstOrDefault(port =>
					!port.IsAlreadyConnected && port.AllPortManagers().Any(manager => manager != null && manager.ObjectGuid == networkBus.ObjectGuid));
				if (devicePort != null)
				{
					AddConnectionItem(new ConnectionModel(devicePort, busPort));
				}
			}
			foreach (IBusDeviceModel busDeviceModel in GetConnectedBusObjects(networkBus).Where(device =>
				genericItemsCollection.Contains(device) && device.VirtualConnectionPort != null && !device.VirtualConnectionPort.IsAlreadyConnected))
			{
				AddConnectionItem(networkBus.CreateConnectionBetweenBusAndDeviceModel(busDeviceModel));
			}
		}

		/// <summary>
		/// Where an end is a bus's port to a connected device, the bus lets go of that device and
		/// port; the buses and devices let go are returned.
		/// </summary>
		private List<KeyValuePair<INetworkBus, Guid>> RemoveConnectionAndReleaseBusPorts(IConnectionModel connectionModel)
		{
			RemoveConnectionItem(connectionModel);
			var released = new List<KeyValuePair<INetworkBus, Guid>>();
			foreach (IConnectionPort port in new[] { connectionModel.StartConnectionPort, connectionModel.EndConnectionPort })
			{
				INetworkBus networkBus = NetworkBuses.FirstOrDefault(bus => bus.VirtualConnectionPorts.Contains(port) && port != bus.ConnectionPortToDevice);
				Guid connectedDeviceGuid;
				if (networkBus != null && TryGetConnectedDeviceGuid(port, out connectedDeviceGuid))
				{
					networkBus.RemoveConnectedDeviceModelFromBus(connectedDeviceGuid, port);
					released.Add(new KeyValuePair<INetworkBus, Guid>(networkBus, connectedDeviceGuid));
				}
			}
			return released;
		}

		private void AddConnectionItem(IConnectionModel connectionModel)
		{
			if (connectionModel == null || genericItemsCollection.Contains(connectionModel))
			{
				return;
			}
			connectionModel.StartConnectionPort.IsAlreadyConnected = true;
			connectionModel.EndConnectionPort.IsAlreadyConnected = true;
			genericItemsCollection.Add(connectionModel);
			routingManager.Register(connectionModel);
			ConsistencyCheckConnectionModel(connectionModel);
		}

		private void RemoveConnectionItem(IConnectionModel connectionModel)
		{
			genericItemsCollection.Remove(connectionModel);
			routingManager.DeRegister(connectionModel);
			connectionModel.StartConnectionPort.IsAlreadyConnected = false;
			connectionModel.EndConnectionPort.IsAlreadyConnected = false;
		}

		private IDeviceModel DeviceOfPort(IConnectionPort port)
		{
			return Devices.FirstOrDefault(device => device.AllConnectionPorts.Contains(port))
				?? Devices.FirstOrDefault(device => device.ObjectGuid == port.RootDeviceGuid || device.ObjectGuid == port.DeviceGuidItBelongsTo);
		}

		private IEnumerable<IConnectionModel> ConnectionsOf(IDeviceModel deviceModel)
		{
			ICollection<IConnectionPort> ports = deviceModel.AllConnectionPorts;
			return Connections.Where(connection => ports.Contains(connection.StartConnectionPort) || ports.Contains(connection.EndConnectionPort));
		}

		/// <summary>
		/// The lines from the bus to its connected devices, without the one to the bus's own device.
		/// </summary>
		private IEnumerable<IConnectionModel> BusConnections(INetworkBus networkBus)
		{
			return Connections.Where(connection =>
				connection.StartConnectionPort != networkBus.ConnectionPortToDevice && connection.EndConnectionPort != networkBus.ConnectionPortToDevice
				&& (networkBus.VirtualConnectionPorts.Contains(connection.StartConnectionPort) || networkBus.VirtualConnectionPorts.Contains(connection.EndConnectionPort)));
		}

		/// <summary>
		/// A bus names the port it gives each connected device after that device's GUID.
		/// </summary>
		private static bool TryGetConnectedDeviceGuid(IConnectionPort busPort, out Guid connectedDeviceGuid)
		{
			connectedDeviceGuid = Guid.Empty;
			string prefix = GenericBusMangerDeviceModel.PORT_TO_CONNECTEDDEVICE_NAME;
			return busPort.Name != null && busPort.Name.StartsWith(prefix) && Guid.TryParse(busPort.Name.Substring(prefix.Length), out connectedDeviceGuid);
		}

		#endregion

		#region consistency checks

		public void DoAllConsistencyChecks()
		{
			ConsistencyCheckBusConnections();
			foreach (INetworkBus networkBus in NetworkBuses.ToList())
			{
				DoAllNetworkBusConsistencyChecks(networkBus);
			}
		}

		public void DoAllNetworkBusConsistencyChecks(INetworkBus networkBus)
		{
			ICollection<IBusDeviceModel> connectedBusObjects = GetConnectedBusObjects(networkBus);
			ConsistencyCheckBusAddressConfiguration(networkBus, connectedBusObjects);
			ConsistencyCheckBaudRateConfiguration(networkBus, connectedBusObjects, false);
		}

		public void ConsistencyCheckBusConnections()
		{
			foreach (IConnectionModel connectionModel in Connections.ToList())
			{
				ConsistencyCheckConnectionModel(connectionModel);
			}
		}

		public void ConsistencyCheckAllNetworkBusConnectionModels(INetworkBus networkBus)
		{
			foreach (IConnectionModel connectionModel in BusConnections(networkBus).ToList())
			{
				ConsistencyCheckConnectionModel(connectionModel);
			}
		}

		/// <summary>
		/// The two ends of the line must agree on the parameters they share, unless the line or one
		/// of its devices has the check switched off; the devices at both ends are flagged from all
		/// of their lines.
		/// </summary>
		public void ConsistencyCheckConnectionModel(IConnectionModel connectionModel)
		{
			IDeviceModel startDevice, endDevice;
			GetStartAndEndDeviceOfConnectionModel(connectionModel, out startDevice, out endDevice);
			bool checkDisabled = connectionModel.ConsistencyChecksDisabled
				|| (startDevice != null && startDevice.PhysicalConsistencyChecksDisabled)
				|| (endDevice != null && endDevice.PhysicalConsistencyChecksDisabled);

			IConflictsInformationObject conflicts = null;
			bool hasConflict = !checkDisabled && connectionModel.StartConnectionPort.CheckIfPortsHaveCompatibleParameterValues(connectionModel.EndConnectionPort, out conflicts);
			connectionModel.CommunicationConflictsInformation = hasConflict ? conflicts : null;

			foreach (IDeviceModel deviceModel in new[] { startDevice, endDevice }.Where(device => device != null))
			{
				deviceModel.HasPhysicalConflict = ConnectionsOf(deviceModel).Any(connection => connection.CommunicationConflictsInformation != null);
			}
		}

		/// <summary>
		/// The bus's own devices as the canvas shows them; devices that are no bus devices of their
		/// own are seen through the bus's wrapper.
		/// </summary>
		public ICollection<IBusDeviceModel> GetConnectedBusObjects(INetworkBus networkBus)
		{
			var connectedBusObjects = new List<IBusDeviceModel>();
			foreach (Guid connectedObjectGuid in networkBus.ConnectedObjectsGuids)
			{
				IDeviceModel deviceModel = Devices.FirstOrDefault(device => device.ObjectGuid == connectedObjectGuid) ?? projectModel.GetDeviceModel(connectedObjectGuid);
				IBusDeviceModel busDeviceModel = deviceModel as IBusDeviceModel;
				if (busDeviceModel == null && deviceModel != null && networkBus.BusType == DeviceTypes.NonCoDeSys_Profibus_Bus_Device)
				{
					busDeviceModel = new ProfibusBusDeviceModelWrapper(deviceModel);
				}
				else if (busDeviceModel == null && deviceModel != null && networkBus.BusType == DeviceTypes.NonCoDeSys_EthernetBus_Device)
				{
					busDeviceModel = new EthernetBusBusDeviceModelWrapper(deviceModel);
				}
				if (busDeviceModel != null)
				{
					connectedBusObjects.Add(busDeviceModel);
				}
			}
			return connectedBusObjects;
		}

		public Dictionary<IBusDeviceModel, IParameterValueObject> ConsistencyCheckBusAddressConfiguration(INetworkBus networkBus)
		{
			return ConsistencyCheckBusAddressConfiguration(networkBus, GetConnectedBusObjects(networkBus));
		}

		/// <summary>
		/// Devices, the bus included, that share an address value clash. The address conflict flags
		/// of all devices and of the bus lines are set anew, and the bus gets the conflicts found.
		/// </summary>
		public Dictionary<IBusDeviceModel, IParameterValueObject> ConsistencyCheckBusAddressConfiguration(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects)
		{
			var conflicts = new Dictionary<IBusDeviceModel, IParameterValueObject>();
			var conflictsInformation = new CommunicationConflictsInformationObject(projectModel);
			List<IBusDeviceModel> checkedDevices = CheckedBusDevices(networkBus, connectedBusObjects, device => device.AddressParameter);
			foreach (var clash in checkedDevices.GroupBy(device => device.AddressParameter.Value).Where(group => group.Count() > 1))
			{
				foreach (IBusDeviceModel busDeviceModel in clash)
				{
					conflicts[busDeviceModel] = busDeviceModel.AddressParameter;
					conflictsInformation.AddConflict(busDeviceModel, busDeviceModel.AddressParameter);
				}
			}

			foreach (IBusDeviceModel busDeviceModel in connectedBusObjects.Concat(new IBusDeviceModel[] { networkBus }))
			{
				busDeviceModel.HasAddressConflict = conflicts.ContainsKey(busDeviceModel);
			}
			foreach (IConnectionModel connectionModel in BusConnections(networkBus))
			{
				connectionModel.HasAddressConflict = conflicts.Keys.Any(device => ConnectsBusDevice(networkBus, connectionModel, device));
			}
			networkBus.HasSomeAddressConflicts = conflicts.Count > 0;
			networkBus.CommunicationConflictsInformation = conflictsInformation;
			return conflicts;
		}

		public Dictionary<IBusDeviceModel, IParameterValueObject> ConsistencyCheckBaudRateConfiguration(INetworkBus networkBus, bool resetHasConflictFlags)
		{
			return ConsistencyCheckBaudRateConfiguration(networkBus, GetConnectedBusObjects(networkBus), resetHasConflictFlags);
		}

		/// <summary>
		/// Every device must run at the bus's baud rate, or, where the bus has none, at the one most
		/// devices use. Mismatching devices get the address conflict flag, which the address
		/// dialogs show, and their conflicts are added to those the bus already has.
		/// </summary>
		public Dictionary<IBusDeviceModel, IParameterValueObject> ConsistencyCheckBaudRateConfiguration(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects, bool resetHasConflictFlags)
		{
			var conflicts = new Dictionary<IBusDeviceModel, IParameterValueObject>();
			var conflictsInformation = new CommunicationConflictsInformationObject(projectModel);
			if (resetHasConflictFlags)
			{
				foreach (IBusDeviceModel busDeviceModel in connectedBusObjects.Concat(new IBusDeviceModel[] { networkBus }))
				{
					busDeviceModel.HasAddressConflict = false;
				}
			}

			List<IBusDeviceModel> checkedDevices = CheckedBusDevices(networkBus, connectedBusObjects, device => device.BaudrateParameter);
			string busBaudRate = CommonBaudRate(networkBus, checkedDevices);
			foreach (IBusDeviceModel busDeviceModel in checkedDevices.Where(device => VisibleBaudRate(device) != busBaudRate))
			{
				conflicts[busDeviceModel] = busDeviceModel.BaudrateParameter;
				conflictsInformation.AddConflict(busDeviceModel, busDeviceModel.BaudrateParameter);
				busDeviceModel.HasAddressConflict = true;
			}

			networkBus.HasSomePhysicalConflicts = conflicts.Count > 0;
			networkBus.CommunicationConflictsInformation = resetHasConflictFlags || networkBus.CommunicationConflictsInformation == null
				? conflictsInformation
				: conflictsInformation.MergeCommunicationConflicstObjects(networkBus.CommunicationConflictsInformation);
			return conflicts;
		}

		public bool TryToFixNetworkBusAddressSettings(INetworkBus networkBus)
		{
			return TryToFixNetworkBusAddressSettings(networkBus, GetConnectedBusObjects(networkBus));
		}

		/// <summary>
		/// Of the devices sharing an address the first keeps it (the bus before its devices); the
		/// others get the lowest free address in their parameter's range.
		/// </summary>
		public bool TryToFixNetworkBusAddressSettings(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects)
		{
			List<IBusDeviceModel> checkedDevices = CheckedBusDevices(networkBus, connectedBusObjects, device => device.AddressParameter);
			var usedAddresses = new HashSet<string>(checkedDevices.Select(device => device.AddressParameter.Value));
			foreach (var clash in checkedDevices.GroupBy(device => device.AddressParameter.Value).Where(group => group.Count() > 1))
			{
				foreach (IBusDeviceModel busDeviceModel in clash.Skip(1))
				{
					AssignFreeAddress(busDeviceModel, usedAddresses);
				}
			}
			return ConsistencyCheckBusAddressConfiguration(networkBus, connectedBusObjects).Count == 0;
		}

		/// <summary>
		/// The device keeps its address unless another device on the bus has it already.
		/// </summary>
		public void TryToAssignValidAddressToBusDevice(INetworkBus networkBus, IBusDeviceModel busDeviceModel)
		{
			if (busDeviceModel.AddressParameter != null)
			{
				var usedAddresses = new HashSet<string>(CheckedBusDevices(networkBus, GetConnectedBusObjects(networkBus), device => device.AddressParameter)
					.Where(device => device.ObjectGuid != busDeviceModel.ObjectGuid)
					.Select(device => device.AddressParameter.Value));
				if (usedAddresses.Contains(busDeviceModel.AddressParameter.Value))
				{
					AssignFreeAddress(busDeviceModel, usedAddresses);
				}
			}
			ConsistencyCheckBusAddressConfiguration(networkBus);
		}

		public bool TryToFixNetworkBaudRateSettings(INetworkBus networkBus)
		{
			return TryToFixNetworkBaudRateSettings(networkBus, GetConnectedBusObjects(networkBus));
		}

		/// <summary>
		/// Every device is set to the baud rate the check measures the others against.
		/// </summary>
		public bool TryToFixNetworkBaudRateSettings(INetworkBus networkBus, ICollection<IBusDeviceModel> connectedBusObjects)
		{
			List<IBusDeviceModel> checkedDevices = CheckedBusDevices(networkBus, connectedBusObjects, device => device.BaudrateParameter);
			string busBaudRate = CommonBaudRate(networkBus, checkedDevices);
			foreach (IBusDeviceModel busDeviceModel in checkedDevices.Where(device => VisibleBaudRate(device) != busBaudRate))
			{
				IParameterValueObject baudRateParameter = busDeviceModel.BaudrateParameter;
				IParameterEnumValueObject enumParameter = baudRateParameter as IParameterEnumValueObject;
				string value = enumParameter != null ? enumParameter.VisibleValueToEnumValue(busBaudRate) : busBaudRate;
				if (value != null)
				{
					projectModel.CoDeSysService.SetParameterValueObjectInDevice(busDeviceModel, baudRateParameter, value);
				}
			}
			return ConsistencyCheckBaudRateConfiguration(networkBus, connectedBusObjects, false).Count == 0;
		}

		/// <summary>
		/// The bus, where it has the parameter, followed by its devices that have it, leaving out
		/// those whose checks are switched off.
		/// </summary>
		private static List<IBusDeviceModel> CheckedBusDevices(INetworkBus networkBus, IEnumerable<IBusDeviceModel> connectedBusObjects, Func<IBusDeviceModel, IParameterValueObject> parameter)
		{
			return new IBusDeviceModel[] { networkBus }.Concat(connectedBusObjects.Where(device => device.ObjectGuid != networkBus.ObjectGuid))
				.Where(device => parameter(device) != null && !device.ProtocolConsistencyChecksDisabled && !networkBus.ConnectedObjectsNoConsistencyCheck.Contains(device.ObjectGuid))
				.ToList();
		}

		private static string VisibleBaudRate(IBusDeviceModel busDeviceModel)
		{
			IParameterEnumValueObject enumParameter = busDeviceModel.BaudrateParameter as IParameterEnumValueObject;
			return enumParameter != null ? enumParameter.EnumValueToVisibleValue(enumParameter.Value) : busDeviceModel.BaudrateParameter.Value;
		}

		private static string CommonBaudRate(INetworkBus networkBus, List<IBusDeviceModel> checkedDevices)
		{
			if (checkedDevices.Contains(networkBus))
			{
				return VisibleBaudRate(networkBus);
			}
			return checkedDevices.GroupBy(VisibleBaudRate).OrderByDescending(group => group.Count()).Select(group => group.Key).FirstOrDefault();
		}

		/// <summary>
		/// Takes the lowest address of the parameter's range that no device on the bus uses; an
		/// address that is no number, such as an IP address, is left as it is.
		/// </summary>
		private void AssignFreeAddress(IBusDeviceModel busDeviceModel, HashSet<string> usedAddresses)
		{
			IParameterValueObject addressParameter = busDeviceModel.AddressParameter;
			long minValue, maxValue;
			if (!long.TryParse(addressParameter.MinValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out minValue)
				|| !long.TryParse(addressParameter.MaxValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out maxValue))
			{
				return;
			}
			for (long address = minValue; address <= maxValue; address++)
			{
				string value = address.ToString(CultureInfo.InvariantCulture);
				if (!usedAddresses.Contains(value))
				{
					projectModel.CoDeSysService.SetParameterValueObjectInDevice(busDeviceModel, addressParameter, value);
					usedAddresses.Add(value);
					return;
				}
			}
		}

		private static bool ConnectsBusDevice(INetworkBus networkBus, IConnectionModel connectionModel, IBusDeviceModel busDeviceModel)
		{
			Guid connectedDeviceGuid;
			IConnectionPort busPort = networkBus.VirtualConnectionPorts.Contains(connectionModel.StartConnectionPort) ? connectionModel.StartConnectionPort : connectionModel.EndConnectionPort;
			return TryGetConnectedDeviceGuid(busPort, out connectedDeviceGuid) && connectedDeviceGuid == busDeviceModel.ObjectGuid;
		}

		#endregion

		#region DTM support

		public IFirmwareLoaderIdentification[] GetFirmwareLoaders(IDeviceModel deviceModel)
		{
			return firmwareLoader.GetFirmwareLoaders(deviceModel.ObjectGuid);
		}

		public bool DTMCheckEnabled(IDeviceModel deviceModel)
		{
			return devicesService.DTMCheckEnabled(deviceModel);
		}

		public bool DTMStandardFunctionsEnabled(IDeviceModel deviceModel)
		{
			return devicesService.DTMStandardFunctionsEnabled(deviceModel);
		}

		public List<string> GetDTMStandardFunctionsList(IDeviceModel deviceModel)
		{
			return devicesService.GetDTMStandardFunctionsList(deviceModel);
		}

		public void DTMExecuteStandardFunction(IDeviceModel deviceModel, string function)
		{
			devicesService.ExecuteDTMStandardFunction(deviceModel, function);
		}

		public bool DTMAdditionalFunctionsEnabled(IDeviceModel deviceModel)
		{
			return devicesService.DTMAdditionalFunctionsEnabled(deviceModel);
		}

		public List<string> GetDTMAdditionalFunctionsList(IDeviceModel deviceModel)
		{
			return devicesService.GetDTMAdditionalFunctionsList(deviceModel);
		}

		public void DTMExecuteAdditionalFunction(IDeviceModel deviceModel, string function)
		{
			devicesService.ExecuteDTMAdditionalFunction(deviceModel, function);
		}

		public bool DTMShowDocumentationEnabled(IDeviceModel deviceModel)
		{
			return devicesService.ShowDTMDocumentationEnabled(deviceModel);
		}

		public List<string> GetDTMDocumentList(IDeviceModel deviceModel)
		{
			return devicesService.GetDTMDocumentList(deviceModel);
		}

		public void DTMShowDocumentation(IDeviceModel deviceModel, string document)
		{
			devicesService.ShowDTMDocumentation(deviceModel, document);
		}

		public void DTMExport(IDeviceModel deviceModel)
		{
			devicesService.DTMExport(deviceModel);
		}

		public bool DTMExportEnabled(IDeviceModel deviceModel)
		{
			return devicesService.DTMExportEnabled(deviceModel);
		}

		public void DTMImport(IDeviceModel deviceModel)
		{
			devicesService.DTMImport(deviceModel);
		}

		public bool DTMImportEnabled(IDeviceModel deviceModel)
		{
			return devicesService.DTMImportEnabled(deviceModel);
		}

		public void DTMCheckInstances(IDeviceModel deviceModel)
		{
			devicesService.DTMCheckInstances(deviceModel);
		}

		public bool DTMCheckInstancesEnabled(IDeviceModel deviceModel)
		{
			return devicesService.DTMCheckInstancesEnabled(deviceModel);
		}

		public void SetDTMInOnlineMode(IDeviceModel deviceModel)
		{
			devicesService.SetDTMOnline(deviceModel);
		}

		public bool DTMGoOnlineEnabled(IDeviceModel deviceModel)
		{
			return devicesService.DTMGoOnlineEnabled(deviceModel);
		}

		public void SetDTMInOfflineMode(IDeviceModel deviceModel)
		{
			devicesService.SetDTMOffline(deviceModel);
		}

		public bool DTMGoOfflineEnabled(IDeviceModel deviceModel)
		{
			return devicesService.DTMGoOfflineEnabled(deviceModel);
		}

		public void DownloadDTMChildParameters(IDeviceModel deviceModel)
		{
			devicesService.DownloadDTMChildParameters(deviceModel);
		}

		public bool DTMChildParameterDownloadEnabled(IDeviceModel deviceModel)
		{
			return devicesService.DownloadDTMChildParametersEnabled(deviceModel);
		}

		public void DownloadDTMParameters(IDeviceModel deviceModel)
		{
			devicesService.DownloadDTMParameters(deviceModel);
		}

		public bool DTMParameterDownloadEnabled(IDeviceModel deviceModel)
		{
			return devicesService.DownloadDTMParametersEnabled(deviceModel);
		}

		public void UploadDTMParameters(IDeviceModel deviceModel)
		{
			devicesService.UploadDTMParameters(deviceModel);
		}

		public bool DTMParameterUploadEnabled(IDeviceModel deviceModel)
		{
			return devicesService.UploadDTMParametersEnabled(deviceModel);
		}

		public void CancelDTMParametersTransfer(IDeviceModel deviceModel)
		{
			devicesService.CancelDTMParametersTransfer(deviceModel);
		}

		public bool DTMCancelParameterTransferEnabled(IDeviceModel deviceModel)
		{
			return devicesService.CancelDTMParametersTransferEnabled(deviceModel);
		}

		/// <summary>
		/// A device can be renamed while the canvas is editable, but a field device not while its
		/// DTM is online.
		/// </summary>
		public bool CheckIfRenameIsPossible(IDeviceModel deviceModel)
		{
			return IsEditable && !(deviceModel.IsDTMDevice && devicesService.DTMGoOfflineEnabled(deviceModel));
		}

		#endregion
	}
}
