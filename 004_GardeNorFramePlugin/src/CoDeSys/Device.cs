/*
 * Wraps one project object whose content is read as a CoDeSys device, exposing its identification,
 * catalogue data, image and type flags. Almost every property re-reads the device on each access;
 * only the image is cached, and it is built lazily. Version updates and device changes are
 * delegated to injected services keyed by the object's Guid. The region at the end walks the
 * project tree below the device: PLC logic, then application, task configuration and the task
 * named MAST. Through the object manager it finds or creates each missing node, and AddNewPOU
 * wraps the whole chain in one compound undo action.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using _3S.CoDeSys.ApplicationObject;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.PlcLogicObject;
using _3S.CoDeSys.POUObject;
using _3S.CoDeSys.TaskConfig;
using GardeNor.Frame.Plugin.CoDeSys.Configuration;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    public class Device : IDevice, IDeviceInformation
    {
        /// <summary>
        /// Every property reads through this object, and its ProjectHandle and ObjectGuid address
        /// all object manager calls.
        /// </summary>
        private readonly IMetaObject metaObject;
        private readonly IUpdateDeviceVersion updateDeviceVersion;
        private readonly IChangeDevice changeDevice;

        public Device(IMetaObject metaObject, IUpdateDeviceVersion updateDeviceVersion, IChangeDevice changeDevice)
        {
            this.metaObject = metaObject;
            this.updateDeviceVersion = updateDeviceVersion;
            this.changeDevice = changeDevice;
        }

        /// <summary>
        /// Builds a fresh collection on each read, so changes to the returned collection do not
        /// reach the device.
        /// </summary>
        public Collection<IExplicitAndImplicitConnector> ImplicitConnectors
        {
            get
            {
                return InitDeviceConnectors();
            }
        }
        
		public List<string> DeviceFamilies
		{
			get
			{
                return ((IDeviceObject)metaObject.Object).DeviceInfo.Families.ToList();
			}
		}

		private Collection<IExplicitAndImplicitConnector> InitDeviceConnectors()
		{
            Collection<IExplicitAndImplicitConnector> resultSet = new Collection<IExplicitAndImplicitConnector>();

            IConnectorCollection connCollection = ((IDeviceObject)metaObject.Object).Connectors;

            foreach (_3S.CoDeSys.DeviceObject.IConnector conn in connCollection)
            {
                // Explicit connectors are skipped, so a device whose connectors are all explicit
                // yields an empty collection.
                if (!conn.IsExplicit)
                {
                    resultSet.Add(new InternalConnector(conn));
                    
                }
            }
            return resultSet;
		}

        public Guid ObjectGuid
        {
            get { return metaObject.ObjectGuid; }
        }
		
        public int Type
        {
            get
            {
				IDeviceObject deviceObject = metaObject.Object as IDeviceObject;

                // In simulation mode the identification without simulation is used. For example,
                // an IDeviceObject5 with SimulationMode true returns
                // DeviceIdentificationNoSimulation.Type; any other device returns
                // DeviceIdentification.Type.
                if (deviceObject is IDeviceObject5)
                {
                    IDeviceObject5 deviceObject5 = (IDeviceObject5)deviceObject;
                    if (deviceObject5.SimulationMode)
                    {
                        return deviceObject5.DeviceIdentificationNoSimulation.Type;
                    }
                }
                
                return deviceObject.DeviceIdentification.Type;
            }
        }

        public Guid ParentGuid
        {
            get
            {
                return metaObject.ParentObjectGuid;
            }
        }

        public bool CheckNameIsValid(string name)
        {
            IDeviceObject selectedDevice = metaObject.Object as IDeviceObject;
            return selectedDevice.CheckName(name);
        }

        public bool IsVersionUpdateable
        {
            get
            {
                // The update and change services keep the state; this class only passes its
                // ObjectGuid through.
                return updateDeviceVersion.IsUpdateable(ObjectGuid);
            }
        }

        public void UpdateVersion()
        {
            updateDeviceVersion.UpdateVersion(ObjectGuid);
        }

        public bool IsDeviceChangeable
        {
            get
            {
                return changeDevice.IsChangeable(ObjectGuid);
            }
        }

        public void ChangeDevice()
        {
            changeDevice.Change(ObjectGuid);
        }

        public bool IsOldVersion
        {
            get
            {
                return updateDeviceVersion.IsOldVersion(ObjectGuid);
            }
        }
		
		public string OriginalDeviceName
		{
			get
			{
				IDeviceObject deviceObject = metaObject.Object as IDeviceObject;
				return deviceObject.DeviceInfo.Name;
			}
		}
		
		public string DefaultInstanceName
		{
			get
			{
				IDeviceObject deviceObject = metaObject.Object as IDeviceObject;
				// Returns null when the object is not a device, has no DeviceInfo, or its info
				// does not implement IDeviceInfo2.
				if (deviceObject != null && deviceObject.DeviceInfo != null)
				{
					if (deviceObject.DeviceInfo is IDeviceInfo2)
					{
						return (deviceObject.DeviceInfo as IDeviceInfo2).DefaultInstanceName;
					}
				}
				return null;
			}
		}
		
		public string Vendor
		{
			get
			{
				IDeviceObject deviceObject = metaObject.Object as IDeviceObject;
				return deviceObject.DeviceInfo.Vendor;
			}
		}
		
		public string Description
		{
			get
			{
				IDeviceObject deviceObject = metaObject.Object as IDeviceObject;
				return deviceObject.DeviceInfo.Description;
			}
		}
		
		public string CustomName
		{
			get
			{
                return metaObject.Name;
			}

            // Setting the name renames the object in the project through the object manager; no
            // local field is kept.
            set
            {
                ChangeCustomDeviceName(value);
            }
		}

        public string DeviceVersion
        {
            get
            {
                IDeviceObject device = metaObject.Object as IDeviceObject;
                return device.DeviceIdentification.Version;
            }
        }
		
		public string DeviceId
		{
			get
			{
				IDeviceObject device = metaObject.Object as IDeviceObject;
				return device.DeviceIdentification.Id;
			}
		}

        private void ChangeCustomDeviceName(string value)
        {
            SystemInstances.ObjectMgr.RenameObject(metaObject.ProjectHandle, ObjectGuid, value);
        }
		
		public string OrderNumber
		{
			get
			{
				IDeviceObject deviceObject = (metaObject.Object as IDeviceObject);
				return deviceObject.DeviceInfo.OrderNumber;
			}
		}

        public Guid[] ChildGuids
        {
            get { 
                return metaObject.SubObjectGuids;
            }
        }
		
        public int ProjectHandle
        {
            get
            {
                return metaObject.ProjectHandle;
            }
        }

        /// <summary>
        /// Convert the <see cref="IDeviceObject"/> image into the needed WPF image.
        /// </summary>
        private Image ConvertImage()
        {
            // The device image is saved as PNG into memory and decoded back as a WPF bitmap. If
            // the device has no image, a bundled placeholder is loaded, chosen by IsDTMDevice.
            System.Drawing.Image codesysDeviceImage = ((IDeviceObject)metaObject.Object).DeviceInfo.Image;
            Image deviceImage = new Image();
           
            if (codesysDeviceImage != null)
            {
                Stream stream = new MemoryStream();
                codesysDeviceImage.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                // Save leaves the stream at its end; rewinding lets the decoder read the image
                // from the start.
                stream.Position = 0;
                BitmapDecoder pngDecoder = new PngBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                BitmapSource bitmapSource = pngDecoder.Frames[0];
                deviceImage.Source = bitmapSource;
            }
            else
            {
                BitmapImage image = new BitmapImage();
                // BitmapImage only accepts UriSource between BeginInit and EndInit.
                image.BeginInit();
                // Because we could not get the Device Image we need to load our own.
                if (!IsDTMDevice)
                { 
                    image.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/NoDeviceImage.png");
                }
                else
                {
                    image.UriSource = new Uri("pack://application:,,,/GardeNor.Frame.Plugin;component/Resources/NoDeviceImageDTM.png");
                }
                image.EndInit();
                // The Tag marks the returned Image as a placeholder, which callers can compare
                // with NO_DEVICE_PIC.
                deviceImage.Tag = NO_DEVICE_PIC;
                deviceImage.Source = image;
            }

            return deviceImage;
        }

        /// <summary>
        /// Null means not yet built; assigning null through the setter makes the next read convert
        /// the image again.
        /// </summary>
        private Image deviceImage = null;
        public Image DeviceImage
        {
            get
            {
                if (deviceImage == null)
                {
                    deviceImage = ConvertImage();
                }
                return deviceImage;
            }
            set { deviceImage = value; }
        }

        public int Index
        {
            get
            {
                return metaObject.Index;
            }
        }

        /// <summary>
        /// The CodeSYS internal constant name
        /// </summary>
        public static string NO_DEVICE_PIC = "NoDevicePic";

        /// <summary>
        /// Check if the device is a DTM Device
        /// </summary>
        public bool IsDTMDevice
        {
            get
            {
                // True exactly when the device has a "dtmProgID" attribute; a null attribute
                // lookup gives false.
                bool result = true;
                IDeviceObject deviceObject = metaObject.Object as IDeviceObject;
                
                if (deviceObject.Attributes["dtmProgID"] == null)
                {
                    result = false;
                }

                return result;
            }
        }

        public bool IsControllerDevice
        {
            get
            {
                IDeviceObject deviceObject = metaObject.Object as IDeviceObject;
                if (deviceObject != null)
                {
                    return DeviceObjectHelper.CheckIfControllerDevice(deviceObject.DeviceIdentification);
                }
                return false;
            }
        }

		public bool IsHMIDevice
        {
            get
            {
                IDeviceObject deviceObject = metaObject.Object as IDeviceObject;
                if (deviceObject != null)
                {
                    return DeviceObjectHelper.CheckIfHMIDevice(deviceObject.DeviceIdentification);
                }
                return false;
            }
        }

        public bool IsInSimulationMode
        {
            get
            {
                bool result = false;
                IDeviceObject deviceObject = metaObject.Object as IDeviceObject;
                // Devices that do not implement IDeviceObject4 are reported as not simulating.
                if (deviceObject is IDeviceObject4)
                {
                    IDeviceObject4 deviceObject4 = (IDeviceObject4)deviceObject;
                    result = deviceObject4.SimulationMode;
                }
                return result;
            }
        }

        /// <summary>
        ///  determina if the device is reserved in the hardwarelist
        /// </summary>
        public bool IsHiddenDevice 
        {
            get
            {
                IDeviceObject deviceObject = metaObject.Object as IDeviceObject;
                // Returns false when the object is not a device; otherwise the hardware-list check
                // in DeviceCreator decides.
                return deviceObject != null && DeviceCreator.IsHiddenDevice(deviceObject);
            } 
        }

        /// <summary>
        /// Reads the node identified by guid, not this device, and asks it which interfaces could
        /// be inserted at the slot after its current children. For example, a node with 3 children
        /// is queried with 3 and returns true if the array is non-empty. Nodes that are neither
        /// devices nor explicit connectors give false.
        /// </summary>
        public bool SupportsFurtherExpansionModules(Guid guid)
        {
            if (metaObject!=null)
            {
                IMetaObject explicitMetaObject = SystemInstances.ObjectMgr.GetObjectToRead(metaObject.ProjectHandle, guid);
                if (explicitMetaObject!=null)
                {
                    string[] possibleInterfacesForInsert = null;
                    if (explicitMetaObject.Object is IDeviceObject)
                    {
                        possibleInterfacesForInsert = (explicitMetaObject.Object as IDeviceObject).GetPossibleInterfacesForInsert(explicitMetaObject.SubObjectGuids.Length);
                    }
                    else if (explicitMetaObject.Object is IExplicitConnector)
                    {
                        possibleInterfacesForInsert = (explicitMetaObject.Object as IExplicitConnector).GetPossibleInterfacesForInsert(explicitMetaObject.SubObjectGuids.Length);
                    }
                    
                    if (possibleInterfacesForInsert != null && possibleInterfacesForInsert.Length > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        #region Change Local IPC drive

        /// <summary>
        /// Only looks up nodes and never creates them: returns Guid.Empty if there is no PLC logic
        /// child or no application below it.
        /// </summary>
        public Guid ApplicationObjectGuid
        {
            get
            {
                Guid plcLogicGuid = GetPLCLogicGuid();
                if (plcLogicGuid != Guid.Empty)
                {
                    Guid applicationGuid = GetApplicationObjectGuid(plcLogicGuid);
                    return applicationGuid;
                }
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Returns the Guid of the new or existing POU, or Guid.Empty if a step fails. Exceptions
        /// are logged and swallowed, and EndCompoundAction in finally closes the undo group in
        /// every case.
        /// </summary>
        public Guid AddNewPOU(string pouName, Guid guidImplementationLanguage)
        {
            Guid newPOUObjectGuid = Guid.Empty;

            IUndoManager undoManager = SystemInstances.ObjectMgr.GetUndoManager(metaObject.ProjectHandle);

            if (metaObject != null && undoManager != null)
            {
                try
                {
                    undoManager.BeginCompoundAction(new Loc("Project:AddNewPOU_CompoundAction_txt").Text);

                    Guid plcLogicGuid = GetPLCLogicGuid();
                    Guid applicationGuid = Guid.Empty;

                    if (plcLogicGuid != Guid.Empty)
                    {
                        applicationGuid = GetApplicationObjectGuid(plcLogicGuid);
                    }

                    // A device without a PLC logic node gets nothing created, and Guid.Empty is
                    // returned.
                    if (applicationGuid == Guid.Empty && plcLogicGuid != Guid.Empty)
                    {
                        // Only runs when a PLC logic node was found; that node becomes the parent.
                        applicationGuid = CreateApplicationObject(plcLogicGuid);
                    }

                    if (applicationGuid != Guid.Empty)
                    {
                        newPOUObjectGuid = CreatePOUObject(applicationGuid, pouName, guidImplementationLanguage);
                    }

                    if (newPOUObjectGuid != Guid.Empty)
                    {
                        // Reached both for a newly created POU and for an existing one with the
                        // same name; MAST calls it once either way.
                        Guid taskConfigObjectGuid = AddTaskConfig(applicationGuid);
                        // The task configuration is found or created first; the POU is then added
                        // only to the MAST task.
                        if (taskConfigObjectGuid != Guid.Empty)
                        {
                            AddPOUToMainTask(taskConfigObjectGuid, pouName);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logging.Log.Error(e);
                }
                finally
                {
                    undoManager.EndCompoundAction();
                }
            }

            return newPOUObjectGuid;
        }

        /// <summary>
        /// Get the guid of the plc logic object
        /// From this object we get the guid of the application object
        /// and all other objects under the device node like the library manager
        /// </summary>
        private Guid GetPLCLogicGuid()
        {
            Guid plcLogicObjectGuid = Guid.Empty;

            // Only direct children of the device are searched, and the first one whose type
            // implements IPlcLogicObject wins.
            Guid[] deviceSubObjects = SystemInstances.ObjectMgr.GetMetaObjectStub(
                metaObject.ProjectHandle, metaObject.ObjectGuid).SubObjectGuids;

            // Get the plc logic node
            foreach (var subObjectGuid in deviceSubObjects)
            {
                if (typeof(IPlcLogicObject).IsAssignableFrom(SystemInstances.ObjectMgr.GetMetaObjectStub(
                    metaObject.ProjectHandle, subObjectGuid).ObjectType))
                {
                    plcLogicObjectGuid = subObjectGuid;
                    break;
                }
            }

            return plcLogicObjectGuid;
        }

        /// <summary>
        /// Get the guid of the application object
        /// </summary>
        /// <param name="plcLogicObjectGuid">The guid of the plc logic object in the project</param>
        /// <returns>The guid of the application object</returns>
        private Guid GetApplicationObjectGuid(Guid plcLogicObjectGuid)
        {
            Guid applicationObjectGuid = Guid.Empty;

            // Same first-match search one level down: the first direct child of the PLC logic node
            // implementing IApplicationObject.
            Guid[] plcLogicSubObjects = SystemInstances.ObjectMgr.GetMetaObjectStub(
                metaObject.ProjectHandle, plcLogicObjectGuid).SubObjectGuids;

            // Get the application object node
            foreach (var subObjectGuid in plcLogicSubObjects)
            {
                if (typeof(IApplicationObject).IsAssignableFrom(SystemInstances.ObjectMgr.GetMetaObjectStub(
                    metaObject.ProjectHandle, subObjectGuid).ObjectType))
                {
                    applicationObjectGuid = subObjectGuid;
                    break;
                }
            }

            return applicationObjectGuid;
        }

        private Guid GetTaskConfigObjectGuid(Guid applicationGuid)
        {
            Guid taskConfigObjectGuid = Guid.Empty;

            IMetaObjectStub applicationMetaObject = SystemInstances.ObjectMgr.GetMetaObjectStub(
                metaObject.ProjectHandle, applicationGuid);

            // A Guid that does not refer to an application object yields Guid.Empty without
            // searching.
            if (applicationMetaObject != null && typeof(IApplicationObject).IsAssignableFrom(applicationMetaObject.ObjectType))
            {
                Guid[] plcLogicSubObjects = applicationMetaObject.SubObjectGuids;

                // Get the application object node
                foreach (var subObjectGuid in plcLogicSubObjects)
                {
                    if (typeof(ITaskConfigObject).IsAssignableFrom(SystemInstances.ObjectMgr.GetMetaObjectStub(
                        metaObject.ProjectHandle, subObjectGuid).ObjectType))
                    {
                        taskConfigObjectGuid = subObjectGuid;
                        break;
                    }
                }
            }

            return taskConfigObjectGuid;
        }

        private Guid CreateApplicationObject(Guid plcLogicObjectGuid)
        {
            Guid applicationObjectGuid = Guid.Empty;
            IObject objectForCreation = ComponentManager.Singleton.CreateInstance(GUID_APPLICATIONOBJECT) as IObject;
            if (objectForCreation != null)
            {
                // The new node is named "Application" and placed under the PLC logic node with a
                // freshly generated Guid.
                applicationObjectGuid = SystemInstances.ObjectMgr.AddObject(metaObject.ProjectHandle, plcLogicObjectGuid, Guid.NewGuid(), objectForCreation, "Application", -1);
            }
            return applicationObjectGuid;
        }

        /// <summary>
        /// Component type ids passed to ComponentManager.CreateInstance to create application, POU
        /// and task configuration objects.
        /// </summary>
        private static readonly Guid GUID_APPLICATIONOBJECT = new Guid("{639B491F-5557-464c-AF91-1471BAC9F549}");
        private static readonly Guid GUID_POUOBJECT = new Guid("{6F9DAC99-8DE1-4efc-8465-68AC443B7D08}");
        private static readonly Guid GUID_TASKCONFIGOBJECT = new Guid("{AE1DE277-A207-4a28-9EFB-456C06BD52F3}");

        private Guid CreatePOUObject(Guid applicationObjectGuid, string pouName, Guid guidImplementationLanguage)
        {
            Guid newPOUObjectGuid = Guid.Empty;

            Guid[] applicationSubObjects = SystemInstances.ObjectMgr.GetMetaObjectStub(
                metaObject.ProjectHandle, applicationObjectGuid).SubObjectGuids;

            // Check if POU exists
            foreach (var subObjectGuid in applicationSubObjects)
            {
                IMetaObjectStub metaObjectForCheck = SystemInstances.ObjectMgr.GetMetaObjectStub(
                    metaObject.ProjectHandle, subObjectGuid);

                // A match needs both an exact, case-sensitive name and a POU type. A non-POU child
                // with the same name is ignored, and a new POU is then created beside it.
                if (metaObjectForCheck.Name == pouName &&
                    typeof(IPOUObject).IsAssignableFrom(metaObjectForCheck.ObjectType))
                {
                    newPOUObjectGuid = subObjectGuid;
                    break;
                }
            }

            // Create POU if not exists
            if (newPOUObjectGuid == Guid.Empty)
            {
                IPOUObject pouCreated = (IPOUObject)ComponentManager.Singleton.CreateInstance(GUID_POUOBJECT);
                if (pouCreated != null && pouCreated.Interface != null && pouCreated.Interface is _3S.CoDeSys.VarDeclObject.ITextVarDeclObject && (pouCreated.Interface as _3S.CoDeSys.VarDeclObject.ITextVarDeclObject).TextDocument != null)
                {
                    (pouCreated.Interface as _3S.CoDeSys.VarDeclObject.ITextVarDeclObject).TextDocument.Text = "PROGRAM " + pouName + "\r\nVAR\r\nEND_VAR";
                    pouCreated.Implementation = POUServices.GetImplementationLanguageObject(guidImplementationLanguage);
                    // If the implementation language cannot be resolved, nothing is added and
                    // Guid.Empty is returned.
                    if (pouCreated.Implementation != null)
                    {
                        newPOUObjectGuid = SystemInstances.ObjectMgr.AddObject(metaObject.ProjectHandle, applicationObjectGuid, Guid.NewGuid(), pouCreated, pouName, -1);
                    }
                }
            }

            return newPOUObjectGuid;
        }

        public Guid AddTaskConfig(Guid applicationObjectGuid)
        {
            // Reuses an existing task configuration; a new one is named with the localised text.
            Guid taskConfigObjectGuid = GetTaskConfigObjectGuid(applicationObjectGuid);
            if (taskConfigObjectGuid == Guid.Empty)
            {
                IObject objectForCreation = ComponentManager.Singleton.CreateInstance(GUID_TASKCONFIGOBJECT) as IObject;
                if (objectForCreation != null)
                {
                    taskConfigObjectGuid = SystemInstances.ObjectMgr.AddObject(metaObject.ProjectHandle, applicationObjectGuid,
                        Guid.NewGuid(), objectForCreation, new Loc("Project:TaskConfiguration_txt").Text, -1);
                }
            }

            return taskConfigObjectGuid;
        }

        private void AddPOUToMainTask(Guid taskConfigObjectGuid, string pouName)
        {
            Guid[] taskConfigSubObjects = SystemInstances.ObjectMgr.GetMetaObjectStub(
                metaObject.ProjectHandle, taskConfigObjectGuid).SubObjectGuids;

            foreach (var subObjectGuid in taskConfigSubObjects)
            {
                IMetaObjectStub metaObjectForCheck = SystemInstances.ObjectMgr.GetMetaObjectStub(
                    metaObject.ProjectHandle, subObjectGuid);

                // Only a task named exactly "MAST" is used; if there is none, the POU is not
                // scheduled and nothing is reported.
                if (metaObjectForCheck.Name == "MAST" &&
                    typeof(ITaskObject).IsAssignableFrom(metaObjectForCheck.ObjectType))
                {
                    ITaskObject taskObject = SystemInstances.ObjectMgr.GetObjectToModify(metaObject.ProjectHandle, subObjectGuid).Object as ITaskObject;
                    if (taskObject != null)
                    {
                        // Checks existing entries by name so a POU is added to the task at most
                        // once.
                        if (!taskObject.POUs.Cast<IPou>().Any(pou => pou.Name == pouName))
                        {
                            taskObject.POUs.Add(taskObject.CreatePOU(pouName));
                        }
                        // The task is written back even when nothing was added, and the loop stops
                        // after the first MAST.
                        SystemInstances.ObjectMgr.SetObject(taskObject.MetaObject, true);
                        break;
                    }
                }
            }
        }
        #endregion
    }
}
