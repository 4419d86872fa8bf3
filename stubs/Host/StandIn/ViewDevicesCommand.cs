// Stand-in for the host's API: the host's "Devices" command of the View menu brings the devices
// view of the frame to the front, opening it when it is not open yet.
using System;
using System.Linq;
using _3S.CoDeSys.Core.Components;

namespace _3S.CoDeSys.StandIn
{
    [TypeGuid("{954125EC-3A22-4054-84FB-10609B9F1F5C}")]
    public class ViewDevicesCommand : HostCommand
    {
        private static readonly Guid ViewCategory = new Guid("{7550CC92-8A35-4635-A6A8-7B1882215928}");

        public override Guid Category { get { return ViewCategory; } }

        public override string Name { get { return "Devices"; } }

        public override void ExecuteBatch(string[] arguments)
        {
            var frame = Services.Engine.Frame;
            var view = frame.GetViews(DevicesView.TypeGuid).FirstOrDefault();
            if (view == null)
                frame.OpenView(DevicesView.TypeGuid, null);
            else
                frame.ActiveView = view;
        }
    }
}
