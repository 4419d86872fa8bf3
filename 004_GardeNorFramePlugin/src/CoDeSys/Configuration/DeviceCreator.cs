/*
 * Creates project devices from catalogue entries and turns existing project devices into the
 * plugin's device models. New devices are added in one undoable compound action, which is rolled
 * back when adding fails. Reading works recursively. GetDeviceModel picks a model class from the
 * numeric device type, and InitializeDeviceModelCollections sorts each child object into
 * connection ports, embedded or local sub-devices, expansion modules, applications or HMI
 * applications. Child devices go back through GetDeviceModel, so one call builds the whole subtree
 * below a device. All object lookups go through the object manager with the handle of the project
 * passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using JaldeMex.M_SolutionDesigner.VijeoDesignerIntegration;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using _3S.CoDeSys;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.PlcLogicObject;
using _3S.CoDeSys.POUObject;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using IProject = _3S.CoDeSys.Core.IProject;

namespace GardeNor.Frame.Plugin.CoDeSys.Configuration
{
    /// <summary>
    /// Keeps no model cache: each call reads objects again from the object manager, so two calls
    /// for the same Guid return separate model instances.
    /// </summary>
    internal class DeviceCreator
    {
        /// <summary>
        /// Passed as the insertion position for top-level devices; the value -1 is handed unchanged
        /// to the object manager or the parent node.
        /// </summary>
        private const int ADD_AS_ROOT_DEVICE = -1;
        /// <summary>
        /// Component id used to ask the component manager for the device object factory.
        /// </summary>
        private readonly Guid DEVICEFACTORY_GUID = new Guid("{84d12aa5-3225-473b-9df6-18af40889bdf}");
        /// <summary>
        /// Attribute key checked by IsHiddenDevice; a device whose attribute value equals "true",
        /// ignoring case, is treated as hidden.
        /// </summary>
        private const string IntegratedVisualizationDeviceAttribute = "3S.UsedForIntegratedVisualization";

        /// <summary>
        /// Device type numbers compared with Device.Type in CreatePortManager and GetDeviceModel to
        /// pick the model class.
        /// </summary>
        private const int CAN_OPEN_MANAGER = 16;
        private const int REMOTE_DEVICEMODEL = 18;
        private const int ETHERNET_MASTER = 88;
        private const int MODBUS_TCP_SLAVE_AT_ETHERNET_MASTER = 89;
        private const int MODBUS_MASTER = 90;
        private const int MODBUS_SERVER = 91;
        private const int MODBUS_TCP_SLAVE_MANAGER = 115;
        private const int ETHERNETIP_SCANNER_MANAGER = 120;
        private const int ASI_SLAVE_DEVICEMODEL = 131;
        private const int MODBUS_PROTOCOL_DRIVER_DTM = 4055;
        private const int IO_SCANNING_MANAGER = 4096;
        private const int HMI_DEVICEMODEL = 4101;
        private const int AECC_MANAGER = 41100;
        private const int MODBUS_SL_MANAGER = 41101;
        private const int GARDENORNETWORK_MANAGER = 41102;

        /// <summary>
        /// Delegate bound to GetPortManagerOfConnectionPort and handed to serial, CAN bus, XBT
        /// Ethernet and slot-bus serial ports, so they can resolve their single port manager
        /// through this instance.
        /// </summary>
        private readonly GetPortManagerOfPortEventHandler getPortManagerOfPort ;
        private readonly IProject project;
        private readonly IUpdateDeviceVersion updateDeviceVersion;
        private readonly IChangeDevice changeDevice;

        /// <summary>
        /// The update and change services are kept only so they can be passed to every Device this
        /// class builds.
        /// </summary>
        public DeviceCreator(IProject project, IUpdateDeviceVersion updateDeviceVersion, IChangeDevice changeDevice)
        {
            this.project = project;
            this.updateDeviceVersion = updateDeviceVersion;
            this.changeDevice = changeDevice;
            // Bound once here so that all ports built later share the same delegate.
            getPortManagerOfPort = GetPortManagerOfConnectionPort;
        }

        #region Create and add new device of the Catalog

        /// <summary>
        /// Create a new device based on a device from the Catalog.
        /// Depending on the given parameters, the device is set at the given position in parent device.
        /// </summary>
        /// <param name="catalogueDevice"></param>
        /// <param name="newDeviceCustomName"></param>
        /// <param name="parentObjectGuid"></param>
        /// <param name="deviceInsertionPosition"></param>
        /// <returns></returns>
        public Guid CreateAndAddNewDevice(IMetaDevice catalogueDevice, string newDeviceCustomName, Guid parentObjectGuid, int deviceInsertionPosition)
        {
            // Holds the factory arguments: type, id and version, plus the module id when the
            // catalogue entry identifies a module.
            string[] deviceTypeString;

            int handle = project.Handle;
            Guid guidNewDevice = Guid.NewGuid();
            int position = deviceInsertionPosition;

            string uniqueIdentifier;
            string newInstanceName;

            // Set/convert the new device name
            if (string.IsNullOrEmpty(newDeviceCustomName))
            {
                // With no custom name, a base name is built from the catalogue device info and
                // made unique within the project; a custom name is used unchanged as the
                // identifier, with no uniqueness check here.
                newInstanceName = DeviceObjectHelper.CreateInstanceNameBase(catalogueDevice.DeviceInfo);
                uniqueIdentifier = DeviceObjectHelper.CreateUniqueIdentifier(handle, newInstanceName);
            }
            else
            {
                uniqueIdentifier = newDeviceCustomName;
            }

            // The factory is created again on each call and is told about the new object after it
            // has been inserted.
            IObjectFactory factory = (IObjectFactory)ComponentManager.Singleton.CreateInstance(DEVICEFACTORY_GUID);

            // Module entries need a fourth factory argument. For example, a module gives {type,
            // id, version, moduleId}, while a plain device gives only the first three.
            if (catalogueDevice.DeviceIdentification is IModuleIdentification)
            {
                string moduleId = ((IModuleIdentification)catalogueDevice.DeviceIdentification).ModuleId;
                deviceTypeString = new string[] { catalogueDevice.Type.ToString(), catalogueDevice.DeviceId, catalogueDevice.DeviceVersion, moduleId };
            }
            else
            {
                deviceTypeString = new string[] { catalogueDevice.Type.ToString(), catalogueDevice.DeviceId, catalogueDevice.DeviceVersion };
            }

            // The device object exists only in memory until it is added to the project below.
            IDeviceObject deviceObject = (IDeviceObject)factory.Create(deviceTypeString);
            // get undo manager
            IUndoManager undoManager = SystemInstances.ObjectMgr.GetUndoManager(handle);
            // we will make one single device creation compound action
            bool actionExecuted = false;
            // actionExecuted is set only after the add and the factory notification both succeed;
            // the finally block uses it to decide whether to undo.
            try
            {
                // begin compound "Add device"...
                undoManager.BeginCompoundAction(new Loc("Configuration:AddDevice_CompoundAction").Text);
                // Starts as the locally generated Guid; only the root path replaces it with the
                // Guid the object manager returns.
                Guid device = guidNewDevice;
                // Case of Add Root Device
                if (parentObjectGuid == Guid.Empty)
                {
                    // An empty parent Guid means the device goes to the top level of the project.
                    device = SystemInstances.ObjectMgr.AddObject(handle, parentObjectGuid, guidNewDevice, deviceObject, uniqueIdentifier, position);
                }
                else
                {
                    // Child devices are inserted through the parent's node in the device folder
                    // view rather than through the object manager directly.
                    IStructuredView view = SystemInstances.ObjectMgr.GetStructuredView(project.Handle, StructuredView.FOLDER_DEVICE_GUID);
                    ISVNode nodeParent = view.GetNode(parentObjectGuid);
                    try
                    {
                        // A failure here is shown to the user as an information prompt and returns
                        // Guid.Empty. The finally block still closes the compound action and
                        // undoes it.
                        nodeParent.AddObject(guidNewDevice, deviceObject, uniqueIdentifier, position);
                    }
                    catch (Exception exc)
                    {
                        Log.Error(exc);
                        UserMessage.PromptInfo(exc.Message);
                        return Guid.Empty;
                    }
                }
                // Lets the factory finish setting up the object once it is in the project, before
                // the action is marked as successful.
                factory.ObjectCreated(handle, device);
                // success -> compound action shall stay on the undo stack!
                actionExecuted = true;
                return device;
            }
            catch (CancelledByUserException cancelledByUserException)
            {
                // A cancel by the user is only logged, with no prompt, and the compound action is
                // undone in the finally block.
                Log.Error(cancelledByUserException);
                return Guid.Empty;
            }
            catch (ApplicationException applicationException)
            {
                // Application exceptions are logged and shown as an error. Other exception types
                // are not caught here: they leave the method after the undo in the finally block.
                Log.Error(applicationException);
                UserMessage.PromptError(applicationException.Message);
                return Guid.Empty;
            }
            finally
            {
                // end compound "Add device"...
                undoManager.EndCompoundAction();
                // if not successful -> undo the compound action immediately
                if (!actionExecuted)
                {
                    // Undo runs after EndCompoundAction, so it rolls back the whole "Add device"
                    // action at once. If Undo itself throws, that exception is logged and replaces
                    // any exception already in flight.
                    try
                    {
                        undoManager.Undo();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Wraps CreateAndAddNewDevice and builds the model of the new device. Returns null when
        /// creation failed, and also when GetDeviceModel finds the new device hidden.
        /// </summary>
        public IDeviceModel CreateAndAddNewDeviceToParentObject(IMetaDevice catalogueDevice, string newDeviceCustomName, Guid parentObjectGuid, int deviceInsertionPosition)
        {
            Guid newDeviceGuid = CreateAndAddNewDevice(catalogueDevice, newDeviceCustomName, parentObjectGuid, deviceInsertionPosition);
            if (newDeviceGuid != Guid.Empty)
            {
                IDeviceModel deviceModel = GetDeviceModel(newDeviceGuid);
                return deviceModel;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Top-level variant: an empty parent Guid together with position -1.
        /// </summary>
        public Guid CreateAndAddNewRootDevice(IMetaDevice catalogueDevice, string newDeviceCustomName)
        {
            return CreateAndAddNewDevice(catalogueDevice, newDeviceCustomName, Guid.Empty, ADD_AS_ROOT_DEVICE);
        }

        /// <summary>
        /// Wraps an already loaded object. It does not check that the object is a device.
        /// </summary>
        public Device MakeDevice(IMetaObject metaObject)
        {
            return new Device(metaObject, updateDeviceVersion, changeDevice);
        }

        /// <summary>
        /// Reads the object by Guid. Any exception is logged and swallowed, so both a missing
        /// object and a failed read return null.
        /// </summary>
        public IDevice MakeDevice(Guid deviceGuid)
        {
            try
            { 
                IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, deviceGuid);
                if (metaObject != null)
                {
                    return new Device(metaObject, updateDeviceVersion, changeDevice);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            return null;
           
        }

        /// <summary>
        /// Returns null when the Guid has no object or the object is not a device. Otherwise the
        /// returned model has its ports, applications and sub-devices already filled in.
        /// </summary>
        public IExpansionModuleDeviceModel GetExpansionModuleDeviceModel(Guid expansionModuleGuid)
        {
            int handle = project.Handle;
            IMetaObject childMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(handle, expansionModuleGuid);
            if (childMetaObject != null)
            {
                if (childMetaObject.Object is IDeviceObject)
                {
                    IDevice expansionModule = MakeDevice(childMetaObject);

                    var expansionModuleDeviceModel = new ExpansionModuleDeviceModel(expansionModule);
                    InitializeDeviceModelCollections(expansionModuleDeviceModel);

                    return expansionModuleDeviceModel;
                }
            }
            return null;
        }

        /// <summary>
        /// Looks only at the first child of the port's connector object. If that child is not a
        /// device, null is returned even when a later child is one.
        /// </summary>
        public IPortManager GetPortManagerOfConnectionPort(IConnectionPort connectionPort)
        {
            IMetaObject portChildObject = null;

            IMetaObject connectorObject = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, connectionPort.ConnectorGuid);
            // The connector object is the parent of any port manager that was added to the port.
            Guid[] childrenList = connectorObject.SubObjectGuids;

            // check if there is any IDeviceObject as a child...
            if (childrenList.Length > 0)
            {
                portChildObject = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, childrenList[0]);
            }

            if (portChildObject == null)
            {
                return null;
            }
            else if (portChildObject.Object is IDeviceObject)
            {
                // Model selection is delegated to CreatePortManager, which switches on the child's
                // device type.
                return (CreatePortManager(connectionPort, portChildObject));
            }
            return null;
        }

        /// <summary>
        /// Unlike GetPortManagerOfConnectionPort, this scans every child, so a port can have
        /// several managers. Only Ethernet ports are given this lookup in CreateConnectionPort.
        /// </summary>
        public ICollection<IPortManager> GetAllPortManagersOfConnectionPort(IConnectionPort connectionPort)
        {
            IMetaObject portChildObject;

            IMetaObject connectorObject = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, connectionPort.ConnectorGuid);
            Guid[] childrenList = connectorObject.SubObjectGuids;

            Collection<IPortManager> portManagers = new Collection<IPortManager>();
            // Children that are missing or are not devices are skipped, so an empty collection is
            // returned when none qualify.
            foreach (Guid childGuid in childrenList)
            {
                portChildObject = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, childGuid);

                // check if there is any IDeviceObject as a child...
                if (portChildObject != null)
                {
                    if (portChildObject.Object is IDeviceObject)
                    {
                        portManagers.Add(CreatePortManager(connectionPort, portChildObject));
                    }
                }
            }
            return portManagers;
        }

        /// <summary>
        /// Builds the manager model bound to the given port. The same type numbers also appear in
        /// GetDeviceModel, which builds these models without a port and also fills their children.
        /// </summary>
        private IPortManager CreatePortManager(IConnectionPort connectionPort, IMetaObject portManagerMetaObject)
        {
            // last version without configuration: object
            Device device = MakeDevice(portManagerMetaObject);
            IPortManager portManager;

            // Each known manager type gets its own model class. Any other type, and an IO scanning
            // manager on a non-Ethernet port, falls back to the unknown port manager model.
            switch (device.Type)
            {
                    // CANmaster is also a port manager, but it takes his bus manager child inside
                case CAN_OPEN_MANAGER:
                    portManager = new CANOpenMangerDeviceModel(device,connectionPort);
                    break;

                // Modbus SL bus is also a port manager, but it takes his bus manager child inside
                // TRADOC : ID 14355
                case MODBUS_SL_MANAGER:
                    portManager = new ModbusManagerDeviceModel(device,connectionPort);
                    break;

                case AECC_MANAGER:
                    portManager = new Ascii_ManagerDeviceModel(device);
                    break;

                case GARDENORNETWORK_MANAGER:
                    portManager = new GardeNorNetworkManagerDeviceModel(device);
                    break;

                case IO_SCANNING_MANAGER:
                    // The IO scanning model is used only on Ethernet connections.
                    if (connectionPort.ConnectionType == NetworkConnectionTypes.EthernetConnection)
                    {
                        portManager = new IOScanningManagerDeviceModel(device);
                    }
                    else
                    {
                        portManager = new UnknownPortManagerDeviceModel(device);
                    }
                    break;

                case ETHERNET_MASTER:
                    portManager = new ModbusMasterEthernetBusManagerDeviceModel(device, connectionPort);
                    break;

                case ETHERNETIP_SCANNER_MANAGER:
                    portManager = new EthernetIPSlaveDeviceModel(device);
                    break;

                case MODBUS_TCP_SLAVE_MANAGER:
                    portManager = new ModbusTCPSlaveManagerDeviceModel(device);
                    break;

                case MODBUS_MASTER:
                    portManager = new ModbusMasterDeviceModel(device, connectionPort);
                    break;

                default:
                    portManager = new UnknownPortManagerDeviceModel(device);
                    break;
            }

            return portManager;
        }

        #endregion Create and add new device of the Catalog

        /// <summary>
        /// Returns null when the object is missing or is not an explicit connector, and also when
        /// CreateConnectionPort does not know the connector's interface name.
        /// </summary>
        public IConnectionPort GetConnectionPort(Guid connectionPortGuid)
        {
            int handle = project.Handle;
            IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToRead(handle, connectionPortGuid);

            IConnectionPort connectionPort = null;

            if (metaObject != null)
            {
                // The interface name of the connector decides which port class is built.
                if (metaObject.Object is IExplicitConnector)
                { 
                    IExplicitConnector explicitConnector = metaObject.Object as IExplicitConnector;
                    string interfaceName = explicitConnector.Interface;

                    connectionPort = CreateConnectionPort(interfaceName, new ExplicitConnector(metaObject));
                }
            }
            return connectionPort;
        }

        /// <summary>
        /// Maps interface names to port classes with exact or prefix matches, checked in the order
        /// written. Serial, CAN bus and XBT Ethernet ports get the single-manager lookup, while the
        /// other Ethernet interfaces get the lookup that returns all managers. Unmatched names
        /// return null.
        /// </summary>
        private IConnectionPort CreateConnectionPort(string interfaceName, IExplicitAndImplicitConnector connector)
        {
            IConnectionPort connectionPort = null;

            if (interfaceName.StartsWith("Zallanex.Mxxx.Serial") || interfaceName.StartsWith("Zallanex.XBT.Serial") || interfaceName.Equals("Common.Serial"))
            {
                connectionPort = new SerialConnectionPort(connector, getPortManagerOfPort);
            }
            else if (interfaceName.Equals("Common.CANbus") || interfaceName.Equals("Common.CANbus.Zallanex"))
            {
                connectionPort = new CanBusConnectionPort(connector, getPortManagerOfPort);
            }
            else if (interfaceName.Equals("Zallanex.CI32.Eth") || interfaceName.Equals("Common.Ethernet"))
            {
                connectionPort = new EthernetConnectionPort(connector, GetAllPortManagersOfConnectionPort);
            }
            else if (interfaceName.Equals("Zallanex.XBT.Ethernet"))
            {
                connectionPort = new XBTEthernetConnectionPort(connector, getPortManagerOfPort);
            }
            else if (interfaceName.StartsWith("Common.ASiMaster"))
            {
                // An ASi master has no project device acting as its manager, so a virtual meta
                // device keyed by the connector Guid is wrapped as a non-project device and used
                // as the bus manager model of the port.
                ASInterfaceVirtualManagerMetaDevice asiVirtualManagerMetaDevice = new ASInterfaceVirtualManagerMetaDevice(connector.ConnectorGuid);
                NonCoDeSysDevice nonCoDeSysASIVirtualManagerDevice = new NonCoDeSysDevice(asiVirtualManagerMetaDevice);
                ASInterfaceBusManagerDeviceModel asInterfaceBusManagerDeviceModel = new ASInterfaceBusManagerDeviceModel(nonCoDeSysASIVirtualManagerDevice);
                
                connectionPort = new ASIConnectionPort(connector, asInterfaceBusManagerDeviceModel);
            }
            return connectionPort;
        }

        /// <summary>
        /// Precondition: the model must already hold its device, child Guids and implicit
        /// connectors. It is called again for nested devices, which makes the whole subtree load
        /// recursively. Children are handled in the order of ChildObjectGuids.
        /// </summary>
        public void InitializeDeviceModelCollections(IDeviceModel deviceModel)
        {
            // The ASi ports copied from implicit connectors are added before the loop, so they
            // come ahead of the ports found on explicit connector children.
            CopyImplicitConnectorsAsExplicitOnes(deviceModel); // first add connectors!
            Guid[] childrenList = deviceModel.ChildObjectGuids;

            // iterate over all childs of the device to search for device with an explicit connector
            foreach (Guid childGuid in childrenList)
            {
                // The result is dereferenced without a null check, so every child Guid must
                // resolve to an object.
                IMetaObject childMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, childGuid);
                if (childMetaObject.Object is IExplicitConnector)
                {
                    InitializeDeviceFromExplicitConnector(deviceModel, childGuid, childMetaObject, childMetaObject.Object as IExplicitConnector);
                }
                else if (childMetaObject.Object is IDeviceObject)
                {
                    // The child model is built recursively. Only expansion module models are kept
                    // here, and their ports are copied onto this device; other child device models
                    // are discarded.
                    var device = MakeDevice(childMetaObject);
                    var childDeviceModel = GetDeviceModel(device);
                    if (childDeviceModel is IExpansionModuleDeviceModel)
                    {
                        deviceModel.ExpansionModuleDevices.Add((IExpansionModuleDeviceModel)childDeviceModel);
                        CopyPorts(deviceModel, childDeviceModel.ConnectionPorts.ToList());
                    }
                }
                else if (childMetaObject.Object is IPlcLogicObject)
                {
                    //put it in poulist. Good enough at the moment
                    AddApplicationsForPlc(deviceModel, childMetaObject);
                }
                else if(childMetaObject.Object is IHMIApplicationObject)
                {
                    // Only the Guid of an HMI application is recorded; it is not loaded further.
                    deviceModel.HMIApplicationObjectGUIDs.Add(childMetaObject.ObjectGuid);
                }
            }
        }

        /// <summary>
        /// Only implicit connectors on the ASi master interface in the parent role become ports.
        /// Each such port is marked as copied, so it is shown in the ports tab but cannot be
        /// deleted, and it records this device as its root.
        /// </summary>
        private void CopyImplicitConnectorsAsExplicitOnes(IDeviceModel deviceModel)
        {
            var connectionPorts = new List<IConnectionPort>();
            foreach (var connector in deviceModel.ImplicitConnectors)
            {
                // The ASi interface name is matched exactly here, while CreateConnectionPort
                // accepts it as a prefix.
                if (connector.InterfaceName == "Common.ASiMaster"
                    && connector.connectorRole == ConnectorRole.Parent)
                {
                    IConnectionPort connectionPort = CreateConnectionPort(connector.InterfaceName, connector);
                    if (connectionPort != null)
                        connectionPorts.Add(connectionPort);
                }
            }
            // The ports are added only after all of them have been built.
            connectionPorts.ForEach(port =>
                {
                    port.PortIsCopiedFromChildDevice = true; // only for display of ports in the tab; port cannot be deleted
                    port.RootDeviceGuid = deviceModel.ObjectGuid;
                    deviceModel.ConnectionPorts.Add(port);
                });
        }

        /// <summary>
        /// The AS-i part
        /// If the device model is an Expansion module TWDNOI10M3 we have to add automatically the AS-i Master
        /// </summary>
        /// <param name="expansionModuleDeviceModel"></param>
        /// <returns></returns>
        private IExpansionModuleDeviceModel AutomaticallyAddChildDeviceToCurrentlyAddedExpansionModuleDeviceModel(IDeviceModel expansionModuleDeviceModel)
        {
            // The module already has a subdevice (ASi master), so we don't need to set it manualy
            if (expansionModuleDeviceModel.ChildObjectGuids.Count() > 0)
                return null;

            // Applies only to a PLC-type model with one specific original device name. The early
            // return above makes sure a module that already has children is never given a second
            // master.
            if (expansionModuleDeviceModel.DeviceType == DeviceTypes.PLC
                && expansionModuleDeviceModel.OriginalDeviceName == "TWDNOI10M3")
            {
                // Searches the whole device repository, so each expansion module added this way
                // triggers a full catalogue scan.
                List<IMetaDevice> asiMasterDevices = GetSpecificMetaDevicesFromDeviceCatalogByImplicitChildConnector("Zallanex.ASibus");
                // Takes the first catalogue entry named "ASi Master" among devices with an
                // implicit "Zallanex.ASibus" connector; when none exists nothing is added and null
                // is returned.
                IMetaDevice asiMasterDevice = asiMasterDevices.Where(dev => dev.OriginalDeviceName == "ASi Master").FirstOrDefault();

                if (asiMasterDevice != null)
                {
                    // The master is added under the expansion module, passing -1 as the insertion
                    // position.
                    CreateAndAddNewDeviceToParentObject(asiMasterDevice, string.Empty, expansionModuleDeviceModel.ObjectGuid,
                                                    ADD_AS_ROOT_DEVICE);

                    // reinitialize the expansion module
                    return GetExpansionModuleDeviceModel(expansionModuleDeviceModel.ObjectGuid);
                }
            }
            return null;
        }


        /// <summary>
        /// A device description is added once for each matching connector, so a description with
        /// two matching implicit connectors appears twice in the list. Explicit connectors are
        /// ignored.
        /// </summary>
        private List<IMetaDevice> GetSpecificMetaDevicesFromDeviceCatalogByImplicitChildConnector(string connectorInterfaceName)
        {
            var componentManager = ComponentManager.Singleton;
            var deviceRepository = (IDeviceRepository)componentManager.InstanceFactory.GetSystemInstance(typeof(IDeviceRepository).FullName);
            var metaDevices = new List<IMetaDevice>();
            foreach (IDeviceDescription device in deviceRepository.GetAllDevices())
            {
                foreach (_3S.CoDeSys.DeviceObject.IConnector connector in device.Connectors)
                {
                    if (!connector.IsExplicit && connector.Interface == connectorInterfaceName)
                    {
                        metaDevices.Add(new MetaDevice(device));
                    }
                }
                
            }
            return metaDevices;
        }

        /// <summary>
        /// Adds a port for the connector when its interface is known. The interface name then
        /// decides which single Guid field or sub-collection of the model is filled. The checks run
        /// in order, so the first matching branch wins.
        /// </summary>
        private void InitializeDeviceFromExplicitConnector(IDeviceModel deviceModel, Guid guid, IMetaObject childMetaObject, _3S.CoDeSys.DeviceObject.IConnector explicitConnector)
        {
            string interfaceName = explicitConnector.Interface;

            // The connector is read again by Guid here; a null port is simply not added.
            IConnectionPort connectionPort = GetConnectionPort(guid);
            if (connectionPort != null)
            {
                deviceModel.ConnectionPorts.Add(connectionPort);
            }

            // A port is only a SerialConnectionPort when its interface matched one of the serial
            // names in CreateConnectionPort.
            if (connectionPort is SerialConnectionPort)
            {
                //only used for serial ports, to display the tooltip, on which device the serial connection is set (can be the PLC one, or an expansion module one...)
                connectionPort.TooltipText = deviceModel.CustomName;
            }

            // An "Zallanex.Mxxx.XbusEmbedded" connector counts as embedded I/O only when its
            // visible name is one of the three embedded names; other XbusEmbedded connectors fall
            // through to the later checks.
            if (interfaceName.StartsWith("EmbeddedIO") ||
                interfaceName.Equals("Zallanex.Mxxx.IO")
                || interfaceName.Equals("Zallanex.CI32.IO")
                || (interfaceName.Equals("Zallanex.Mxxx.XbusEmbedded")
                    && (explicitConnector.VisibleInterfaceName.Equals("Embedded I/O")
                        || explicitConnector.VisibleInterfaceName.Equals("Embedded Bus")
                        || explicitConnector.VisibleInterfaceName.Equals("Embedded IO"))))
            {
                // If several children match, the Guid of the last one processed is kept. The same
                // field may also be set later by AddTM5Connectors.
                deviceModel.EmbeddedIOGuid = guid;
                AddEmbeddedFunctions(deviceModel, childMetaObject);
            }
            else if (interfaceName.Equals("Zallanex.Mxxx.AnalogIO"))
            {
                deviceModel.EmbeddedAnalogIOGuid = guid;
            }
            else if (interfaceName.Equals("Zallanex.CI32.Local"))
            {
                deviceModel.LocalConnectorsGuid = guid;
                AddLocalConnectors(deviceModel, childMetaObject);
            }
            else if (interfaceName.Equals("Zallanex.M258.ExpertIO"))
            {
                deviceModel.ExpertIOGuid = guid;
                AddExpertIOConnectors(deviceModel, childMetaObject);
            }
            else if (interfaceName.Equals("Zallanex.Mxxx.PCI"))
            {
                AddSlotBusConnectors(deviceModel, childMetaObject);
            }
            else if (interfaceName.StartsWith("Zallanex.Mxxx.Rack"))
            {
                // Rack connectors are used only when the model is an HMI device; on other devices
                // they add nothing.
                if (deviceModel is IHMIDeviceModel)
                {
                    var hmiDeviceModel = deviceModel as IHMIDeviceModel;
                    InitializeExpansionModuleForHMI(childMetaObject, hmiDeviceModel);
                }
            }
            else if (interfaceName.Equals("Zallanex.M258.TM5"))
            {
                // The TM5 handling runs in two passes over the same connector: first the TM5 bus
                // and its embedded modules, then the expansion modules manager, if there is one.
                deviceModel.Tm5Guid = guid;
                AddTM5Connectors(deviceModel, childMetaObject);
                // This method acts only when the connector has exactly one child, and that child
                // is a device of the manager type.
                AddM258SpecificConnectors(deviceModel, childMetaObject);
            }
            else if (interfaceName.Equals("Common.SoftMotion.General"))
            {
                deviceModel.SoftMotionGeneralGuid = guid;
                AddSoftMotionGeneral(deviceModel, childMetaObject);
            }
        }

        /// <summary>
        /// Only the first child of the connector is examined. A connector without children leaves
        /// the model unchanged.
        /// </summary>
        private void AddTM5Connectors(IDeviceModel deviceModel, IMetaObject childMetaObject)
        {
            IMetaObject firstChild = TryGetFirstChild(childMetaObject);
            if (firstChild != null)
            {
                // the model is required to be drawn
                if (deviceModel.TM5.Count == 0)
                {
                    // Exactly one model is put in TM5 so it can be drawn. If the list already has
                    // entries, nothing is added.
                    deviceModel.TM5.Add(new DeviceModel(MakeDevice(firstChild)));
                }

                List<Guid> tm5ChildGuids = firstChild.SubObjectGuids.ToList();
                // Children are matched against three names for embedded I/O, and only the first
                // match is used.
                IEnumerable<IMetaObject> tm5Ems = tm5ChildGuids.Select(guid => GetObject(guid))
                    .Where(obj => obj.Name == "Embedded I/O"
                                  || obj.Name == "Embedded Bus"
                                  || obj.Name == "Embedded IO");

                
                if (tm5Ems.Any())
                {
                    // Overwrites any EmbeddedIOGuid set earlier from the explicit connector
                    // branch.
                    deviceModel.EmbeddedIOGuid = tm5Ems.First().ObjectGuid;
                    List<Guid> childObjectGuids = tm5Ems.First().SubObjectGuids.ToList();

                    List<IMetaObject> tm5Connectors = childObjectGuids.Select(guid => GetObject(guid)).ToList();
                    // Each child of the embedded node is added as an expansion module model,
                    // without InitializeDeviceModelCollections, so its own sub-collections stay
                    // empty. It is not checked that the child is a device.
                    tm5Connectors.ForEach(connector => deviceModel.EmbeddedIOs.Add(
                        new ExpansionModuleDeviceModel(MakeDevice(connector))));
                }
            }
        }

        /// <summary>
        /// FirstOrDefault gives Guid.Empty when there are no children, which turns into a null
        /// result.
        /// </summary>
        private IMetaObject TryGetFirstChild(IMetaObject metaObject)
        {
            Guid firstChildGuid = (from guid in metaObject.SubObjectGuids.ToList()
                                   select guid).FirstOrDefault();
            if (firstChildGuid != Guid.Empty)
            {
                return GetObject(firstChildGuid);
            }

            return null;
        }

        /// <summary>
        /// Records the logic node and adds every application object below it in child order. The
        /// application whose Guid equals the project's active application is also marked active
        /// before being added.
        /// </summary>
        private void AddApplicationsForPlc(IDeviceModel deviceModel, IMetaObject childMetaObject)
        {
            deviceModel.PLCLogicNodeGuid = childMetaObject.ObjectGuid;

            foreach (Guid childGuid in childMetaObject.SubObjectGuids)
            {
                IMetaObject subMetaObject = GetObject(childGuid);
                if (subMetaObject.Object is IApplicationObject)
                {
                    DeviceApplication application = new DeviceApplication(subMetaObject);

                    InitDeviceApplicationObject(application);
                    // Read on each iteration; when no application matches, no application is
                    // marked active.
                    Guid activeGuid = project.ActiveApplication;
                    if (application.ObjectGuid == activeGuid)
                    {
                        deviceModel.SetApplicationAsActive(application);
                    }
                
                    deviceModel.DeviceApplications.Add(application);
                }
            }
        }

        /// <summary>
        /// Returns whatever the object manager gives for the Guid, which callers use without a null
        /// check.
        /// </summary>
        private IMetaObject GetObject(Guid guid)
        {
            return SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid);
        }

        /// <summary>
        /// The cast requires GetDeviceModel to have taken its default path with a non-empty parent.
        /// Any other model type makes the cast throw.
        /// </summary>
        private void AddExpansionModulesConnectors(IDeviceModel deviceModel, IDevice expansionModule)
        {
            // update the guid also here (because of the ASI case different to the other ports added by the insertion notification)
            var expansionModuleDeviceModel = (ExpansionModuleDeviceModel)GetDeviceModel(expansionModule);
            // Overwrites the parent Guid set by GetDeviceModel with the HMI device, because that
            // device owns the rack connector.
            expansionModuleDeviceModel.GuidOfDeviceThisIsAnExpansionTo = deviceModel.ObjectGuid;
            deviceModel.ExpansionModuleDevices.Add(expansionModuleDeviceModel);
            CopyPorts(deviceModel, expansionModuleDeviceModel.ConnectionPorts.ToList());
        }

        /// <summary>
        /// Lifts the contents of a single expansion modules manager up onto the parent device:
        /// embedded functions, expansion modules and ports. The manager model itself is never added
        /// to the parent.
        /// </summary>
        private void AddM258SpecificConnectors(IDeviceModel deviceModel, IMetaObject childMetaObject)
        {
            // With zero children or with more than one child, nothing is done.
            if (childMetaObject.SubObjectGuids.Count() == 1)
            {
                var expansionModulesManagerGuid = childMetaObject.SubObjectGuids.First();
                IMetaObject expansionModulesManagerMetaObject =
                    SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, expansionModulesManagerGuid);
                if (expansionModulesManagerMetaObject.Object is IDeviceObject)
                {
                    Device expansionModulesManagerDevice = MakeDevice(expansionModulesManagerMetaObject);
                    DeviceModel expansionModulesManagerDeviceModel = new DeviceModel(expansionModulesManagerDevice);
                    // Other device types below the connector are ignored.
                    if(expansionModulesManagerDeviceModel.DeviceType == DeviceTypes.To_X_Manager)
                    {
                        InitializeDeviceModelCollections(expansionModulesManagerDeviceModel);
                        // The manager is initialized before its collections are copied, so those
                        // collections are already filled with its children.
                        deviceModel.M258_ExpansionModules_Manager_Guid = expansionModulesManagerGuid;
                   
                        foreach (var embeddedFunction in expansionModulesManagerDeviceModel.EmbeddedFunctions)
                        {
                            deviceModel.EmbeddedFunctions.Add(embeddedFunction);
                        }
                        foreach (var expansionModuleDevice in expansionModulesManagerDeviceModel.ExpansionModuleDevices)
                        {
                            expansionModuleDevice.GuidOfDeviceThisIsAnExpansionTo = deviceModel.ObjectGuid;
                            deviceModel.ExpansionModuleDevices.Add(expansionModuleDevice);
                        }           
                        foreach (var connectionPort in expansionModulesManagerDeviceModel.ConnectionPorts)
                        {
                            // Ports re-parented this way are shown read only and point to the
                            // parent device as their root.
                            connectionPort.PortIsCopiedFromChildDevice = true; // shows as read only
                            connectionPort.RootDeviceGuid = deviceModel.ObjectGuid;
                            deviceModel.ConnectionPorts.Add(connectionPort);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Every slot connector gets its own InterfaceBusConnector, even when it has no device
        /// children.
        /// </summary>
        private void AddSlotBusConnectors(IDeviceModel deviceModel, IMetaObject childMetaObject)
        {
            ExplicitConnector explicitConnector = new ExplicitConnector(childMetaObject);
            var interfaceBusConnector = new InterfaceBusConnector(explicitConnector);
            deviceModel.InterfaceBusConnectors.Add(interfaceBusConnector);

            // Every device child of the slot connector is loaded as a full model and listed as a
            // slot device. Its implicit connectors then decide which ports are shown on the
            // parent.
            foreach (Guid slotBusDeviceModelGuid in childMetaObject.SubObjectGuids)
            {
                IMetaObject slotBusDeviceModelChildMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, slotBusDeviceModelGuid);
                if (slotBusDeviceModelChildMetaObject.Object is IDeviceObject)
                {
                    IDeviceModel childOfSlotBusDevice = GetDeviceModel(slotBusDeviceModelChildMetaObject.ObjectGuid);
                    interfaceBusConnector.SlotDevices.Add(childOfSlotBusDevice);

                    foreach (IExplicitAndImplicitConnector connector in childOfSlotBusDevice.ImplicitConnectors)
                    {
                        IConnectionPort connectionPort = null;
                        // Serial ports are matched by interface prefix; tooltip and child name
                        // both show the slot device's name.
                        if (connector.InterfaceName.StartsWith("Zallanex.Mxxx.Serial"))
                        {
                            connectionPort = new SerialConnectionPort(connector, getPortManagerOfPort);
                            connectionPort.TooltipText = childOfSlotBusDevice.CustomName;
                            connectionPort.ChildDeviceName = childOfSlotBusDevice.CustomName;
                        }
                        else if (connector.InterfaceName.Equals("Zallanex.Mxxx.PCI"))
                        {
                            // The slot interface is shared by more than one kind of module, so
                            // only connectors named "Profibus DP" or "Profibus" create a port. The
                            // slot device is passed as the port manager through an as-cast, which
                            // gives null when the device is not an IPortManager.
                            if (connector.Name.Equals("Profibus DP") || connector.Name.Equals("Profibus"))
                            {
                                connectionPort = new ProfibusConnectionPort(connector, childOfSlotBusDevice as IPortManager);
                                connectionPort.TooltipText = connector.Name;
                                connectionPort.ChildDeviceName = childOfSlotBusDevice.CustomName;
                            }
                        }
                        
                        // Ports whose connector has any role other than parent go to
                        // VirtualConnectionPorts instead of ConnectionPorts.
                        if (connectionPort != null)
                        {
                            connectionPort.PortIsCopiedFromChildDevice = true; // shows as read only
                            connectionPort.RootDeviceGuid = deviceModel.ObjectGuid;
                            // M258 NIM and MIO have the same InterfaceName (Mxxx.PCI)
                            // VirtualConnectionPorts (other connector roles) hold ports which must be connected but are not available ports to use.
                            // There should be no user interaction mean to the VirtualPorts
                            if (connector.connectorRole == ConnectorRole.Parent)
                            {
                                deviceModel.ConnectionPorts.Add(connectionPort);
                            }
                            else
                            {
                                deviceModel.VirtualConnectionPorts.Add(connectionPort);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each device child becomes a DeviceModel in ExpertIOs and is then initialized
        /// recursively; children that are not devices are skipped.
        /// </summary>
        private void AddExpertIOConnectors(IDeviceModel deviceModel, IMetaObject childMetaObject)
        {
            foreach (Guid guid in childMetaObject.SubObjectGuids)
            {
                IMetaObject childMetaObject2 = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid);
                if (childMetaObject2.Object is IDeviceObject)
                {
                    Device device = MakeDevice(childMetaObject2);
                    DeviceModel expertIODeviceModel = new DeviceModel(device);
                    deviceModel.ExpertIOs.Add(expertIODeviceModel);
                    // Initialization runs after the model has been added to the list, so the list
                    // already holds the model while it is being filled.
                    InitializeDeviceModelCollections(expertIODeviceModel);
                }
            }
        }

        /// <summary>
        /// GetDeviceModel returns null for objects that are not devices, hidden devices and missing
        /// objects; only non-null models are listed.
        /// </summary>
        private void AddLocalConnectors(IDeviceModel deviceModel, IMetaObject childMetaObject)
        {
            foreach (Guid guid in childMetaObject.SubObjectGuids)
            {
                 IDeviceModel localDeviceModel = GetDeviceModel(guid);
                 if (localDeviceModel != null)
                 {
                     // Support for Local devices here
                     deviceModel.LocalConnectorDevices.Add(localDeviceModel);
                 }
            }
        }

        /// <summary>
        /// Embedded functions are plain DeviceModels built without
        /// InitializeDeviceModelCollections, so their own child collections stay empty.
        /// </summary>
        private void AddEmbeddedFunctions(IDeviceModel deviceModel, IMetaObject childMetaObject)
        {
            foreach (Guid guid in childMetaObject.SubObjectGuids)
            {
                IMetaObject childMetaObject2 = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid);
                if (childMetaObject2.Object is IDeviceObject)
                {
                    Device device = MakeDevice(childMetaObject2);
                    DeviceModel embeddedDeviceModel = new DeviceModel(device);
                    deviceModel.EmbeddedFunctions.Add(embeddedDeviceModel);
                }
            }
        }

        /// <summary>
        /// Same pattern as AddEmbeddedFunctions, but the models go to SoftMotionGeneral.
        /// </summary>
        private void AddSoftMotionGeneral(IDeviceModel deviceModel, IMetaObject childMetaObject)
        {
            foreach (Guid guid in childMetaObject.SubObjectGuids)
            {
                IMetaObject childMetaObject2 = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid);
                if (childMetaObject2.Object is IDeviceObject)
                {
                    Device device = MakeDevice(childMetaObject2);
                    DeviceModel embeddedDeviceModel = new DeviceModel(device);
                    deviceModel.SoftMotionGeneral.Add(embeddedDeviceModel);
                }
            }
        }

        /// <summary>
        /// Only POU objects are collected, and a POU named "HiddenPOU" is left out.
        /// </summary>
        private void InitDeviceApplicationObject(IDeviceApplication deviceApplication)
        {
            foreach (Guid childGuid in deviceApplication.ChildGuids)
            {
                IMetaObject subMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, childGuid);

                if (subMetaObject.Object is IPOUObject) // necessary for download options!
                {
                    POUObject pouObject = new POUObject(subMetaObject);

                    if (!pouObject.Name.Equals("HiddenPOU"))
                    {
                        deviceApplication.PouObjects.Add(pouObject);
                    }
                }
            }
        }

        /// <summary>
        /// Records the rack connector Guid on the HMI model. Each device child is then handled as
        /// an expansion module of the HMI, and its ports are copied onto the HMI.
        /// </summary>
        private void InitializeExpansionModuleForHMI(IMetaObject childMetaObject, IHMIDeviceModel hmiDeviceModel)
        {
            hmiDeviceModel.ExpansionBusConnectorGuid = childMetaObject.ObjectGuid;
            
            foreach (Guid guid in childMetaObject.SubObjectGuids)
            {
                IMetaObject childMetaObject2 = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid);
                if (childMetaObject2.Object is IDeviceObject)
                {
                    Device expansionModule = MakeDevice(childMetaObject2);
                    AddExpansionModulesConnectors(hmiDeviceModel, expansionModule);
                }
            }
        }

        /// <summary>
        /// When a network bus is directly added to an IDeviceModel we have to manually init the children
        /// </summary>
        /// <param name="networkBus"></param>
        public void InitializeBusDeviceModelObjects(INetworkBus networkBus)
        {
            // Runs for every device child in order. The action before adding is called for each
            // one, even when the child's model is null or is not a bus device and so is not added.
            Guid[] childrenList = networkBus.ChildObjectGuids;

            foreach (Guid guid in childrenList)
            {
                IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid);
                if (metaObject.Object is IDeviceObject)
                {
                    IDevice device = MakeDevice(metaObject);
                    IDeviceModel slaveDeviceModel = GetDeviceModel(device.ObjectGuid);

                    // Called before the child is added, so the bus can prepare for each directly
                    // added device.
                    networkBus.PerformActionBeforeADeviceWasDirectlyAdded();

                    if (slaveDeviceModel is IBusDeviceModel)
                        networkBus.AddObjectToBus((slaveDeviceModel as IBusDeviceModel));
                    
                    // Once a child triggers blocking, the bus stays blocked; later children never
                    // unblock it here.
                    if (networkBus.BusIsBlockedWhenDeviceIsDirectlyAdded)
                        networkBus.IsBusBlocked = true;
                }
            }
        }

        /// <summary>
        /// Returns null for missing objects, objects that are not devices and hidden devices.
        /// Otherwise the model comes from the type switch and is fully initialized.
        /// </summary>
        public IDeviceModel GetDeviceModel(Guid deviceGUID)
        {
            int handle = project.Handle;
            IMetaObject metaObject = SystemInstances.ObjectMgr.GetObjectToRead(handle, deviceGUID);

            IDeviceModel deviceModel = null;

            if (metaObject != null)
            {
                // Hidden devices are checked here, so they never produce a model and never show up
                // in any child collection built from this method.
                if (metaObject.Object is IDeviceObject && !IsHiddenDevice(metaObject.Object as IDeviceObject))
                {
                    IDevice device = MakeDevice(metaObject);
                    deviceModel = GetDeviceModel(device);
                }
            }
            return deviceModel;
        }

        /// <summary>
        /// A null device is reported as not hidden. Any IHiddenObject counts as hidden, and so does
        /// a device whose attribute equals "true" in any case, such as "TRUE".
        /// </summary>
        public static bool IsHiddenDevice(IDeviceObject deviceObject)
        {
            bool hidden = false;
            if (deviceObject != null)
            {
                if (deviceObject is IHiddenObject || String.Compare(deviceObject.Attributes[IntegratedVisualizationDeviceAttribute], "true", true) == 0)
                {
                    hidden = true;
                }
            }
            return hidden;
        }

        /// <summary>
        /// Chooses the model class from device.Type. Bus managers fill their children through
        /// InitializeBusDeviceModelObjects, while all other models use
        /// InitializeDeviceModelCollections. Both calls recurse back into GetDeviceModel for child
        /// devices.
        /// </summary>
        private IDeviceModel GetDeviceModel(IDevice device)
        {
            IDeviceModel deviceModel;
            // Bus manager models built here get a null connection port, unlike those from
            // CreatePortManager.
            switch (device.Type)
            {
                // CANmaster is also a port manager, but it takes his bus manager child inside
                case CAN_OPEN_MANAGER:
                    deviceModel = new CANOpenMangerDeviceModel(device, null);
                    InitializeBusDeviceModelObjects(deviceModel as INetworkBus);
                    break;
                // Modbus SL bus is also a port manager, but it takes his bus manager child inside
                // TRADOC : ID 14355
                case MODBUS_SL_MANAGER:
                    // Only a device whose family list contains this entry is treated as a bus
                    // manager with children; any other device of this type becomes a generic
                    // serial bus model with no children initialized.
                    if (device.DeviceFamilies.Contains("4122:1050")) 
                    {
                        deviceModel = new ModbusManagerDeviceModel(device, null);
                        // Modbus SL bus is also a port manager, but it takes his bus manager child inside.
                        // When adding a modules (for example adding ATV320) inside a given EmbeddedBus_New or Moxxx
                        // we have to register for a better link reconstruction
                        InitializeBusDeviceModelObjects(deviceModel as INetworkBus);
                    }
                    else
                    {
                        // modbus sl generic device
                        deviceModel = new GenericSerialBusDeviceModel(device);
                    }
                    break;
                // Aecc bus is also a port manager, but it takes his bus manager child inside
                case AECC_MANAGER:
                    if (device.DeviceFamilies.Contains("4122:1050"))
                    {
                        var aeccDeviceModel = new Ascii_ManagerDeviceModel(device);
                        InitializeDeviceModelCollections(aeccDeviceModel);

                        deviceModel = aeccDeviceModel;
                    }
                    else
                    {
                        // aecc generic device
                        deviceModel = new GenericSerialBusDeviceModel(device);
                    }
                    break;
                case GARDENORNETWORK_MANAGER:
                    if (device.DeviceFamilies.Contains("4122:1050"))
                    {
                        deviceModel = new GardeNorNetworkManagerDeviceModel(device);
                        InitializeDeviceModelCollections(deviceModel);
                    }
                    else
                    {
                        // GardenorNetwork generic device
                        deviceModel = new GenericSerialBusDeviceModel(device);
                    }
                    break;
                case HMI_DEVICEMODEL:
                    deviceModel = new HMIDeviceModel(device) ;
                    InitializeDeviceModelCollections(deviceModel);
                    break;
                case ASI_SLAVE_DEVICEMODEL:
                    deviceModel = new ASISlaveDeviceModel(device);
                    InitializeDeviceModelCollections(deviceModel);
                    break;
                // TRADOC : ID 14355
                case MODBUS_PROTOCOL_DRIVER_DTM:
                    deviceModel = new ModbusCommunicationDTMDeviceModel(device);
                    InitializeDeviceModelCollections(deviceModel);
                    break;

                case REMOTE_DEVICEMODEL:
                    deviceModel = new RemoteDeviceModel(device);
                    InitializeDeviceModelCollections(deviceModel);
                    break;
                case ETHERNET_MASTER:
                    deviceModel = new ModbusMasterEthernetBusManagerDeviceModel(device, null);
                    InitializeBusDeviceModelObjects(deviceModel as INetworkBus);
                    break;
                case MODBUS_TCP_SLAVE_MANAGER:
                    deviceModel = new ModbusTCPSlaveManagerDeviceModel(device);
                    InitializeDeviceModelCollections(deviceModel);
                    break;
                case MODBUS_TCP_SLAVE_AT_ETHERNET_MASTER:
                    deviceModel = new ModbusTCPSlaveAtEthernetMasterDeviceModel(device);
                    InitializeDeviceModelCollections(deviceModel);
                    break;
                case MODBUS_MASTER:
                    deviceModel = new ModbusMasterDeviceModel(device, null);
                    // Modbus SL bus is also a port manager, but it takes his bus manager child inside.
                    // When adding a modules (for example adding ATV320) inside a given EmbeddedBusShl
                    // we have to register for a better link reconstruction
                    InitializeBusDeviceModelObjects(deviceModel as INetworkBus);
                    break;
                case MODBUS_SERVER:
                    deviceModel = new ModbusSlaveDeviceModel(device);
                    InitializeDeviceModelCollections(deviceModel);
                    break;
                
                default:
                    // Any unlisted type with a parent becomes an expansion module model pointing
                    // to that parent. A device without a parent becomes a plain DeviceModel. Both
                    // are initialized.
                    if (device.ParentGuid != Guid.Empty)
                    {
                        deviceModel = new ExpansionModuleDeviceModel(device) { GuidOfDeviceThisIsAnExpansionTo = device.ParentGuid };
                        InitializeDeviceModelCollections(deviceModel);
                    }
                    else
                    {
                        deviceModel = new DeviceModel(device);
                        InitializeDeviceModelCollections(deviceModel);
                    }
                    break;
            }

            return deviceModel;
        }

        /// <summary>
        /// Adds the catalogue device at the top level with a generated unique name; returns null
        /// when adding fails.
        /// </summary>
        public IDeviceModel CreateAndAddNewTopLevelDevice(IMetaDevice catalogeDevice)
        {
            return CreateAndAddNewDeviceToParentObject(catalogeDevice, string.Empty, Guid.Empty, ADD_AS_ROOT_DEVICE);
        }

        public IDeviceModel CreateAndAddNewTopLevelDevice(IMetaDevice catalogeDevice, string deviceName)
        {
            return CreateAndAddNewDeviceToParentObject(catalogeDevice, deviceName, Guid.Empty, ADD_AS_ROOT_DEVICE);
        }

        /// <summary>
        /// Loads the module, and may add a child master to it automatically. It then attaches the
        /// module to the device and copies its ports there. The returned list is the module's own
        /// port collection, so it holds the same port objects that were copied.
        /// </summary>
        public IList<IConnectionPort> AddExpansionModule(IDeviceModel deviceModel, Guid expansionModulGuid)
        {
            IExpansionModuleDeviceModel expansionModuleDeviceModel = GetExpansionModuleDeviceModel(expansionModulGuid);
            // When a master was added automatically, the module is loaded again so the returned
            // model includes the new child and its ports.
            IExpansionModuleDeviceModel autoChildDeviceModel = AutomaticallyAddChildDeviceToCurrentlyAddedExpansionModuleDeviceModel(expansionModuleDeviceModel);

            if (autoChildDeviceModel != null)
                expansionModuleDeviceModel = autoChildDeviceModel;

            deviceModel.ExpansionModuleDevices.Add(expansionModuleDeviceModel);

            // make the expansion module aware to which main device it belongs, because it will be used when using a remove shortcut
            // ( remove button shortcut must only be available on leaf's of the device tree)
            expansionModuleDeviceModel.GuidOfDeviceThisIsAnExpansionTo = deviceModel.ObjectGuid;
            // CopyPorts marks each port as copied, but unlike the other copies it does not set
            // RootDeviceGuid.
            CopyPorts(deviceModel, expansionModuleDeviceModel.ConnectionPorts.ToList());
            return expansionModuleDeviceModel.ConnectionPorts;
        }

        /// <summary>
        /// Adds each port to the target and flags it as copied, in the order given. Ports are
        /// shared by reference, not duplicated.
        /// </summary>
        private static void CopyPorts(IDeviceModel targetDeviceModel, List<IConnectionPort> portsToCopy)
        {
            portsToCopy.ForEach(port =>
                {
                    targetDeviceModel.ConnectionPorts.Add(port);
                    port.PortIsCopiedFromChildDevice = true; // only for display...
                });
        }

        /// <summary>
        /// Removes the module's ports from the parent by reference and drops every expansion module
        /// entry with the same Guid. The parent's collections are changed but the project is not.
        /// </summary>
        public ICollection<IConnectionPort> RemoveExpansionModule(IDeviceModel parentDevice, IDeviceModel deviceModelToBeRemoved)
        {
            // ToList takes a snapshot of the ports, so the removal does not iterate over a
            // collection that is changing.
            deviceModelToBeRemoved.ConnectionPorts.ToList().ForEach(
                port => parentDevice.ConnectionPorts.Remove(port));

            // The matches are collected before being removed, because removing while iterating the
            // collection would be invalid.
            parentDevice.ExpansionModuleDevices.
                Where( module => module.ObjectGuid == deviceModelToBeRemoved.ObjectGuid).
                ToList().
                ForEach( module => parentDevice.ExpansionModuleDevices.Remove(module) );

            // We need the ports of this expansion module afterwards, because it will be deleted now...
            return deviceModelToBeRemoved.ConnectionPorts;
        }
    }
}
