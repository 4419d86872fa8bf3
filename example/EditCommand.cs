using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Printing;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.StandIn;
using EditorPlugIns;

namespace Example
{
    /// <summary>
    /// edit PROJECT DEVICE [CONNECTOR]: the host opens the best-matching editor of the device (or,
    /// given a connector id, of that connector), hands it the editor frame and shows its pages in
    /// a window. edit PROJECT OBJECT: a hardware object (counters, axes) opens in the editor of its
    /// plug-in, the counter/axis editor, with a page per variable. The window's Print button
    /// prints the shown page as the host's print command does. Closing the window saves the project.
    /// </summary>
    public static class EditCommand
    {
        public static int Run(string[] args, TextWriter output)
        {
            if (args.Length < 2 || args.Length > 3)
            {
                output.WriteLine("usage: edit PROJECT DEVICE [CONNECTOR] | edit PROJECT HARDWARE-OBJECT");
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
            IObject found = SystemInstances.ObjectMgr.GetAllObjects(projectHandle, deviceName)
                .Select(guid => SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, guid).Object)
                .FirstOrDefault(o => o is Device || o is HardwareObject);
            Device device = found as Device;
            if (found == null)
            {
                Console.Error.WriteLine("no device or hardware object named " + deviceName);
                return null;
            }
            DeviceEditorFrame frame = device == null ? null : new DeviceEditorFrame(device);
            IDisposable editor;
            IEditorPage[] pages;
            if (device == null)
            {
                CounterEditor counterEditor = new CounterEditor();
                counterEditor.SetObject(projectHandle, found.MetaObject.ObjectGuid);
                pages = counterEditor.Pages;
                editor = null;
            }
            else if (connectorId == null)
            {
                IDeviceEditorFactory factory = EditorFactories.Best<IDeviceEditorFactory>(f => f.GetMatch(device));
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
                IConnectorEditorFactory factory = connector == null ? null : EditorFactories.Best<IConnectorEditorFactory>(f => f.GetMatch(device, connector));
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
            window.Text = deviceName + " - " + (editor == null ? typeof(CounterEditor) : editor.GetType()).Name;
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
            if (pages.Any(p => p is IPrintableEx))
            {
                Button print = new Button { Name = "print", Text = "Print", Dock = DockStyle.Bottom };
                string projectPath = SystemInstances.Engine.Projects.GetProjectByHandle(projectHandle).Path;
                print.Click += delegate
                {
                    foreach (string file in Print(pages[tabs.SelectedIndex], projectPath))
                        Console.WriteLine("Printed " + file);
                };
                window.Controls.Add(print);
            }
            window.FormClosed += delegate
            {
                if (editor != null)
                    editor.Dispose();
            };
            return window;
        }

        /// <summary>
        /// The host's print command on a page that can print: its painter draws one A4 page after
        /// the other, here each into a PNG file beside the project (no printer is installed).
        /// Returns the files written; none for a page that cannot print.
        /// </summary>
        public static string[] Print(IEditorPage page, string projectPath)
        {
            List<string> files = new List<string>();
            IPrintableEx printable = page as IPrintableEx;
            if (printable == null)
                return files.ToArray();
            IPrintPainterEx painter = printable.CreatePrintPainter(0, -1);
            PrintContext context = new PrintContext { FullPageRect = new Rectangle(0, 0, 827, 1169), ThisPageRect = new Rectangle(60, 60, 707, 1049) };
            bool more = true;
            while (more)
            {
                using (Bitmap bitmap = new Bitmap(context.FullPageRect.Width, context.FullPageRect.Height))
                using (context.Graphics = Graphics.FromImage(bitmap))
                {
                    context.Graphics.Clear(Color.White);
                    context.CurrentPage++;
                    int consumedHeight;
                    more = painter.PrintPage(context, out consumedHeight);
                    string file = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(projectPath)),
                        Path.GetFileNameWithoutExtension(projectPath) + " - " + page.PageName + " - " + context.CurrentPage + ".png");
                    bitmap.Save(file, ImageFormat.Png);
                    files.Add(file);
                }
            }
            return files.ToArray();
        }

        /// <summary>The page the print command hands a painter: an A4 page at 100 dots per inch.</summary>
        private class PrintContext : IPrintContext
        {
            public Graphics Graphics { get; set; }
            public Rectangle ThisPageRect { get; set; }
            public Rectangle FullPageRect { get; set; }
            public int CurrentPage { get; set; }

            /// <summary>Captions are not printed here; they take no room.</summary>
            public bool AddCaption(string caption, int relativeCaptionLevel, int startPosition, out int consumedHeight)
            {
                consumedHeight = 0;
                return true;
            }
        }
    }
}
