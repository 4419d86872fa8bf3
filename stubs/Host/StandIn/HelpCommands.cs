// Stand-in for the host's API: the host's Help menu commands. "Help" opens the online help's home
// page; "About" shows the product and version in the host's message box.
using System;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.StandIn
{
    [TypeGuid("{c77b06ec-960b-41b7-b53a-66fd0b835665}")]
    public class HelpCommand : HostCommand
    {
        internal static readonly Guid HelpCategory = new Guid("{ab91ad5b-a221-457b-b0a7-04dec62342cb}");

        public override Guid Category { get { return HelpCategory; } }

        public override string Name { get { return "Help"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            new OnlineHelpService().ShowHomepage();
        }
    }

    [TypeGuid("{6AAA8BC2-AEB4-4b0b-B124-16DACD237DEF}")]
    public class AboutCommand : HostCommand
    {
        public override Guid Category { get { return HelpCommand.HelpCategory; } }

        public override string Name { get { return "About"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            var assembly = typeof(AboutCommand).Assembly.GetName();
            Services.Engine.MessageService.Information(assembly.Name + " " + assembly.Version);
        }
    }
}
