// Stand-in for the host's API: the host's devices view, a plain tree of the primary project's
// objects (device, connector and application nodes by their names), read when the view opens.
using System;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Views;

namespace _3S.CoDeSys.StandIn
{
    [TypeGuid("{2CAF2BCF-4A8E-4B63-9B52-0C2E8F0B77D1}")]
    public class DevicesView : IView
    {
        public static readonly Guid TypeGuid = new Guid("{2CAF2BCF-4A8E-4B63-9B52-0C2E8F0B77D1}");
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill };

        public DevicesView()
        {
            var project = Services.Engine.Projects.PrimaryProject;
            if (project == null)
                return;
            foreach (Guid guid in Services.ObjectManager.GetTopLevelObjects(project.Handle))
                _tree.Nodes.Add(Node(project.Handle, guid));
            _tree.ExpandAll();
        }

        public string Caption { get { return "Devices"; } }

        public Control Control { get { return _tree; } }

        private static TreeNode Node(int projectHandle, Guid guid)
        {
            var metaObject = Services.ObjectManager.GetObjectToRead(projectHandle, guid);
            var node = new TreeNode(metaObject.Name) { Tag = guid };
            foreach (Guid child in metaObject.SubObjectGuids)
                node.Nodes.Add(Node(projectHandle, child));
            return node;
        }
    }
}
