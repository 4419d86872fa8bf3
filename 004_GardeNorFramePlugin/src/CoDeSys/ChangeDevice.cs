/*
 * Replaces a device in the project through the workbench's change-device command, identified by a
 * fixed GUID. Change runs that command inside a lengthy operation. IsChangeable asks the same
 * command whether it is visible. Both obtain the command manager through GetManager.
 */
using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using GardeNor.Frame.Plugin.Classic;
using GardeNor.Frame.Plugin.Logging;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    public class ChangeDevice : IChangeDevice
    {
        private readonly IProjectService projectService;

        private readonly ISystemEngine systemEngine;

        private readonly LengthyOperationModel lengthyOperationModel;

        private static readonly Guid CHANGECOMMAND_GUID = new Guid("{714E9444-30F7-4749-A434-7C12595EFCF1}");

        public ChangeDevice(IProjectService projectService, ISystemEngine systemEngine,
            LengthyOperationModel lengthyOperationModel)
        {
            this.projectService = projectService;
            this.systemEngine = systemEngine;
            this.lengthyOperationModel = lengthyOperationModel;
        }

        public void Change(Guid deviceGuid)
        {
            // The lengthy operation is started and marked active before the command runs. The
            // finally block finishes it and clears the flag even when the command throws.
            this.lengthyOperationModel.StartNew();
            this.lengthyOperationModel.IsActive = true;

            try
            {
                // The device GUID, as a string, is the command's only batch argument.
                GetManager().ExecuteCommand(CHANGECOMMAND_GUID, new string[] { deviceGuid.ToString() });
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so callers are not told whether the change
                // happened.
                Log.Error(e);
            }
            finally
            {
                this.lengthyOperationModel.Finish();
                this.lengthyOperationModel.IsActive = false;
            }
        }

        public bool IsChangeable(Guid deviceGuid)
        {
            // The command is fetched first, then the devices view is shown and the device node
            // selected. IsVisible takes no device argument, so its answer reflects that selection.
            ICommand cmd = GetManager().GetCommand(CHANGECOMMAND_GUID);

            systemEngine.ViewDevices();
            this.projectService.PrimaryProject.SelectNodeInDevicesStructuredView(deviceGuid);

            if (cmd != null)
            {
                return cmd.IsVisible(true);
            }
            // An unavailable command reports false, but the view and selection have already
            // changed.
            return false;
        }

        private static ICommandManager2 GetManager()
        {
            // The cast throws if the engine's command manager is not an ICommandManager2.
            return (ICommandManager2)SystemInstances.Engine.CommandManager;
        }
    }
}
