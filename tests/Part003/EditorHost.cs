/*
 * Lets the editor tests open a private copy of the sample project and show an editor window for a
 * named device. They can then find controls, tree rows and connector parameters inside it.
 * OpenSample supplies the project the other methods take, Device resolves names within it, and
 * Find, Row and Labels search the shown window and its tree table.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;

namespace Tests.Part003
{
    /// <summary>Opens the example's sample project and its editors as the example's edit command does.</summary>
    internal static class EditorHost
    {
        public static IProject OpenSample()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "example", "editors.project.xml")))
                dir = Path.GetDirectoryName(dir);
            // Each call copies the file to a new temp name, so saves go to the copy and tests do
            // not see each other's edits.
            string copy = Path.Combine(Path.GetTempPath(), "editors-" + Guid.NewGuid().ToString("N") + ".project.xml");
            File.Copy(Path.Combine(dir, "example", "editors.project.xml"), copy);
            return SystemInstances.Engine.Projects.OpenProject(copy, null);
        }

        public static Form Show(IProject project, string device, int? connector)
        {
            Form window = Example.EditCommand.Open(project.Handle, device, connector);
            window.Show();
            return window;
        }

        public static Device Device(IProject project, string name)
        {
            // Takes the first object with that name, and the cast requires it to be a Device.
            Guid guid = SystemInstances.ObjectMgr.GetAllObjects(project.Handle, name)[0];
            return (Device)SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, guid).Object;
        }

        public static T Find<T>(Control root, string name = null) where T : Control
        {
            // Searches depth-first, testing a child before its own controls, so the first match in
            // tree order wins; it returns null if none matches.
            foreach (Control child in root.Controls)
            {
                T found = child as T;
                if (found != null && (name == null || child.Name == name))
                    return found;
                found = Find<T>(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>The shown row whose first cell reads this label.</summary>
        public static TreeTableViewNode Row(TreeTableView view, string label)
        {
            return view.Nodes.FirstOrDefault(n => n.CellValues[0].ToString() == label);
        }

        public static string[] Labels(TreeTableView view)
        {
            // Indents each label by two spaces per ancestor that Depth counts.
            return view.Nodes.Select(n => new string(' ', Depth(view, n) * 2) + n.CellValues[0]).ToArray();
        }

        private static int Depth(TreeTableView view, TreeTableViewNode node)
        {
            int depth = 0;
            // Counts model parents until a null parent is reached.
            for (ITreeTableNode parent = view.GetModelNode(node).Parent; parent != null; parent = parent.Parent)
                depth++;
            return depth;
        }

        public static IParameter Parameter(IProject project, string device, int connector, long id)
        {
            return Device(project, device).GetConnector(connector).HostParameterSet.GetParameter(id);
        }
    }
}
