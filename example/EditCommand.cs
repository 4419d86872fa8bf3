using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;

namespace Example
{
    /// <summary>
    /// edit PROJECT DEVICE [CONNECTOR]: the host opens the best-matching editor of the device (or,
    /// given a connector id, of that connector), hands it the editor frame and shows its pages in
    /// a window. Closing the window saves the project.
    /// </summary>
    public static class EditCommand
    {
        public static int Run(string[] args, TextWriter output)
        {
            if (args.Length < 2 || args.Length > 3)
            {
                output.WriteLine("usage: edit PROJECT DEVICE [CONNECTOR]");
                return 2;
            }
            ServiceLoader.Start();
            IProject project = SystemInstances.Engine.Projects.OpenProject(args[0], null);
            try
            {
                Form window = Open(project.Handle, args[1], args.Length > 2 ? int.Parse(args[2]) : (int?)null);
                if (window == null)
                {
                    return 1;
                }
                Application.Run(window);
                project.Save();
                output.WriteLine("Saved {0}.", args[0]);
                return 0;
            }
            finally
            {
                project.Close();
            }
        }

        /// <summary>The window showing the editor's pages; null when the device or an editor for it is missing.</summary>
        public static Form Open(int projectHandle, string deviceName, int? connectorId)
        {
            Device device = SystemInstances.ObjectMgr.GetAllObjects(projectHandle, deviceName)
                .Select(guid => SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, guid).Object)
                .OfType<Device>().FirstOrDefault();
            if (device == null)
            {
                Console.Error.WriteLine("no device named " + deviceName);
                return null;
            }
            DeviceEditorFrame frame = new DeviceEditorFrame(device);
            IDisposable editor;
            IEditorPage[] pages;
            if (connectorId == null)
            {
                IDeviceEditorFactory factory = Best<IDeviceEditorFactory>(f => f.GetMatch(device));
                IDeviceEditor deviceEditor = factory == null ? null : factory.Create(device, null);
                if (deviceEditor == null)
                {
                    Console.Error.WriteLine("no device editor fits " + deviceName);
                    return null;
                }
                deviceEditor.DeviceEditorFrame = frame;
                deviceEditor.Reload();
                editor = deviceEditor;
                pages = deviceEditor.Pages;
            }
            else
            {
                IConnector connector = device.GetConnector(connectorId.Value);
                IConnectorEditorFactory factory = connector == null ? null : Best<IConnectorEditorFactory>(f => f.GetMatch(device, connector));
                IConnectorEditor connectorEditor = factory == null ? null : factory.Create(device, connector, null);
                if (connectorEditor == null)
                {
                    Console.Error.WriteLine("no connector editor fits connector " + connectorId + " of " + deviceName);
                    return null;
                }
                connectorEditor.ConnectorEditorFrame = frame;
                connectorEditor.ConnectorId = connectorId.Value;
                connectorEditor.Reload();
                editor = connectorEditor;
                pages = connectorEditor.Pages;
            }

            Form window = new Form();
            window.Text = deviceName + " - " + editor.GetType().Name;
            window.ClientSize = new System.Drawing.Size(900, 480);
            TabControl tabs = new TabControl();
            tabs.Dock = DockStyle.Fill;
            foreach (IEditorPage page in pages)
            {
                TabPage tab = new TabPage(page.PageName);
                page.Control.Dock = DockStyle.Fill;
                tab.Controls.Add(page.Control);
                tabs.TabPages.Add(tab);
            }
            window.Controls.Add(tabs);
            window.FormClosed += delegate { editor.Dispose(); };
            return window;
        }

        /// <summary>Asks every loaded factory of this kind for its match; the highest non-negative one wins.</summary>
        private static T Best<T>(Func<T, int> match) where T : class
        {
            T best = null;
            int bestMatch = -1;
            foreach (Guid typeGuid in ComponentManager.Singleton.FindTypeGuids(typeof(T)))
            {
                T factory = (T)ComponentManager.Singleton.CreateInstance(typeGuid);
                int value = match(factory);
                if (value > bestMatch)
                {
                    best = factory;
                    bestMatch = value;
                }
            }
            return best;
        }
    }
}
