/*
 * Wraps the IDE's update-device command, which it finds by a fixed GUID through the global command
 * manager. UpdateVersion runs that command for one device and marks a lengthy operation as active
 * while it runs. IsUpdateable switches to the devices view and selects the device so the command's
 * visibility reflects that device. IsOldVersion checks whether the device's identification is
 * still present in the device repository.
 */
using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    public class UpdateDeviceVersion : IUpdateDeviceVersion
    {
        private static readonly Guid UPDATECOMMAND_GUID = new Guid("{A4FF408E-5BB2-4679-8C17-65954C05F991}");

        private readonly IProjectService projectService;
        private readonly ISystemEngine systemEngine;
        private readonly LengthyOperationModel lengthyOperationModel;

        public UpdateDeviceVersion(
            IProjectService projectService,
            ISystemEngine systemEngine,
            LengthyOperationModel lengthyOperationModel)
        {
            this.projectService = projectService;
            this.systemEngine = systemEngine;
            this.lengthyOperationModel = lengthyOperationModel;
        }

        public void UpdateVersion(Guid deviceGuid)
        {
            // StartNew is called before IsActive is set, and the finally block undoes both in the
            // same order. Because of that, the model is reset even when the command throws.
            lengthyOperationModel.StartNew();
            lengthyOperationModel.IsActive = true;
            try
            {
                // The device GUID, converted to a string, is the only batch argument.
                GetManager().ExecuteCommand(UPDATECOMMAND_GUID, new[] { deviceGuid.ToString() });
            }
            catch (Exception exception)
            {
                // Errors are logged and swallowed, so callers get no indication that the update
                // failed.
                Log.Error(exception);
            }
            finally
            {
                lengthyOperationModel.Finish();
                lengthyOperationModel.IsActive = false;
            }
        }

        /// <summary>
        /// Changes the UI as a side effect: it opens the devices view and selects the device node.
        /// </summary>
        public bool IsUpdateable(Guid deviceGuid)
        {
            ICommand updateDeviceVersionCmd = GetManager().GetCommand(UPDATECOMMAND_GUID);

            systemEngine.ViewDevices();
            // The node must be selected before IsVisible is asked, because visibility is judged
            // against the current selection.
            projectService.PrimaryProject.SelectNodeInDevicesStructuredView(deviceGuid);

            // Returns false when the command is not registered.
            return updateDeviceVersionCmd?.IsVisible(true) ?? false;
        }
        /// <summary>
        /// Reads the device from the primary project. If the object is not an IDeviceObject, the
        /// cast throws.
        /// </summary>
        public bool IsOldVersion(Guid deviceGuid)
        {
            var objectManager = SystemInstances.ObjectMgr;
            IDeviceRepository deviceRepository = systemEngine.GetDeviceRepository();

            // Test if device is a up-to date version
            IDeviceObject objectPopup = (IDeviceObject)objectManager.GetObjectToRead(projectService.PrimaryProject.Handle, deviceGuid).Object;
            IDeviceDescription objectRepository = deviceRepository.GetDevice(objectPopup.DeviceIdentification);

            return objectRepository == null; // No repository => Device not found => Device is outdated
        }

        /// <summary>
        /// Casts the engine's command manager to ICommandManager2. The cast throws if the manager
        /// does not implement that interface.
        /// </summary>
        private static ICommandManager2 GetManager()
        {
            return (ICommandManager2)SystemInstances.Engine.CommandManager;
        }
    }
}
