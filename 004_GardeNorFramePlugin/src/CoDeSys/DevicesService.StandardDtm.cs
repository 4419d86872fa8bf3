namespace GardeNor.Frame.Plugin.CoDeSys
{
    using System;
    using _3S.CoDeSys.Core.Commands;
    using _3S.CoDeSys.Core.Components;
    using _3S.CoDeSys.Core.Objects;
    using _3S.CoDeSys.FdtIntegration;
    using GardeNor.Frame.Plugin.Logging;

    public partial class DevicesService
    {
        /// <summary>
        /// Runs a standard DTM command on the device through the FDT integration command, then
        /// reloads the device editor. Returns null when the command ran, else the error message.
        /// </summary>
        public string ExecuteStandardDTMCommand(Guid objectGuid, StandardDtmCommands dtmCommandToExecute, IEditor deviceEditor)
        {
            if (!projectService.HasPrimaryProject)
                return null;

            try
            {
                projectService.PrimaryProject.SelectNodeInDevicesStructuredView(objectGuid);
                ICommand command = (ICommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(FDT_Integration_CMD_GUID, new NewestVersionConstraint());
                command.ExecuteBatch(new[] { objectGuid.ToString(), dtmCommandToExecute.ToString() });
                if (deviceEditor != null)
                    deviceEditor.Reload();
                return null;
            }
            catch (Exception e)
            {
                Log.Error(e);
                return e.Message;
            }
        }
    }
}
