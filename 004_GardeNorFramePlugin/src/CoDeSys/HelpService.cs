/*
 * Opens the about box, the main help and context help by creating workbench components from fixed
 * GUIDs. A component that cannot be created makes the call return silently.
 */
using System;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Commands;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.OnlineHelp;

namespace GardeNor.Frame.Plugin.CoDeSys
{
    public class HelpService : IHelpService
    {
        private static readonly Guid SE_IXMETOR_ABOUT_COMMAND_GUID = new Guid(@"{6AAA8BC2-AEB4-4b0b-B124-16DACD237DEF}");
        private static readonly Guid CoDeSys_HELP_COMMAND_GUID = new Guid(@"{c77b06ec-960b-41b7-b53a-66fd0b835665}");
        private static readonly Guid CoDeSys_OnlineHelpService_GUID = new Guid("ef0330ce-5108-4f66-ba7a-100f9d4af87d");

        public void ShowAbout()
        {
            // The newest available version of the command component is requested. A null result
            // ends the call, but an object of the wrong type makes the cast throw.
            var helpCommand = (ICommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(SE_IXMETOR_ABOUT_COMMAND_GUID, new NewestVersionConstraint());
            if (helpCommand == null)
                return;
            // The command runs in batch mode with an empty argument array.
            helpCommand.ExecuteBatch(new string[0]);
        }

        public void ShowIXMETORHelp()
        {
            var helpCommand = (ICommand)ComponentManager.Singleton.InstanceFactory.CreateInstance(CoDeSys_HELP_COMMAND_GUID, new NewestVersionConstraint());
            if (helpCommand == null)
                return;
            helpCommand.ExecuteBatch(new string[0]);
        }

        public void ShowContextSensitiveHelp(String associatedOnlineHelpTopic)
        {
            // Unlike the two methods above, this creates the service without a version constraint.
            var service = (IOnlineHelpService)ComponentManager.Singleton.CreateInstance(CoDeSys_OnlineHelpService_GUID);
            if (service != null)
            {
                // A null topic opens the help homepage. An empty string is still passed on as a
                // topic.
                if(associatedOnlineHelpTopic != null)
                {
                    service.ShowTopic(associatedOnlineHelpTopic);
                }
                else
                {
                    service.ShowHomepage();
                }
            }
        }
    }
}
