/*
 * Connects the plugin's device features to the CoDeSys platform. It reads device objects through
 * the object manager, opens and closes their editors, and decides whether insert, plug or unplug
 * applies to an object. It also checks and runs DTM commands for a device. Most command paths
 * first select the device's node in the devices structured view, then create the platform command
 * by GUID and query or execute it, so each command acts on the device that was just selected. The
 * constructor subscribes to object-modified notifications and re-raises those for slot-device
 * types through ASlotDeviceHasBeenModifiedEvent. Parameter transfers wrap command execution in the
 * shared lengthy-operation model, and static Active flags on the customized plug and delete
 * commands are set from here.
 */
namespace GardeNor.Frame.Plugin.CoDeSys
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using _3S.CoDeSys.Core;
    using _3S.CoDeSys.Core.Commands;
    using _3S.CoDeSys.Core.Components;
    using _3S.CoDeSys.Core.Objects;
    using _3S.CoDeSys.Core.Views;
    using _3S.CoDeSys.DeviceObject;
    using _3S.CoDeSys.Core.Device;
    using _3S.CoDeSys.FdtIntegration;
    using Domain.Configuration;
    using GardeNor;
    using GardeNor.Frame.Plugin.Domain;
    using GardeNor.Frame.Plugin.Classic;
    using GardeNor.Frame.Plugin.CoDeSys.Properties;
    using GardeNor.Frame.Plugin.Localisation;
    using GardeNor.Frame.Plugin.Logging;
    using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
    using IProject = GardeNor.Frame.Plugin.Domain.IProject;

    public partial class DevicesService : IDevicesService
    {
        #region Fields

        /// <summary>
        /// Gives access to the primary project, whose SelectNodeInDevicesStructuredView runs before
        /// commands are created or editors opened.
        /// </summary>
        private readonly IProjectService projectService;
        /// <summary>
        /// Shared progress model. The three parameter-transfer methods start it before running
        /// their command and finish it in a finally block, so it is closed even when the command
        /// throws.
        /// </summary>
        private readonly LengthyOperationModel lengthyOperationModel;

        public static readonly Guid DEVICE_EDITOR_GUID = new Guid("{c316ab8f-76a5-4e9e-9c41-3304a6f77a99}");

        /// <summary>
        /// Raised from ObjectManager_ObjectModified only for objects whose type carries the
        /// slot-device type GUID. The platform's ObjectModifiedEventArgs are passed through
        /// unchanged as the event arguments.
        /// </summary>
        public event EventHandler ASlotDeviceHasBeenModifiedEvent;
        /// <summary>
        /// Compared with the TypeGuidAttribute on an object's type to classify the object as a slot
        /// device, in the plug and unplug checks and in the modification handler.
        /// </summary>
        private static readonly Guid SLOTDEVICE_TYPE_GUID = new System.Guid("{085766fd-043e-4545-8e8d-d651d56d5d3b}");

        // commands
        private readonly Guid PLUG_DEVICE_CMD_GUID = new Guid("3c9bacd6-cc7d-4ae7-90a6-d35fe7685028");
        /// <summary>
        /// Instantiated by UnPlugSlotDevice to remove a device through the platform's delete
        /// command.
        /// </summary>
        private readonly Guid EDIT_DELETE_CMD_GUID = new Guid("c5aaecf0-f55a-4864-871e-4584d1ccc9af");

        // DTM additional commands
        private readonly Guid FDT_Integration_CMD_GUID = new Guid("F62D07D8-F938-4b83-B63A-C268291B40C9");

        /// <summary>
        /// Sub commands are displayed in context menu. Command 'Standard Functions'
        /// </summary>
        private readonly Guid DTM_STANDARD_FUNCTIONS_COMMAND_GUID = new Guid("{A4D7C288-B07E-4a36-9CCF-0B501D10699F}");

        /// <summary>
        /// Sub commands are displayed in context menu. Command 'Additional Functions'
        /// </summary>
        private readonly Guid DTM_ADDITIONAL_FUNCTIONS_COMMAND_GUID = new Guid("{D780E95A-9F7F-474a-828C-9AEEB2B2E118}");

        /// <summary>
        /// Sub commands are displayed in context menu. Command 'Show documentation'
        /// </summary>
        private readonly Guid DTM_SHOW_DOCU_COMMAND_GUID = new Guid("{18C3647E-10F6-4cd9-B91E-66A48758CB77}");

        // Export
        private readonly Guid DTM_EXPORT_COMMAND_GUID = new Guid("{A5E16B1B-B0E9-4645-A084-EC17B9EEB69E}");

        // Import
        private readonly Guid DTM_IMPORT_COMMAND_GUID = new Guid("{90105DD8-2E8F-410a-9774-AFC90030B8EC}");

        // Check all instances
        private readonly Guid DTM_CHECK_INSTANCES_COMMAND_GUID = new Guid("{A976797E-D088-4fe0-9709-D04EF7F68E3F}");
        /// <summary>
        /// Used only to read the enabled state; going online itself is done by SetDTMOnline through
        /// the FDT integration, not by running this command.
        /// </summary>
        private readonly Guid DTM_GO_ONLINE_COMMAND_GUID = new Guid("{93426757-3488-4cb2-B0B7-8351451CDC6A}");
        /// <summary>
        /// Like the go-online GUID, only the enabled state is read from this command; SetDTMOffline
        /// talks to the FDT integration directly.
        /// </summary>
        private readonly Guid DTM_GO_OFFLINE_COMMAND_GUID = new Guid("{C2B8FB4C-11EC-43a5-8CCB-6639190BCBD2}");

        // Download DTM child parameters
        private readonly Guid DTM_DOWNLOAD_DTM_CHILD_PARAMETERS_COMMAND_GUID = new Guid("{979785EF-8CE9-4d27-9EE2-335C68D2EAB7}");
        
        // Download DTM parameters
        private readonly Guid DTM_DOWNLOAD_DTM_PARAMETERS_COMMAND_GUID = new Guid("{B151F132-57E4-4813-A227-BCB1C76F97EE}");
        
        // Upload DTM parameters
        private readonly Guid DTM_UPLOAD_DTM_PARAMETERS_COMMAND_GUID = new Guid("{F5793D5B-11B2-46aa-9C01-97DFE0FE6FD0}");
        
        // Cancel DTM parameters
        private readonly Guid CANCEL_DTM_PARAMETERS_TRANSFER_COMMAND_GUID = new Guid("{7612370F-1D8B-4cdd-8634-AA6336984A51}");

        #endregion

        #region Constructors

        /// <summary>
        /// Besides storing the collaborators, subscribes to the object manager's ObjectModified
        /// event, so modifications of objects in any open project reach
        /// ObjectManager_ObjectModified for as long as the subscription exists.
        /// </summary>
        public DevicesService(IProjectService projectService, LengthyOperationModel lengthyOperationModel)
        {
            this.projectService = projectService;
            this.lengthyOperationModel = lengthyOperationModel;
            
            // subscribe to modified objects notifications
            ((IObjectManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof (IObjectManager).FullName)).ObjectModified += ObjectManager_ObjectModified;
        }

        #endregion

        #region IDeviceService members

        /// <summary>
        /// Builds a fresh wrapper on each call and asks it for the meta devices, so nothing is
        /// cached between calls.
        /// </summary>
        public IList<IMetaDevice> GetMetaDevices()
        {
            IDeviceListWrapper deviceListWrapper = GetDevicesListWrapper();
            IList<IMetaDevice> devices = deviceListWrapper.GetMetaDevices();
            return devices;
        }

        /// <summary>
        /// Returns a new wrapper on every call, so callers do not share list state through this
        /// service.
        /// </summary>
        public IDeviceListWrapper GetDevicesListWrapper()
        {
            return new DeviceListWrapper();
        }

        /// <summary>
        /// Returns null for an empty GUID or when the object manager has no stub for the device.
        /// Otherwise the device node is selected first, then the editor GUID is chosen from the
        /// object's type and its embedded types and the frame opens that editor.
        /// </summary>
        public UserControl GetDeviceEditorUserControl(int projectHandle, Guid deviceGuid)
        {
            if (deviceGuid != Guid.Empty)
            {
                // Make sure that, the corresponding node, in device structured view is selected, before opening device editor.
                // This will avoid a possibility of indicating that CoDeSys is currently active. 
                if (projectService.HasPrimaryProject)
                    projectService.PrimaryProject.SelectNodeInDevicesStructuredView(deviceGuid);
                
                // The stub gives the object's type information without loading the whole object,
                // which is enough to choose an editor.
                IMetaObjectStub objectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(projectHandle, deviceGuid);
                if (null != objectStub)
                {
                    Type deviceType = objectStub.ObjectType;
                    Type[] embeddedTypes = objectStub.EmbeddedObjectTypes;
                    // Both the main type and the embedded types go into the lookup, and the
                    // resulting GUID is handed to OpenEditorView as the editor to use.
                    Guid optionalEditorGuid = SystemInstances.Engine.Frame.ViewFactoryManager.GetDefaultEditorViewFactory(deviceType, embeddedTypes);

                    IEditorView deviceEditor = SystemInstances.Engine.Frame.OpenEditorView(objectStub, optionalEditorGuid, null);
                    // The as-cast yields null when the opened view is not a WinForms UserControl,
                    // so callers must handle null even after an editor was opened.
                    return deviceEditor as UserControl;
                }
            }
            return null;
        }

        /// <summary>
        /// Reports whether a child can be inserted below the object. Device objects and explicit
        /// connectors are asked for their insertable interfaces; any other object type, an
        /// unreadable object, or a null or empty interface array gives false.
        /// </summary>
        public bool PossibleToInsertDevice(int projectHandle, Guid guid)
        {
            IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, guid);
            if (meta != null)
            {
                string[] possibleInterfacesForInsert = null;
                // The current number of child objects is what the insert query receives; for
                // example a device with 3 sub-objects is asked GetPossibleInterfacesForInsert(3).
                int length = meta.SubObjectGuids.Length;
                if (meta.Object is IDeviceObject)
                {
                    IDeviceObject deviceObj = meta.Object as IDeviceObject;
                    possibleInterfacesForInsert = deviceObj.GetPossibleInterfacesForInsert(length);
                }
                else
                {
                    if (meta.Object is IExplicitConnector)
                    {
                        IExplicitConnector connectorObject = meta.Object as IExplicitConnector;
                        possibleInterfacesForInsert = connectorObject.GetPossibleInterfacesForInsert(length);
                    }
                }


                // Only the presence of at least one interface matters; which interfaces they are
                // is not inspected.
                if (possibleInterfacesForInsert != null && possibleInterfacesForInsert.Length > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true only when every step holds: the type's TypeGuidAttribute equals the
        /// slot-device GUID, the type implements IDeviceObject, the object can be read, and its
        /// identification type is Master.
        /// </summary>
        public bool PossibleToPlugDevice(int projectHandle, Guid guid)
        {
            IMetaObjectStub objectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(projectHandle, guid);
            var deviceType = objectStub.ObjectType;
            if (deviceType != null)
            {
                // GetCustomAttributes(false) skips inherited attributes, so only a
                // TypeGuidAttribute declared on the object's own type counts; if several are
                // present, FirstOrDefault takes the first.
                object[] allAttributes = deviceType.GetCustomAttributes(false);
                TypeGuidAttribute foundGuidAttribute = allAttributes.FirstOrDefault(attribute => attribute is TypeGuidAttribute) as TypeGuidAttribute;
                if (foundGuidAttribute != null)
                {
                    if (foundGuidAttribute.Guid == SLOTDEVICE_TYPE_GUID)
                    {
                        // The type is checked before the full object is read, so objects of
                        // non-device types are never loaded for this check.
                        if (typeof (IDeviceObject).IsAssignableFrom(objectStub.ObjectType))
                        {
                            IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, guid);
                            if (meta != null)
                            {
                                IDeviceObject deviceObj = meta.Object as IDeviceObject;
                                if (deviceObj != null)
                                {
                                    // PossibleToUnPlugDevice runs the same checks but tests for
                                    // non-Master. For a readable slot device, exactly one of the
                                    // two methods returns true.
                                    if (deviceObj.DeviceIdentification.Type == DeviceType.Master)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Same chain of checks as PossibleToPlugDevice except the last test, which accepts any
        /// identification type other than Master.
        /// </summary>
        public bool PossibleToUnPlugDevice(int projectHandle, Guid guid)
        {
            IMetaObjectStub objectStub = SystemInstances.ObjectMgr.GetMetaObjectStub(projectHandle, guid);
            var deviceType = objectStub.ObjectType;
            if (deviceType != null)
            {
                object[] allAttributes = deviceType.GetCustomAttributes(false);
                TypeGuidAttribute foundGuidAttribute = allAttributes.FirstOrDefault(attribute => attribute is TypeGuidAttribute) as TypeGuidAttribute;
                if (foundGuidAttribute != null)
                {
                    if (foundGuidAttribute.Guid == SLOTDEVICE_TYPE_GUID)
                    {
                        if (typeof (IDeviceObject).IsAssignableFrom(objectStub.ObjectType))
                        {
                            IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, guid);
                            if (meta != null)
                            {
                                IDeviceObject deviceObj = meta.Object as IDeviceObject;
                                if (deviceObj != null)
                                {
                                    if (deviceObj.DeviceIdentification.Type != DeviceType.Master)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Registers the editor with the platform's editor manager; RemoveEditor is the
        /// counterpart.
        /// </summary>
        public void AddEditor(IEditor coDeSysEditor)
        {
            SystemInstances.Engine.EditorManager.AddEditor(coDeSysEditor);
        }

        /// <summary>
        /// When the frame shows views for the editor's project and object, each view is closed and
        /// the editor manager is not called. Only when no view exists is the editor closed through
        /// the editor manager.
        /// </summary>
        public void RemoveEditor(IEditor coDeSysEditor)
        {
            IEditorView[] views = SystemInstances.Engine.Frame.GetEditorViews(coDeSysEditor.ProjectHandle, coDeSysEditor.ObjectGuid);
            if (views != null && views.Length > 0)
            {
                foreach (IEditorView editorView in views)
                {
                    SystemInstances.Engine.Frame.CloseView(editorView);
                }
            }
            else
            {
                SystemInstances.Engine.EditorManager.CloseEditor(coDeSysEditor);
            }
        }

        /// <summary>
        /// Walks up from the node for objectGuid in the devices structured view until it reaches a
        /// node whose object type implements IDeviceObject. The starting node counts too, so a
        /// device GUID selects that device itself. Expects a primary project, since its Handle is
        /// read directly.
        /// </summary>
        public Guid SelectParentDeviceNodeInDevicesStructuredView(Guid objectGuid)
        {
            IProject project = projectService.PrimaryProject;
            IStructuredView structuredView = SystemInstances.ObjectMgr.GetStructuredView(project.Handle, StructuredView.FOLDER_DEVICE_GUID);
            ISVNode node = structuredView.GetNode(objectGuid);
            // A GUID missing from the view makes GetNode's result null, the loop exits at once,
            // and the method returns Guid.Empty.
            while (null != node && !typeof (IDeviceObject).IsAssignableFrom(node.ObjectType))
            {
                node = node.Parent;
            }
            // Nothing is selected when no device ancestor exists, and the caller gets Guid.Empty.
            if (null == node)
            {
                return Guid.Empty;
            }
            project.SelectNodeInDevicesStructuredView(node.ObjectGuid);
            return node.ObjectGuid;
        }

        /// <summary>
        /// Reads the device from the platform's primary project rather than through projectService.
        /// Returns null when the object is not a device object.
        /// </summary>
        public IDeviceIdentification GetDeviceIdentification(Guid deviceGuid)
        {
            IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(SystemInstances.Engine.Projects.PrimaryProject.Handle, deviceGuid);
            IDeviceObject deviceObj = meta.Object as IDeviceObject;

            return deviceObj != null ? deviceObj.DeviceIdentification : null;
        }

        /// <summary>
        /// Call this method to execute zaltemex standard DTM command (i.e Upload Device)
        /// </summary>
        public string ExecuteStandardDTMCommand(IDeviceModel deviceModel, StandardDtmCommands dtmCommandToExecute, IEditor deviceEditor)
        {
            // Delegates to the GUID-based overload using the model's ObjectGuid.
            return ExecuteStandardDTMCommand(deviceModel.ObjectGuid, dtmCommandToExecute, deviceEditor);
        }

        /// <summary>
        /// Check if the given command is enabled
        /// </summary>
        private bool IsCommandEnabled(IDeviceModel deviceModel, Guid commandGuid) {
            // The device node is selected before the command is created, so Enabled is read with
            // this device as the current selection. Any exception is logged by its message and
            // reported as disabled. False is also returned when there is no primary project or no
            // command instance was created.
            if (projectService.HasPrimaryProject) {
                try {
                    projectService.PrimaryProject.SelectNodeInDevicesStructuredView( deviceModel.ObjectGuid );
                    ICommand commandClear =
                        (ICommand) ComponentManager.Singleton.InstanceFactory.CreateInstance(commandGuid,
                                                                                                    new NewestVersionConstraint());
                    if (null != commandClear) {
                        return commandClear.Enabled;
                    }
                } catch (Exception error) {
                    Log.Error (error.Message);
                }
            }
            
            return false;
        }

        /// <summary>
        /// Get the list of sub commands
        /// </summary>
        private List<string> GetSubCommandList(IDeviceModel deviceModel, Guid commandGuid) {
            // Returns null, never an empty list, when there is no primary project, when the
            // command is not an IListCommand2, or when it has no subcommands. Callers therefore
            // test for both null and Count. Exceptions are not caught here, unlike in
            // IsCommandEnabled.
            if (projectService.HasPrimaryProject) {
                projectService.PrimaryProject.SelectNodeInDevicesStructuredView( deviceModel.ObjectGuid );

                ICommand command = (ICommand) ComponentManager.Singleton.InstanceFactory.CreateInstance (
                                                                               commandGuid,
                                                                               new NewestVersionConstraint());

                if (null != command) {
                    IListCommand2 listCommand = command as IListCommand2;
                    if (null != listCommand) {
                        string[] list = listCommand.Subcommands;
                        if (list.Length > 0) {
                            return list.ToList();
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Execute command without subcommands
        /// </summary>
        private void ExecuteCommand(IDeviceModel deviceModel, Guid commandGuid) {
            // Selects the device, creates the command, and runs it only if it reports Enabled at
            // that moment. Does nothing when there is no primary project.
            if (projectService.HasPrimaryProject) {
                projectService.PrimaryProject.SelectNodeInDevicesStructuredView( deviceModel.ObjectGuid );

                ICommand command = (ICommand) ComponentManager.Singleton.InstanceFactory.CreateInstance (
                                                                               commandGuid,
                                                                               new NewestVersionConstraint());

                if (null != command && command.Enabled) {
                    // Standard commands build their own batch arguments; other commands run with
                    // null arguments.
                    var standardCommand = command as IStandardCommand;
                    string[] batchArguments = null;
                    try {
                        if (null != standardCommand) {
                            batchArguments = standardCommand.CreateBatchArguments();
                        }

                        command.ExecuteBatch(batchArguments);
                    } catch (ApplicationException e) {
                        Log.Error (e);
                        UserMessage.PromptError(e.Message);
                    }
                }
            }
        }
        
        /// <summary>
        /// Execute command with subcommand
        /// </summary>
        private void ExecuteSubCommand(IDeviceModel deviceModel, Guid commandGuid, string subCommand) {
            // Runs the command in batch mode with the zero-based index of the first subcommand
            // whose text equals subCommand exactly (ordinal, case-sensitive). If nothing matches,
            // the command is not run.
            if (projectService.HasPrimaryProject) {
                projectService.PrimaryProject.SelectNodeInDevicesStructuredView( deviceModel.ObjectGuid );

                ICommand command = (ICommand) ComponentManager.Singleton.InstanceFactory.CreateInstance (
                                                                               commandGuid,
                                                                               new NewestVersionConstraint());

                if (null != command) {
                    IListCommand2 listCommand = command as IListCommand2;
                    if (null != listCommand) {
                        string[] list = listCommand.Subcommands;
                        if (list.Length > 0) {
                            // Example: with subcommands "A", "B", "C" and subCommand "B", index
                            // reaches 1 at the match and ExecuteBatch receives the single argument
                            // "1".
                            int index = 0;
                            foreach (var document in list) {
                                if (document == subCommand) {
                                    command.ExecuteBatch(new [] { index.ToString() });
                                    break;
                                }

                                index += 1;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Asks the FDT integration whether DTM functions are enabled for the object in the
        /// platform's primary project. The integration is looked up under the IFdtIntegration name
        /// but must also implement IFdtIntegration3; otherwise the result is false.
        /// </summary>
        public bool DTMCheckEnabled(IDeviceModel deviceModel)
        {
            if (projectService.HasPrimaryProject)
            {
                IFdtIntegration3 fdtIntegration =
                    ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof (IFdtIntegration).
                                                                                     FullName) as
                    IFdtIntegration3;
                if (null != fdtIntegration)
                {
                    // The return value is not used; the call runs IsCommandEnabled, which selects
                    // the device node before the FDT query.
                    DTMGoOnlineEnabled(deviceModel);
                    int projectId = SystemInstances.Engine.Projects.PrimaryProject.Handle;
                    return fdtIntegration.IsObjectDtmEnabled(projectId, deviceModel.ObjectGuid);
                }
            }
            return false;
        }

        /// <summary>
        /// Requires both that the command is enabled and that it lists at least one subcommand.
        /// Each helper selects the device node again, so the node is selected twice per call.
        /// </summary>
        public bool DTMStandardFunctionsEnabled(IDeviceModel deviceModel)
        {
            if (IsCommandEnabled(deviceModel, DTM_STANDARD_FUNCTIONS_COMMAND_GUID)) {
                List<string> list = GetDTMStandardFunctionsList(deviceModel);
                if (null != list && list.Count > 0) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns null rather than an empty list when no subcommands exist.
        /// </summary>
        public List<string> GetDTMStandardFunctionsList(IDeviceModel deviceModel) {
            return GetSubCommandList(deviceModel, DTM_STANDARD_FUNCTIONS_COMMAND_GUID);
        }

        /// <summary>
        /// The document string must match a subcommand text exactly, as returned by
        /// GetDTMStandardFunctionsList.
        /// </summary>
        public void ExecuteDTMStandardFunction(IDeviceModel deviceModel, string document) {
            ExecuteSubCommand(deviceModel, DTM_STANDARD_FUNCTIONS_COMMAND_GUID, document);
        }

        /// <summary>
        /// Same two-part test as DTMStandardFunctionsEnabled, applied to the additional-functions
        /// command.
        /// </summary>
        public bool DTMAdditionalFunctionsEnabled(IDeviceModel deviceModel)
        {
            if (IsCommandEnabled(deviceModel, DTM_ADDITIONAL_FUNCTIONS_COMMAND_GUID))
            {
                List<string> list = GetDTMAdditionalFunctionsList(deviceModel);
                if (null != list && list.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the additional function whose subcommand text equals document; an unknown name runs
        /// nothing.
        /// </summary>
        public void ExecuteDTMAdditionalFunction(IDeviceModel deviceModel, string document)
        {
            ExecuteSubCommand(deviceModel, DTM_ADDITIONAL_FUNCTIONS_COMMAND_GUID, document);
        }

        /// <summary>
        /// Null when there is no list command or no subcommand; callers should check before
        /// iterating.
        /// </summary>
        public List<string> GetDTMAdditionalFunctionsList(IDeviceModel deviceModel)
        {
            return GetSubCommandList(deviceModel, DTM_ADDITIONAL_FUNCTIONS_COMMAND_GUID);
        }

        /// <summary>
        /// Documentation is offered only when the command is enabled and at least one document
        /// entry exists.
        /// </summary>
        public bool ShowDTMDocumentationEnabled(IDeviceModel deviceModel)
        {
            if (IsCommandEnabled(deviceModel, DTM_SHOW_DOCU_COMMAND_GUID))
            {
                List<string> list = GetDTMDocumentList(deviceModel);
                if (null != list && list.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Entries are subcommand texts and can be passed back unchanged to ShowDTMDocumentation.
        /// </summary>
        public List<string> GetDTMDocumentList(IDeviceModel deviceModel)
        {
            return GetSubCommandList(deviceModel, DTM_SHOW_DOCU_COMMAND_GUID);
        }

        /// <summary>
        /// Opens the documentation entry whose text matches document exactly; no match means no
        /// action.
        /// </summary>
        public void ShowDTMDocumentation(IDeviceModel deviceModel, string document)
        {
            ExecuteSubCommand (deviceModel, DTM_SHOW_DOCU_COMMAND_GUID, document);
        }
        
        /// <summary>
        /// Runs without a progress window; the command is skipped if it is disabled at execution
        /// time.
        /// </summary>
        public void DTMExport(IDeviceModel deviceModel)
        {
            ExecuteCommand (deviceModel, DTM_EXPORT_COMMAND_GUID);
        }

        public bool DTMExportEnabled(IDeviceModel deviceModel)
        {
            return IsCommandEnabled(deviceModel, DTM_EXPORT_COMMAND_GUID);
        }

        /// <summary>
        /// Same pattern as DTMExport with the import command.
        /// </summary>
        public void DTMImport(IDeviceModel deviceModel)
        {
            ExecuteCommand(deviceModel, DTM_IMPORT_COMMAND_GUID);
        }

        public bool DTMImportEnabled(IDeviceModel deviceModel)
        {
            return IsCommandEnabled(deviceModel, DTM_IMPORT_COMMAND_GUID);
        }

        /// <summary>
        /// Runs the check-instances command for the selected device, again only if it is enabled
        /// when executed.
        /// </summary>
        public void DTMCheckInstances(IDeviceModel deviceModel)
        {
            ExecuteCommand(deviceModel, DTM_CHECK_INSTANCES_COMMAND_GUID);
        }

        public bool DTMCheckInstancesEnabled(IDeviceModel deviceModel)
        {
            return IsCommandEnabled(deviceModel, DTM_CHECK_INSTANCES_COMMAND_GUID);
        }

        /// <summary>
        /// Calls the FDT integration directly for the platform's primary project instead of running
        /// a command, so the device node is not selected first. Does nothing when the system
        /// instance is not an IFdtIntegration3.
        /// </summary>
        public void SetDTMOnline(IDeviceModel deviceModel)
        {
            var fdtIntegration = ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IFdtIntegration).FullName) as IFdtIntegration3;
            if (null != fdtIntegration)
            {
                var projectId = SystemInstances.Engine.Projects.PrimaryProject.Handle;
                fdtIntegration.SetDtmOnline(projectId, deviceModel.ObjectGuid);
            }
        }

        /// <summary>
        /// The enabled state comes from the go-online command, while the switch itself is made by
        /// SetDTMOnline.
        /// </summary>
        public bool DTMGoOnlineEnabled(IDeviceModel deviceModel)
        {
            return IsCommandEnabled(deviceModel, DTM_GO_ONLINE_COMMAND_GUID);
        }

        /// <summary>
        /// Mirrors SetDTMOnline and calls SetDtmOffline on the FDT integration for the primary
        /// project's handle.
        /// </summary>
        public void SetDTMOffline(IDeviceModel deviceModel)
        {
            var fdtIntegration = ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IFdtIntegration).FullName) as IFdtIntegration3;
            if (null != fdtIntegration)
            {
                var projectId = SystemInstances.Engine.Projects.PrimaryProject.Handle;
                fdtIntegration.SetDtmOffline (projectId, deviceModel.ObjectGuid);
            }
        }

        /// <summary>
        /// Read from the go-offline command; the switch itself is made through the FDT integration.
        /// </summary>
        public bool DTMGoOfflineEnabled(IDeviceModel deviceModel)
        {
            return IsCommandEnabled(deviceModel, DTM_GO_OFFLINE_COMMAND_GUID);
        }

        /// <summary>
        /// Runs only when the FDT integration implements IFdtIntegration3. Wraps the download
        /// command in the non-abortable progress window; the finally block closes the window even
        /// when ExecuteCommand throws a non-ApplicationException.
        /// </summary>
        public void DownloadDTMChildParameters(IDeviceModel deviceModel)
        {
            IFdtIntegration3 fdtIntegration = ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IFdtIntegration).FullName) as IFdtIntegration3;
            if (null != fdtIntegration)
            {
                int projectId = SystemInstances.Engine.Projects.PrimaryProject.Handle;

                // show the operation window
                this.lengthyOperationModel.StartNew();
                // IsActive is set after StartNew and cleared after Finish; all three transfer
                // methods use this same pairing.
                this.lengthyOperationModel.IsActive = true;
                try
                {
                    ExecuteCommand(deviceModel, DTM_DOWNLOAD_DTM_CHILD_PARAMETERS_COMMAND_GUID);
                }
                finally
                {
                    // close the operation window
                    this.lengthyOperationModel.Finish();
                    this.lengthyOperationModel.IsActive = false;
                }
            }
        }

        /// <summary>
        /// Mirrors the command check used by DownloadDTMChildParameters.
        /// </summary>
        public bool DownloadDTMChildParametersEnabled(IDeviceModel deviceModel)
        {
            return IsCommandEnabled(deviceModel, DTM_DOWNLOAD_DTM_CHILD_PARAMETERS_COMMAND_GUID);
        }

        /// <summary>
        /// Same structure as DownloadDTMChildParameters, running the parameter download command
        /// under a non-abortable progress window.
        /// </summary>
        public void DownloadDTMParameters(IDeviceModel deviceModel)
        {
            IFdtIntegration3 fdtIntegration = ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IFdtIntegration).FullName) as IFdtIntegration3;
            if (null != fdtIntegration)
            {
                int projectId = SystemInstances.Engine.Projects.PrimaryProject.Handle;

                // show the operation window
                this.lengthyOperationModel.StartNew();
                this.lengthyOperationModel.IsActive = true;

                try
                {
                    ExecuteCommand(deviceModel, DTM_DOWNLOAD_DTM_PARAMETERS_COMMAND_GUID);
                }
                finally
                {
                    // close the operation window
                    this.lengthyOperationModel.Finish();
                    this.lengthyOperationModel.IsActive = false;
                }
            }
        }

        public bool DownloadDTMParametersEnabled(IDeviceModel deviceModel)
        {
            return IsCommandEnabled(deviceModel, DTM_DOWNLOAD_DTM_PARAMETERS_COMMAND_GUID);
        }

        /// <summary>
        /// Differs from the two download methods only in using StartNewAbortable, the one transfer
        /// shown here that opens the abortable variant of the progress window.
        /// </summary>
        public void UploadDTMParameters(IDeviceModel deviceModel)
        {
            IFdtIntegration3 fdtIntegration = ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IFdtIntegration).FullName) as IFdtIntegration3;
            if (null != fdtIntegration)
            {
                int projectId = SystemInstances.Engine.Projects.PrimaryProject.Handle;

                // show the abortable operation window
                this.lengthyOperationModel.StartNewAbortable();
                // Set after StartNewAbortable, so the model starts in its abortable form before it
                // is marked active.
                this.lengthyOperationModel.IsActive = true;

                try
                {
                    ExecuteCommand(deviceModel, DTM_UPLOAD_DTM_PARAMETERS_COMMAND_GUID);
                }
                finally
                {
                    // close the abortable operation window
                    this.lengthyOperationModel.Finish();
                    this.lengthyOperationModel.IsActive = false;
                }
            }
        }

        public bool UploadDTMParametersEnabled(IDeviceModel deviceModel)
        {
            return IsCommandEnabled(deviceModel, DTM_UPLOAD_DTM_PARAMETERS_COMMAND_GUID);
        }

        /// <summary>
        /// Runs the cancel command directly, without opening or closing the progress model.
        /// </summary>
        public void CancelDTMParametersTransfer(IDeviceModel deviceModel)
        {
            ExecuteCommand(deviceModel, CANCEL_DTM_PARAMETERS_TRANSFER_COMMAND_GUID);
        }

        /// <summary>
        /// Enabled state of the cancel command for the selected device, queried like every other
        /// DTM command.
        /// </summary>
        public bool CancelDTMParametersTransferEnabled(IDeviceModel deviceModel)
        {
            return IsCommandEnabled(deviceModel, CANCEL_DTM_PARAMETERS_TRANSFER_COMMAND_GUID);
        }

        #endregion

        #region Device Methods

        /// <summary>
        /// Maps an integer type to one of four NonCoDeSysDeviceType values. Each case builds a meta
        /// device with the given GUID and custom name, wraps it in a NonCoDeSysDevice, then in the
        /// matching model. Any other value returns null. Static, so it uses no instance state.
        /// </summary>
        public static INonCoDeSysDeviceModel CreateNewNonCoDeSysDeviceModel(int type, string customName, Guid objectGuid)
        {
            INonCoDeSysDeviceModel nonCoDeSysDeviceModel = null;
            switch (type)
            {
                case (int)NonCoDeSysDeviceType.EthernetBusManager:
                    var ethernetBusManagerMetaDevice = new EthernetBusManagerMetaDevice(objectGuid)
                        {               
                            CustomName = customName
                        };
                    var ethernetBusManagerDevice = new NonCoDeSysDevice(ethernetBusManagerMetaDevice);
                    nonCoDeSysDeviceModel = new EthernetBusMangerDeviceModel(ethernetBusManagerDevice);
                    break;
                
                case (int)NonCoDeSysDeviceType.GenericNonCoDeSysExternal:
                    var genericNonCoDeSysExternalMetaDevice = new GenericNonCoDeSysExternalMetaDevice(objectGuid)
                        {               
                            CustomName = customName
                        };
                    var genericNonCoDeSysExternalDevice = new NonCoDeSysDevice(genericNonCoDeSysExternalMetaDevice);
                    nonCoDeSysDeviceModel = new GenericNonCoDeSysExternalDeviceModel(genericNonCoDeSysExternalDevice);
                    break;

                case (int)NonCoDeSysDeviceType.ProfibusManager:
                    var profibusManagerMetaDevice = new ProfibusManagerMetaDevice(objectGuid)
                        {               
                            CustomName = customName
                        };
                    var profibusManagerDevice = new NonCoDeSysDevice(profibusManagerMetaDevice);
                    nonCoDeSysDeviceModel = new ProfibusManagerDeviceModel(profibusManagerDevice);
                    break;
                
                case (int)NonCoDeSysDeviceType.ASInterfaceVirtualManager:
                    var asInterfaceBusManagerMetaDevice = new ASInterfaceVirtualManagerMetaDevice(objectGuid)
                        {               
                            CustomName = customName
                        };
                    var asInterfaceBusManagerDevice = new NonCoDeSysDevice(asInterfaceBusManagerMetaDevice);
                    nonCoDeSysDeviceModel = new ASInterfaceBusManagerDeviceModel(asInterfaceBusManagerDevice);
                    break;
            }

            return nonCoDeSysDeviceModel;
        }

        /// <summary>
        /// Selects the device, then creates the plug command and runs it with arguments from its
        /// own CreateBatchArguments. Always returns Guid.Empty, whatever the command did.
        /// </summary>
        public Guid OpenPlugDeviceDialog(Guid deviceGuidToOpenDialogFor)
        {
            // Make sure, that we operate on the right device.
            // Select the node in the devices tree that matches the master device.
            if (projectService.HasPrimaryProject) 
                projectService.PrimaryProject.SelectNodeInDevicesStructuredView(deviceGuidToOpenDialogFor);

            // The direct cast throws InvalidCastException if the created instance is not an
            // IStandardCommand.
            IStandardCommand cmdPlugDevice = (IStandardCommand) ComponentManager.Singleton.CreateInstance(PLUG_DEVICE_CMD_GUID);
            string[] args = cmdPlugDevice.CreateBatchArguments();
            cmdPlugDevice.ExecuteBatch(args);

            return Guid.Empty;
        }

        /// <summary>
        /// Sets a static flag on the customized plug command, so the setting is shared by every
        /// user of that command, not just this service instance.
        /// </summary>
        public void SetPlugDeviceDialogBehavior(bool pluggingIsActive)
        {
            CustomizedPlugDeviceCommand.Active = pluggingIsActive;
        }

        /// <summary>
        /// Copies the delegate to a local so that a handler removed between the null test and the
        /// call cannot cause a NullReferenceException.
        /// </summary>
        private void NotifyADeviceHasBeenModifiedEvent(EventArgs e)
        {
            EventHandler handler = this.ASlotDeviceHasBeenModifiedEvent;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Runs for every object modification. Resolves the object manager again, reads the stub,
        /// and applies the same TypeGuidAttribute test as the plug checks. Only slot-device types
        /// raise ASlotDeviceHasBeenModifiedEvent, with the original event arguments.
        /// </summary>
        private void ObjectManager_ObjectModified(object sender, ObjectModifiedEventArgs e)
        {
            IObjectManager om = (IObjectManager)ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(IObjectManager).FullName);
            IMetaObjectStub objectStub = om.GetMetaObjectStub(e.ProjectHandle, e.ObjectGuid);
            var deviceType = objectStub.ObjectType;
            if (deviceType != null)
            {
                object[] allAttributes = deviceType.GetCustomAttributes(false);
                TypeGuidAttribute foundGuidAttribute = allAttributes.FirstOrDefault(attribute => attribute is TypeGuidAttribute) as TypeGuidAttribute;
                if (foundGuidAttribute != null)
                {
                    if (foundGuidAttribute.Guid == SLOTDEVICE_TYPE_GUID)
                        NotifyADeviceHasBeenModifiedEvent(e);
                }
            }
        }

        /// <summary>
        /// Finds frame views whose caption equals the localized devices navigator name, compared
        /// case-insensitively. Proceeds only when exactly one matches: activates that view, selects
        /// the device, and runs the delete command. With zero or several matches it returns without
        /// doing anything.
        /// </summary>
        public void UnPlugSlotDevice(Guid guidOfDeviceToBeDeleted)
        {
            // Open devices structured view. Otherwise the command might not be available.
            IView[] views = SystemInstances.Engine.Frame.GetViews();
            IEnumerable<IView> foundViews = from currentView in views where string.Compare(currentView.Caption, new Loc("Default:NameOfDevicesNavigator").Text, true) == 0 select currentView;
            // Count enumerates the query once and First enumerates it again; both read the same
            // views array, so they see the same single match.
            if (foundViews.Count() == 1)
            {
                // The navigator view is activated before the node is selected and the delete
                // command is created.
                SystemInstances.Engine.Frame.ActiveView = foundViews.First();
                
                // Make sure, that we operate on the right device.
                // Select the node in the devices tree that matches the master device.
                if (projectService.HasPrimaryProject)
                    projectService.PrimaryProject.SelectNodeInDevicesStructuredView(guidOfDeviceToBeDeleted);

                // Created after the selection, so the delete command is created while the device
                // to remove is the selected node.
                IStandardCommand cmdDelete =
                    (IStandardCommand) ComponentManager.Singleton.CreateInstance(EDIT_DELETE_CMD_GUID);

                // The customized delete command reads this static flag while the batch runs, so it
                // is set just before execution and cleared after, also when
                // CreateBatchArguments or ExecuteBatch throws.
                CustomizedDeleteEditDeviceCommand.Active = true;
                try
                {
                    string[] args = cmdDelete.CreateBatchArguments();
                    cmdDelete.ExecuteBatch(args);
                }
                finally
                {
                    CustomizedDeleteEditDeviceCommand.Active = false;
                }
            }
        }

        #endregion
    }
}
