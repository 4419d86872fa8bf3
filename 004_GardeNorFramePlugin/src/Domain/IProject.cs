/*
 * Contract for one open project as the editor sees it. It is identified by Handle, Path and Name
 * and lists its devices. It offers operations to add, remove and look up device models, expansion
 * modules, connection ports and meta objects, mostly by guid. Changes are signalled through
 * DirtyChanged and PathChanged, and the machine layout moves in and out through streams the caller
 * supplies.
 */
using System;
using System.Collections.Generic;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.Domain.Configuration;
using _3S.CoDeSys.Core.Objects;
using GardeNor.Frame.Plugin.CoDeSys.Properties;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.CoDeSys;
using System.IO;
using _3S.CoDeSys;

namespace GardeNor.Frame.Plugin.Domain
{
    public interface IProject
    {
        string Path { get; set; }

        string Name { get; }

        int Handle { get; }

        IList<IDevice> Devices { get; }

        string ProfileName { get; }

        bool IsDirty { get; }

        void SetDirty();

        /// <summary>
        /// DirtyChanged is an Action with no arguments, so a handler reads IsDirty itself to learn
        /// the new state.
        /// </summary>
        event Action DirtyChanged;

        ISVNode[] SelectedSVNodes { get; set; }

        Guid ActiveApplication { get; }

        IDeviceCatalogue DeviceCatalog { get; }

        IUpdateDeviceVersion UpdateDeviceVersion { get; }
        IChangeDevice ChangeDevice { get; }

        Guid FirstSelectedSVNodeGuidInCurrentProject { get; }

        bool Save();

        IDeviceModel CreateAndAddNewDeviceObject(IMetaDevice catalogeDevice);

        bool IsSame(IProject other);
        bool RemoveDeviceFromProject(Guid deviceGuid);
       
        void ReadMachineLayoutIntoStream(Stream layout);
        /// <summary>
        /// Both layout methods work on a Stream the caller passes in. The write side also takes
        /// allowSetDirty, letting the caller state whether loading a layout may mark the project
        /// dirty.
        /// </summary>
        void WriteMachineLayoutFromStream(Stream layout, bool allowSetDirty);

        IProjectInformation GetProjectInformation();

        void InitializeDeviceModelCollections(IDeviceModel deviceModel);
        IDeviceModel GetDeviceModel(Guid deviceGUID);

        IPortManager GetPortManagerOfConnectionPort(IConnectionPort connectionPort);
        IMetaObject GetObjectFromGuid(Guid objectGuid);

        /// <summary>
        /// contextMetaObject is passed by ref, so the implementation may replace the caller's
        /// variable, and the caller must read it again after the call.
        /// </summary>
        string[] CreateFilterForAddDeviceDialog(ref IMetaObject contextMetaObject);
        IDeviceModel AddNewObject(IMetaDevice deviceToAdd, Guid contextGuid);
        IDeviceModel OpenAddObjectDialog(Guid objectGuid, string dialogTitle, bool showNewGUIspecificDevices);
        /// <summary>
        /// PathChanged hands over the project itself, so one handler can serve several IProject
        /// instances.
        /// </summary>
        event Action<IProject> PathChanged;
        void InitializeBusDeviceModelObjects(INetworkBus networkBus);
        IMetaObject GetObjectToModify(Guid objectGuid);
        void SetModifiedObject(IMetaObject metaObject);
        void ReInitDeviceModel(IDeviceModel deviceModel);
        void setActiveApplication(IDeviceApplication application);
        void SelectNodeInDevicesStructuredView(Guid objectGuid);
        void BringVijeoDesignerIntoFront(IDeviceModel hmiDeviceModel);
        bool CheckIfObjectCanBeRemoved(IDeviceModel deviceModel);
        /// <summary>
        /// This overload answers the same question as the one above, but starts from a bare guid
        /// instead of a device model.
        /// </summary>
        bool CheckIfObjectCanBeRemoved(Guid guid);
        IExpansionModuleDeviceModel GetExpansionModuleDeviceModel(Guid expansionModuleGuid);
        void OpenDefaultEditorInClassicView(Guid objectGuidToOpenDefaultEditorFor);
        IConnectionPort GetConnectionPort(Guid connectionPortGuid);

        Guid OpenClassicAddObjectDialog(Guid objectGuid, string dialogTitle);
        IDeviceModel CreateAndAddNewDeviceToParentObject(IMetaDevice metaDevice, string newDeviceCustomName, Guid parentObjectGuid, int deviceInsertionPosition);
        IList<IConnectionPort> AddExpansionModule(IDeviceModel deviceModel, Guid expansionModulGuid);
        void RemoveExpansionModule(IDeviceModel parentDeviceModel, IDeviceModel deviceModelToBeRemoved);
        IDevice AddNewTopLevelDevice(IMetaDevice metaDevice, string deviceName);
        bool AddStandardLibrary(Guid applicationObjectGuid);
    }
}
