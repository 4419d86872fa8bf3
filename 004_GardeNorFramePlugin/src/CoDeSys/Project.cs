/*
 * Wraps a CoDeSys core project behind the plugin's domain IProject interface. Through it the rest
 * of the plugin can list devices, add and remove objects, store the machine layout, and drive
 * CoDeSys dialogs, editors and views without reaching into CoDeSys internals. The constructor
 * subscribes to the core project's path and dirty events and re-raises them through PathChanged
 * and DirtyChanged. Device creation, expansion modules, connection ports and device-model
 * collections are handed to a DeviceCreator built from the same core project and the same version
 * and change services. Object reads and writes go through either SystemInstances.ObjectMgr or an
 * object manager fetched from the ComponentManager, identified by the project's Handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.CoDeSys.Configuration;
using IO = System.IO;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using GardeNor.Frame.Plugin.Domain;
using JaldeMex.M_SolutionDesigner.VijeoDesignerIntegration;
using System.ComponentModel;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.LibManObject;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.NavigatorControl;
using _3S.CoDeSys.ObjectCommands;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    /// <summary>
    /// The purpose of InterfaceProject is to have a logic СoDeSys project, to be able to
	///  prepare, preconfigure, initialize a project without using private members from СoDeSys project
	///
    /// </summary>
    /// <remarks></remarks>
    public class Project : Domain.IProject
    {
        /// <summary>
        /// Raised with this wrapper as the argument, not the core project, each time the core
        /// project reports a path change.
        /// </summary>
        public event Action<Domain.IProject> PathChanged;

        /// <summary>
        /// Passed as the insertion position when AddNewObject and OpenAddObjectDialog add a device
        /// under a parent. It is also compared with Handle before the machine layout is written.
        /// </summary>
        private const Int32 ADD_AS_ROOT_DEVICE = -1;
        /// <summary>
        /// Component GUID used to create the managed library manager in AddStandardLibrary.
        /// </summary>
        private static readonly Guid GUID_MANAGEDLIBRARYMANAGER = new Guid("{2846AD45-4AB1-4511-8FB7-FA0376C588D6}");


        /// <summary>
        /// GUID to mark a folder as "Devices".
        /// </summary>
        /// <remarks></remarks>
        public static readonly Guid DEVICE_REPOSITORY_GUID = new Guid("{07710466-08C3-40fb-9676-E4A3AEF77B77}");
        /// <summary>
        /// Name of the auxiliary file entry inside the project that holds the machine layout. It is
        /// read by ReadMachineLayoutIntoStream and written by WriteMachineLayoutFromStream.
        /// </summary>
        public const string LAYOUT_FILE_NAME = "MachineLayout";
        public const string LAYOUT_IMAGE_FILE_NAME = "MachineLayoutImage";
        public const string PROJECT_FILE_EXTENSION = ".project";
        /// <summary>
        /// View factory GUID used to find the device navigator views that
        /// HighlightSelectedSvNodeInDevicesView updates.
        /// </summary>
        private readonly Guid DEVICE_NAVIGATOR_FACTORY = new Guid("{D9B2B2CC-EA99-4c3b-AA42-1E5C49E65B84}");
        /// <summary>
        /// Component GUID of the add-object service that OpenClassicAddObjectDialog invokes.
        /// </summary>
        private readonly Guid ADDOBJECT_SERVICE_GUID = new Guid("22c27ae6-4e33-497b-9097-1b46837e4290");
        /// <summary>
        /// Component GUID of the device catalogue. A fresh instance is created on each
        /// DeviceCatalog read and on each OpenAddObjectDialog call.
        /// </summary>
        private readonly Guid DEVICE_REPOSITORY_CONTROL_GUID = new Guid("{4BB6CA9B-E6CF-4e9e-A78F-FABEA0310516}");
        /// <summary>
        /// Component GUID that BringVijeoDesignerIntoFront uses to obtain a modeless editor view
        /// factory.
        /// </summary>
        private static readonly Guid HMI_APPLICATION_OBJECTEDITOR_FACTROY = new Guid("{099E35BF-0463-4f14-A2B2-5953644CA973}");
        /// <summary>
        /// The wrapped core project. Path, handle, dirty state, selection and active application
        /// are all read from or written to it.
        /// </summary>
        private readonly _3S.CoDeSys.Core.IProject realProject;
        private readonly IUpdateDeviceVersion updateDeviceVersion;
        private readonly IChangeDevice changeDevice;
        private readonly DeviceCreator deviceCreator;
        /// <summary>
        /// One view model shared by every add-object dialog this project opens. Its Busy helper
        /// also wraps device creation after the dialog closes.
        /// </summary>
        private NewGUIAddObjectViewModel addObjectViewModel;
        /// <summary>
        /// Backing delegate for the DirtyChanged event. The custom add and remove accessors store
        /// handlers here, and realProject_DirtyChanged invokes it.
        /// </summary>
        private Action dirtyChanged;

        /// <summary>
        /// Hooks the core project's events before the DeviceCreator is built, so path and dirty
        /// changes are forwarded as soon as the wrapper exists.
        /// </summary>
        public Project(_3S.CoDeSys.Core.IProject realProject, IUpdateDeviceVersion updateDeviceVersion, IChangeDevice changeDevice)
        {
            this.realProject = realProject;
            this.updateDeviceVersion = updateDeviceVersion;
            this.changeDevice = changeDevice;
            this.realProject.PathChanged += new ProjectChangedEventHandler(realProject_PathChanged);
            this.realProject.DirtyChanged += new ProjectChangedEventHandler(realProject_DirtyChanged);
            deviceCreator = new DeviceCreator(realProject, updateDeviceVersion, changeDevice);
            addObjectViewModel = new NewGUIAddObjectViewModel();
        }

        /// <summary>
        /// Forwards the notification without the project argument. Nothing happens when no handler
        /// is attached.
        /// </summary>
        private void realProject_DirtyChanged(_3S.CoDeSys.Core.IProject project)
        {
            if (dirtyChanged != null)
            {
                dirtyChanged();
            }
        }

        public string Name
        {
            // Strips the directory and extension from Path. For example, "Line1.project" gives
            // "Line1".
            get { return IO.Path.GetFileNameWithoutExtension(Path); }
        }

        public int Handle
        {
            // The core project's handle. Every object manager call in this class that targets the
            // project passes it.
            get { return realProject.Handle; }
        }

        public Guid ActiveApplication
        {
            get { return realProject.ActiveApplication; }
        }

        public string Path
        {
            get { return this.realProject.Path; }
            // The setter writes through to the core project. This wrapper's PathChanged fires only
            // when the core project raises its own PathChanged event.
            set { realProject.Path = value; }
        }

        /// <summary>
        /// The name of the hardware profile used by CoDeSys for this project.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public string ProfileName
        {
            // Reads the globally active profile from the ComponentManager rather than from this
            // project, so every Project instance returns the same value.
            get { return _3S.CoDeSys.Core.Components.ComponentManager.Singleton.ActiveProfileName; }
        }

        public bool IsDirty
        {
            get { return realProject.Dirty; }
        }

        public void SetDirty()
        {
            // Only marks the core project dirty. Listeners on DirtyChanged are notified when the
            // core project raises its own dirty event.
            this.realProject.SetDirty();
        }

        /// <summary>
        /// Custom accessors keep the handlers in the private dirtyChanged field, which
        /// realProject_DirtyChanged invokes.
        /// </summary>
        public event Action DirtyChanged
        {
            add { dirtyChanged += value; }
            remove { dirtyChanged -= value; }
        }

        /// <summary>
        /// Returns false both when the core Save reports failure and when it throws. A thrown
        /// exception is logged and shown to the user as an error prompt, not rethrown.
        /// </summary>
        public bool Save()
        {
            bool success = false;

            try
            {
                success = realProject.Save();
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                UserMessage.PromptError(ex.Message);
            }

            return success;
        }

        /// <summary>
        /// Gets all CoDeSys Devices in project.
        /// </summary>
        /// <value></value>
        /// <returns>List(Of IDevice).</returns>
        /// <remarks></remarks>
        public IList<Domain.Configuration.IDevice> Devices
        {
            get
            {
                // A new list is built on every read, so callers receive a snapshot and each read
                // rescans the whole project.
                List<Domain.Configuration.IDevice> devices = new List<Domain.Configuration.IDevice>();

                // Walks every object in the project. Only device objects become entries; any other
                // object type is skipped.
                Guid[] guids = SystemInstances.ObjectMgr.GetAllObjects(Handle);
                foreach (Guid guid in guids)
                {
                    // we try to read the MetaObject from the project:

                    IMetaObject metaObj = SystemInstances.ObjectMgr.GetObjectToRead(Handle, guid);
                    // The test is on the loaded payload, not the meta object. For example, a
                    // project with five objects of which two are devices yields a list of two.
                    if (metaObj.Object is IDeviceObject)
                    {
                        // we create a IDevice:

                        Device device = deviceCreator.MakeDevice(metaObj);
                        devices.Add(device);
                    }

                }

                return devices;
            }
        }

        /// <summary>
        /// Gets the project information.
        /// </summary>
        /// <returns>An IProjectInformation object.</returns>
        /// <remarks></remarks>
        public IProjectInformation GetProjectInformation()
        {
            // A new ProjectInformation with its own service is created on every call.
            return new ProjectInformation(this, new ProjectInformationService());
        }

        private void realProject_PathChanged(_3S.CoDeSys.Core.IProject project)
        {
            OnPathChanged();
        }

        /// <summary>
        /// The event argument is this wrapper, so subscribers can compare it with other domain
        /// projects.
        /// </summary>
        private void OnPathChanged()
        {
            if (this.PathChanged != null)
            {
                this.PathChanged(this);
            }
        }

        /// <summary>
        /// Gets or sets the currently selected devices in the project.
        ///  This logic acts as a shim to CoDeSys, it delegates all calls
        ///  to the CoDeSys project.
        /// </summary>
        /// <value></value>
        /// <returns></returns>
        /// <remarks></remarks>
        public ISVNode[] SelectedSVNodes
        {
            // Both accessors pass straight through to the core project; the array is handed over
            // as given.
            set { realProject.SelectedSVNodes = value; }
            get { return realProject.SelectedSVNodes; }
        }

        /// <summary>
        /// Checks if an object can be removed from a project.
        /// </summary>
        /// <param name="deviceModel">Device model of the object.</param>
        /// <returns><see langword="True"/> if the device can be removed,
        /// otherwise <see langword="false"/>.</returns>
        /// <remarks></remarks>
        public bool CheckIfObjectCanBeRemoved(IDeviceModel deviceModel)
        {
            // Decides whether the parent's relationship constraints would still hold without this
            // device. It builds the parent's child list minus the device, then asks the parent
            // object to check itself against its own parent and those remaining children. A device
            // whose ParentObjectGuid is Guid.Empty is always reported as removable.
            IObjectManager objectManager = GetObjectManager();
            if (deviceModel.ParentObjectGuid != Guid.Empty)
            {
                IObject theObj, parentObj;
                IMetaObject parentMetaObj = objectManager.GetObjectToRead(Handle, deviceModel.ParentObjectGuid);

                // The array is one slot smaller than the parent's sub-object count because the
                // device being removed is left out. The fill loop therefore relies on the device
                // GUID being one of the parent's sub-objects. For example, a parent with 4
                // sub-objects gives an array of 3.
                IObject[] childObjects = new IObject[parentMetaObj.SubObjectGuids.Count() - 1];
                //Get SubObjects and don`t add ignored object (because this object may be deleted and we need not check it)
                if (parentMetaObj.Object != null)
                {
                    theObj = parentMetaObj.Object;

                    // o counts the slots filled so far, so the remaining children are packed from
                    // index 0.
                    int o = 0;
                    foreach (Guid o_guid in parentMetaObj.SubObjectGuids)
                    {
                        if (o_guid != deviceModel.ObjectGuid)
                        {
                            childObjects[o++] = objectManager.GetObjectToRead(Handle, o_guid).Object;
                        }
                    }//foreach (Guid o_guid in parentMetaObj.SubObjectGuids)

                    //Try to get parent object
                    parentObj = null;
                    // For a top-level parent, CheckRelationships receives null as that parent's
                    // own parent.
                    if (parentMetaObj.ParentObjectGuid != Guid.Empty)
                    {
                        parentObj = objectManager.GetObjectToRead(Handle, parentMetaObj.ParentObjectGuid).Object;
                    }

                    // Any non-zero result is taken to mean removal would break a constraint, and
                    // the method returns false. If the parent has no loaded object, the check is
                    // skipped and true is returned.
                    int constraintCount = theObj.CheckRelationships(parentObj, childObjects);

                    if(constraintCount != 0)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same check as the device-model overload, but it starts from a GUID and tolerates missing
        /// meta objects. An unknown GUID, a missing parent or a parent without an object all return
        /// true. A child that can't be read is skipped, which leaves a null slot at the end of the
        /// array.
        /// </summary>
        public bool CheckIfObjectCanBeRemoved(Guid guid)
        {
            IObjectManager objectManager = GetObjectManager();
            IMetaObject metaObj = objectManager.GetObjectToRead(Handle, guid);
            if (metaObj != null && metaObj.ParentObjectGuid != Guid.Empty)
            {
                IMetaObject parentMetaObj = objectManager.GetObjectToRead(Handle, metaObj.ParentObjectGuid);
                if (parentMetaObj != null)
                {
                    Guid[] guids = parentMetaObj.SubObjectGuids;
                    // Sized one less than the parent's sub-object count, on the same reasoning as
                    // the other overload.
                    IObject[] childObjects = new IObject[guids.Length - 1];
                    int counter = 0;
                    foreach (Guid o_guid in guids)
                    {
                        if (o_guid != guid)
                        {
                            IMetaObject child = objectManager.GetObjectToRead(Handle, o_guid);
                            if (child != null)
                                childObjects[counter++] = child.Object;
                        }
                    }
                    IObject parentObj = null;
                    if (parentMetaObj.ParentObjectGuid != Guid.Empty)
                    {
                        IMetaObject parentmeta = objectManager.GetObjectToRead(Handle, parentMetaObj.ParentObjectGuid);
                        if (parentmeta != null)
                            parentObj = parentmeta.Object;
                    }

                    // The constraint check runs on the parent object. Without a loaded parent
                    // object nothing is checked and the device counts as removable.
                    if (parentMetaObj.Object != null)
                    {
                        int constraintsCount = parentMetaObj.Object.CheckRelationships(parentObj, childObjects);
                        if (constraintsCount != 0)
                            return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Deletes a device from the СoDeSys project.
        /// </summary>
        /// <param name="deviceGuid"></param>
        /// <returns></returns>
        /// <remarks></remarks>
        public bool RemoveDeviceFromProject(Guid deviceGuid)
        {
            // Each listed failure of RemoveObject is logged, shown to the user and turned into
            // false. Exception types not listed propagate to the caller.
            IObjectManager objectManager = GetObjectManager();

            try
            {
                objectManager.RemoveObject(Handle, deviceGuid);
            }
            catch (DeleteObjectConstraintException dex)
            {
                Log.Error(dex);

                UserMessage.PromptError(string.Format(new Loc("Project:Remove_DeviceFromParent_NotAllowed_Msg").Text));
                return false;

            }
            catch (InvalidObjectGuidException ioex)
            {
                Log.Error(ioex);

                // The localised message receives the device GUID as its first format argument.
                UserMessage.PromptError(string.Format(new Loc("Project:Remove_InvalidObjectGuidException_Msg").Text, deviceGuid));
                return false;

            }
            catch (ObjectReadOnlyException roex)
            {
                Log.Error(roex);

                UserMessage.PromptError(roex.Message);
                return false;
            }
            catch (ApplicationException appEx)
            {
                Log.Error(appEx);

                UserMessage.PromptError(appEx.Message);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the CoDeSys object manager.
        /// </summary>
        /// <value></value>
        /// <returns>An IObjectManager interface.</returns>
        /// <remarks></remarks>
        private static IObjectManager GetObjectManager()
        {
            // Fetched from the component manager on every call. The "as" cast yields null if the
            // returned instance does not implement IObjectManager.
            IObjectManager objectManager = _3S.CoDeSys.Core.Components.ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IObjectManager).FullName) as IObjectManager;

            return objectManager;
        }

        /// <summary>
        /// Reads the machine layout into a stream
        /// </summary>
        /// <param name="layout"></param>
        /// <remarks></remarks>
        public void ReadMachineLayoutIntoStream(IO.Stream layout)
        {
            // When no layout entry exists, the stream is left untouched, so the caller reads
            // nothing.
            if (GetObjectManager().ExistsAuxiliaryFileEntry(Handle, LAYOUT_FILE_NAME))
            {
                GetObjectManager().GetAuxiliaryFileEntry(Handle, LAYOUT_FILE_NAME, layout);
                // Rewinds after the object manager has written into the stream, so the caller can
                // read the layout from the start.
                layout.Position = 0;
            }
        }

        /// <summary>
        /// Writes the machine layout from stream
        /// </summary>
        /// <param name="layout">Stream which generated machine layout</param>
        /// <param name="allowSetDirty">Allow Machine Configuration to be saved</param>
        /// <remarks></remarks>
        public void WriteMachineLayoutFromStream(IO.Stream layout, Boolean allowSetDirty)

        {
            // Rewinds first so the whole stream is stored, wherever the caller left its position.
            layout.Position = 0;
            // The write, and any dirty marking, is skipped entirely when Handle equals -1.
            if (Handle != ADD_AS_ROOT_DEVICE)
            {
                GetObjectManager().PutAuxiliaryFileEntry(this.Handle, Project.LAYOUT_FILE_NAME, layout);

                // The flag decides whether storing the layout also marks the core project as
                // having unsaved changes.
                if (allowSetDirty)
                    realProject.SetDirty();
            }
        }

        /// <summary>
        /// Non-CoDeSys devices do not touch the CoDeSys project. DevicesService builds the model
        /// only from the meta device's type, custom name and GUID.
        /// </summary>
        public INonCoDeSysDeviceModel CreateNewNonCoDeSysDeviceModel(Domain.Configuration.IMetaDevice nonCoDeSysMetaDevice)
        {
            int deviceType = nonCoDeSysMetaDevice.Type;
            Guid deviceGuid = nonCoDeSysMetaDevice.ObjectGuid;
            String customName = nonCoDeSysMetaDevice.CustomName;

            return DevicesService.CreateNewNonCoDeSysDeviceModel(deviceType, customName, deviceGuid);
        }

        /// <summary>
        /// Only InvalidObjectGuidException is caught: the user is told which GUID failed and null
        /// is returned. Other exceptions propagate.
        /// </summary>
        public IDeviceModel CreateAndAddNewDeviceObject(Domain.Configuration.IMetaDevice catalogeDevice)
        {
            try
            {
                return deviceCreator.CreateAndAddNewTopLevelDevice(catalogeDevice);
            }
            catch (InvalidObjectGuidException ex)
            {
                Log.Error(ex);
                UserMessage.PromptError(string.Format(new Loc("Project:CreateDevice_InvalidObjectGuidException_Msg").Text, catalogeDevice.ObjectGuid));
                return null;
            }
        }

        /// <summary>
        /// This method and the ones that follow down to RemoveExpansionModule pass their arguments
        /// unchanged to the shared DeviceCreator.
        /// </summary>
        public IDeviceModel CreateAndAddNewDeviceToParentObject(GardeNor.Frame.Plugin.Domain.Configuration.IMetaDevice catalogueDevice, string newDeviceCustomName, Guid parentObjectGuid, int deviceInsertionPosition)
        {
            return deviceCreator.CreateAndAddNewDeviceToParentObject(catalogueDevice, newDeviceCustomName, parentObjectGuid, deviceInsertionPosition);
        }

        public IList<Domain.Configuration.IConnectionPort> AddExpansionModule(IDeviceModel deviceModel, Guid expansionModulGuid)
        {
            return this.deviceCreator.AddExpansionModule(deviceModel, expansionModulGuid);
        }

        public void RemoveExpansionModule(IDeviceModel parentDeviceModel, IDeviceModel deviceModelToBeRemoved)
        {
            this.deviceCreator.RemoveExpansionModule(parentDeviceModel, deviceModelToBeRemoved);
        }

        /// <summary>
        /// Selects the object in three places: the core project's selected nodes, the CoDeSys
        /// devices view through SelectSVNode, and every device navigator view. If the GUID has no
        /// node in the devices structured view, nothing changes.
        /// </summary>
        public void SelectNodeInDevicesStructuredView(Guid objectGuid)
        {
            //select node in structured view
            IStructuredView structView = SystemInstances.ObjectMgr.GetStructuredView(Handle, StructuredView.FOLDER_DEVICE_GUID);

            ISVNode node = structView.GetNode(objectGuid);
            if (node != null)
            {
                ISVNode[] sels = new ISVNode[] { node };
                this.realProject.SelectedSVNodes = sels;

                //select node in devices view (CoDeSys)
                this.realProject.SelectSVNode(node, true);

                this.HighlightSelectedSvNodeInDevicesView(node);
            }
        }

        /// <summary>
        /// First item of SelectedSVNodes
        /// </summary>
        public Guid FirstSelectedSVNodeGuidInCurrentProject
        {
            get
            {
                // FirstOrDefault returns null when nothing is selected, and that case is reported
                // as Guid.Empty.
                ISVNode svNode = this.realProject.SelectedSVNodes.FirstOrDefault();
                if (svNode == null)
                    return Guid.Empty;
                else
                    return svNode.ObjectGuid;
            }
        }

        //select isvNode in device view
        private void HighlightSelectedSvNodeInDevicesView(ISVNode isvNode)
        {
            // Updates every view from the navigator factory that implements INavigatorControl; any
            // other view from that factory is ignored.
            IView[] views = SystemInstances.Engine.Frame.GetViews(this.DEVICE_NAVIGATOR_FACTORY);
            foreach (IView view in views)
            {
                if (view is INavigatorControl)
                {
                    INavigatorControl navigator = view as INavigatorControl;
                    navigator.SelectedSVNodes = new ISVNode[] { isvNode };
                }
            }
        }

        /// <summary>
        /// Selects the HMI device, then opens an editor on the first of the device's HMI
        /// application objects. It stops silently if the factory is not an
        /// IModelessEditorViewFactory, if the device lists no HMI application GUIDs, or if the
        /// first one is not an IHMIApplicationObject. Only the first GUID is ever used.
        /// </summary>
        public void BringVijeoDesignerIntoFront(IDeviceModel hmiDeviceModel)
        {
            this.SelectNodeInDevicesStructuredView(hmiDeviceModel.ObjectGuid);
            object com = ComponentManager.Singleton.CreateInstance(HMI_APPLICATION_OBJECTEDITOR_FACTROY);
            if (com is IModelessEditorViewFactory)
            {
                IModelessEditorViewFactory hmiApplicationObjectEditorViewFact = com as IModelessEditorViewFactory;

                if (hmiDeviceModel.HMIApplicationObjectGUIDs.Count > 0)
                {
                    IMetaObject hmiApplicationMO = SystemInstances.ObjectMgr.GetObjectToRead(this.Handle, hmiDeviceModel.HMIApplicationObjectGUIDs.First());
                    if (hmiApplicationMO.Object is IHMIApplicationObject)
                    {
                        IEditorView editorView = hmiApplicationObjectEditorViewFact.Create();
                        IEditor editor = editorView as IEditor;
                        if (editor != null)
                        {
                            // The editor is bound to the application object through the project
                            // handle and the object GUID.
                            editor.SetObject(this.Handle, hmiApplicationMO.ObjectGuid);
                        }
                    }
                }
            }
        }

        public IExpansionModuleDeviceModel GetExpansionModuleDeviceModel(Guid expansionModuleGuid)
        {
            return this.deviceCreator.GetExpansionModuleDeviceModel(expansionModuleGuid);
        }

        public Domain.Configuration.IConnectionPort GetConnectionPort(Guid connectionPortGuid)
        {
            return this.deviceCreator.GetConnectionPort(connectionPortGuid);
        }

        public IDeviceModel GetDeviceModel(Guid deviceGUID)
        {
            return this.deviceCreator.GetDeviceModel(deviceGUID);
        }

        /// <summary>
        /// Pairs with SetModifiedObject: fetch a writable meta object here, change it, then hand it
        /// back so the object manager stores the change.
        /// </summary>
        public IMetaObject GetObjectToModify(Guid objectGuid)
        {
            return SystemInstances.ObjectMgr.GetObjectToModify(this.Handle, objectGuid);
        }

        public void SetModifiedObject(IMetaObject metaObject)
        {
            // Stores the modified meta object back through the object manager.
            SystemInstances.ObjectMgr.SetObject(metaObject, true, null);
        }

        public IMetaObject GetObjectFromGuid(Guid objectGuid)
        {
            // Read-only counterpart of GetObjectToModify, going through the component-manager
            // object manager instead of SystemInstances.
            IMetaObject metaObject = GetObjectManager().GetObjectToRead(Handle, objectGuid);

            return metaObject;
        }

        public IDeviceCatalogue DeviceCatalog
        {
            get
            {
                // Creates a new catalogue instance on every read; the result is not cached.
                IDeviceCatalogue deviceCatalog = (IDeviceCatalogue)ComponentManager.Singleton.CreateInstance(DEVICE_REPOSITORY_CONTROL_GUID);
                return deviceCatalog;
            }
        }

        public IUpdateDeviceVersion UpdateDeviceVersion
        {
            get { return this.updateDeviceVersion; }
        }

        public IChangeDevice ChangeDevice
        {
            get { return this.changeDevice; }
        }

        /// <summary>
        /// Applies only when the context object is an explicit connector. It collects the
        /// connector's main interface plus its additional interfaces, but only if more devices may
        /// still be added, so the list can be empty. Null is returned for every other context, and
        /// OpenAddObjectDialog uses that to pick the plain dialog.
        /// </summary>
        public string[] CreateFilterForAddDeviceDialog(ref IMetaObject contextMetaObject)
        {
            if (contextMetaObject.Object is IExplicitConnector)
            {
                List<string> interfaceList = new List<string>();

                //preconfigured connection manager
                ExplicitConnector explicitConnector = new ExplicitConnector(contextMetaObject);
                if (explicitConnector.IsPossibleToAddFurtherDevices)
                {
                    interfaceList.Add(explicitConnector.InterfaceName);
                    explicitConnector.AdditionalInterfaces.ForEach(interfaceList.Add);
                }

                //set contextObject as parent so that the devices for the connection manager are shown in the dialog
                contextMetaObject = GetObjectManager().GetObjectToRead(Handle, contextMetaObject.ParentObjectGuid);

                return interfaceList.ToArray();
            }//if expicit conector

            return null;
        }

        /// <summary>
        /// Non-CoDeSys meta devices only get a model. Any other device is created in the project
        /// under contextGuid, using the meta device's custom name and the -1 insertion position.
        /// </summary>
        public IDeviceModel AddNewObject(GardeNor.Frame.Plugin.Domain.Configuration.IMetaDevice deviceToAdd, Guid contextGuid)
        {
            IDeviceModel newDevice = null;

            if (!(deviceToAdd is INonCoDeSysMetaDevice))
            {
                newDevice = this.CreateAndAddNewDeviceToParentObject(deviceToAdd, deviceToAdd.CustomName, contextGuid, ADD_AS_ROOT_DEVICE);

            }
            else
            {
                newDevice = this.CreateNewNonCoDeSysDeviceModel(deviceToAdd);
            }

            return newDevice;
        }

        /// <summary>
        /// Returns null at once for an empty GUID. Otherwise it selects the node, builds the
        /// catalogue and context, and opens a connection-manager dialog when a filter exists. It
        /// aborts with an error when the classic tree is empty and new-GUI devices are hidden,
        /// shows the dialog modally, and adds the chosen device on confirmation.
        /// </summary>
        public IDeviceModel OpenAddObjectDialog(Guid objectGuid,
                                                    string dialogTitle,
                                                    bool showNewGUIspecificDevices)
        {
            if (objectGuid == Guid.Empty)
                return null;

            this.SelectNodeInDevicesStructuredView(objectGuid);

            IDeviceModel newlyAddedDeviceModel = null;
            IDeviceCatalogue deviceCatalog = (IDeviceCatalogue)ComponentManager.Singleton.CreateInstance(DEVICE_REPOSITORY_CONTROL_GUID);
            IMetaObject contextMetaObject = GetObjectManager().GetObjectToRead(this.Handle, objectGuid);

            NewGUIAddObjectDialog addObjectDialog;
            string[] interfaceFilter = CreateFilterForAddDeviceDialog(ref contextMetaObject);
            if (interfaceFilter != null)
            {
                addObjectDialog = new NewGUIAddObjectDialog(deviceCatalog, contextMetaObject, updateDeviceVersion, changeDevice, interfaceFilter, addObjectViewModel);
                addObjectDialog.TypeOfObject = NewGUIAddObjectDialog.ObjectType.ConnectionManager;
            }
            else
            {
                addObjectDialog = new NewGUIAddObjectDialog(deviceCatalog, contextMetaObject, updateDeviceVersion, changeDevice, addObjectViewModel);
            }
            addObjectDialog.ShowNewGUISpecificDevices = showNewGUIspecificDevices;
            // Showing a dialog with nothing to choose from is avoided: the user is told the list
            // is empty and null is returned.
            if(addObjectDialog.IsClassicTreeEmpty && !showNewGUIspecificDevices)
            {
                UserMessage.PromptError(string.Format(new Loc("Configuration:NewGui_AddObjectDialog_IsEmpty_txt").Text));
                return null;
            }
            // Makes the main form the dialog's owner, so the modal dialog stays in front of it.
            WindowOwnerHelper.SetMainFormAsWindowOwner(addObjectDialog);
            var dialogResult = addObjectDialog.ShowDialog();

            // ShowDialog gives a nullable bool. Only an explicit true with a selected meta device
            // leads to an addition; cancelling or closing returns null.
            if (dialogResult != null && dialogResult == true && addObjectDialog.SelectedMetaDevice != null)
            {
                var deviceToAdd = addObjectDialog.SelectedMetaDevice;
                if (!(deviceToAdd is INonCoDeSysMetaDevice))
                {
                    // CoDeSys device creation runs inside the shared view model's busy indicator.
                    // The result is assigned inside the lambda and read after BeBusyWhile returns,
                    // so it is set only if the action has run by then.
                    this.addObjectViewModel.Busy.BeBusyWhile(
                            () =>
                                newlyAddedDeviceModel = this.CreateAndAddNewDeviceToParentObject(deviceToAdd,
                                deviceToAdd.CustomName, objectGuid, ADD_AS_ROOT_DEVICE));
                }
                else
                {
                    newlyAddedDeviceModel = this.CreateNewNonCoDeSysDeviceModel(deviceToAdd);
                }
            }
            return newlyAddedDeviceModel;
        }

        /// <summary>
        /// Opens the stock CoDeSys add-object dialog under objectGuid with a filter that accepts
        /// every type. It returns the new object's GUID on OK and Guid.Empty otherwise.
        /// </summary>
        public Guid OpenClassicAddObjectDialog(Guid objectGuid, string dialogTitle)
        {
            // CoDeSys AddObjectDialog, not NewGUIAddDeviceDialog

            ValidObjectTypeDelegate validObjectTypeDelegate = new ValidObjectTypeDelegate(AddObjectDialogFilterCallback);
            IAddObjectService addobjectservice = (IAddObjectService)ComponentManager.Singleton.CreateInstance(ADDOBJECT_SERVICE_GUID);

            DialogResult dlgresult = addobjectservice.Invoke(dialogTitle, objectGuid, "", validObjectTypeDelegate, true);
            if (dlgresult == DialogResult.OK)
            {
                return addobjectservice.ObjectGuid;
            }

            return Guid.Empty; //no object has been added
        }

        /// <summary>
        /// Selects the object, then asks the view factory manager for the default editor factory
        /// that matches the stub's object type and embedded types, and opens that editor.
        /// </summary>
        public void OpenDefaultEditorInClassicView(Guid objectGuidToOpenDefaultEditorFor)
        {
            this.SelectNodeInDevicesStructuredView(objectGuidToOpenDefaultEditorFor);

            var metaobj = SystemInstances.ObjectMgr.GetMetaObjectStub(this.Handle, objectGuidToOpenDefaultEditorFor);
            Type _objType = metaobj.ObjectType;
            Type[] _embeddObjTypes = metaobj.EmbeddedObjectTypes;
            Guid _factoryID = SystemInstances.Engine.Frame.ViewFactoryManager.GetDefaultEditorViewFactory(_objType, _embeddObjTypes);

            SystemInstances.Engine.Frame.OpenEditorView(metaobj, _factoryID, null);
        }

        private static bool AddObjectDialogFilterCallback(Type objecttype)
        {
            return true;   //currently no filter at all
        }

        public IPortManager GetPortManagerOfConnectionPort(Domain.Configuration.IConnectionPort connectionPort)
        {
            return this.deviceCreator.GetPortManagerOfConnectionPort(connectionPort);
        }

        public void InitializeBusDeviceModelObjects(INetworkBus networkBus)
        {
            this.deviceCreator.InitializeBusDeviceModelObjects(networkBus);
        }

        /// <summary>
        /// Rebuilds the IDevice from the project's current state and attaches it to the model. It
        /// clears every listed collection, then repopulates them through DeviceCreator, so the
        /// model holds only entries built from the refreshed device.
        /// </summary>
        public void ReInitDeviceModel(IDeviceModel deviceModel)
        {
            var metaObj = SystemInstances.ObjectMgr.GetObjectToRead(this.Handle, deviceModel.ObjectGuid);
            var device = deviceCreator.MakeDevice(metaObj);
            deviceModel.SetCoDeSysDevice(device);
            deviceModel.EmbeddedFunctions.Clear();
            deviceModel.ConnectionPorts.Clear();
            deviceModel.VirtualConnectionPorts.Clear();
            deviceModel.ExpansionModuleDevices.Clear();
            deviceModel.DeviceApplications.Clear();
            deviceModel.ExpertIOs.Clear();
            deviceModel.EmbeddedIOs.Clear();
            deviceModel.InterfaceBusConnectors.Clear();
            deviceModel.LocalConnectorDevices.Clear();
            deviceModel.SoftMotionGeneral.Clear();
            this.InitializeDeviceModelCollections(deviceModel);
        }

        public void setActiveApplication(IDeviceApplication application)
        {
            // Writes the application's object GUID into the core project, so it becomes what
            // ActiveApplication returns.
            this.realProject.ActiveApplication = application.ObjectGuid;
        }

        public void InitializeDeviceModelCollections(IDeviceModel deviceModel)
        {
            this.deviceCreator.InitializeDeviceModelCollections(deviceModel);
        }

        #region IEquatable<IProject> Members

        /// <summary>
        /// Identity is by handle only, so two wrappers around the same core project compare as the
        /// same.
        /// </summary>
        public bool IsSame(GardeNor.Frame.Plugin.Domain.IProject other)
        {
            return this.Handle == other.Handle;
        }
        #endregion

        /// <summary>
        /// Any exception is logged and swallowed without a user prompt. Null is returned both on
        /// failure and when the creator returns Guid.Empty.
        /// </summary>
        public GardeNor.Frame.Plugin.Domain.Configuration.IDevice AddNewTopLevelDevice(GardeNor.Frame.Plugin.Domain.Configuration.IMetaDevice metaDevice, string deviceName)
        {
            GardeNor.Frame.Plugin.Domain.Configuration.IDevice newDevice = null;

            try
            {
                Guid newDeviceGuid = this.deviceCreator.CreateAndAddNewRootDevice(metaDevice, deviceName);
                if (newDeviceGuid != Guid.Empty)
                {
                    newDevice = this.deviceCreator.MakeDevice(newDeviceGuid);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }

            return newDevice;
        }

        /// <summary>
        /// Add Latest <b>standard library</b> to the <paramref name="applicationObjectGuid"/>.
        /// </summary>
        /// <param name="applicationObjectGuid"></param>
        /// <returns>true if a standard library was found, else false</returns>
        public Boolean AddStandardLibrary(Guid applicationObjectGuid)
        {
            // Without an undo manager nothing happens and false is returned. Otherwise the whole
            // operation is grouped into one compound undo action, which the finally block ends
            // even when a step throws.
            IUndoManager undoManager = SystemInstances.ObjectMgr.GetUndoManager(this.Handle);
            Boolean found = false;
            if (undoManager != null)
            {
                try
                {
                    // Undo
                    undoManager.BeginCompoundAction(new Loc("Project:AddStandardLibrary_CompoundAction_txt").Text);

                    IManagedLibraryManager libMgr = (_3S.CoDeSys.LibManObject.IManagedLibraryManager)_3S.CoDeSys.Core.Components.ComponentManager.Singleton.CreateInstance(GUID_MANAGEDLIBRARYMANAGER);
                    if (libMgr != null)
                    {

                        //Get latest standardLib
                        IManagedLibrary lastStandardLib = null;
                        string lastStandardLibTitle = null;
                        // Keeps the highest-version library whose Company is "System" and whose
                        // Title is "Standard". For example, with versions 3.5.4 and 3.5.9
                        // installed, 3.5.9 is chosen and its display name is used for loading.
                        foreach (IManagedLibrary lib in libMgr.GetAllLibraries(true))
                        {
                            if (lib.Company != "System" || lib.Title != "Standard")
                            {
                                continue;
                            }

                            if (lastStandardLib == null || lib.Version > lastStandardLib.Version)
                            {
                                lastStandardLib = lib;
                                lastStandardLibTitle = lib.DisplayName;
                                // found becomes true as soon as a matching library exists, so the
                                // return value reports that a library was found, not that it was
                                // loaded.
                                found = true;
                            }
                        }//end foreach


                        if (found)
                        {
                            //Load On Socket, because this lib in only used in application
                            ILibraryLoader loader = (ILibraryLoader)_3S.CoDeSys.Core.Components.ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(ILibraryLoader).FullName);
                            if (loader != null)
                            {
                                // Loads the chosen library by display name into the given
                                // application object.
                                loader.LoadLibrary(lastStandardLibTitle, this.Handle, applicationObjectGuid, false);
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    // A failure is logged and not rethrown; found keeps whatever value it had
                    // reached before the exception.
                    Log.Error(exc);
                }
                finally
                {
                    // Undo
                    undoManager.EndCompoundAction();
                }
            }//end if undoManager

            return found;
        }
    }

}
