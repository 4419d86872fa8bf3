// Stand-in for the host's API: the host's device editor, the editor view of a device. It shows the
// pages of the plug-ins' device editor that fits the device best (IDeviceEditorFactory.GetMatch), one
// tab a page, with the device's editor frame behind it.
using System;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceEditor;

namespace _3S.CoDeSys.StandIn
{
    [TypeGuid("{c316ab8f-76a5-4e9e-9c41-3304a6f77a99}")]
    public class DeviceEditorViewFactory : IModelessEditorViewFactory
    {
        public static readonly Guid TypeGuid = new Guid("{c316ab8f-76a5-4e9e-9c41-3304a6f77a99}");

        public string Name
        {
            get { return "Device editor"; }
        }

        public IEditorView Create()
        {
            return new DeviceEditorView();
        }
    }

    public class DeviceEditorView : UserControl, IEditorView, IEditor
    {
        private IDeviceEditor editor;

        public string Caption
        {
            get { return GetObjectToRead().Name; }
        }

        public Control Control
        {
            get { return this; }
        }

        public IEditor Editor
        {
            get { return this; }
        }

        public int ProjectHandle { get; private set; }

        public Guid ObjectGuid { get; private set; }

        public void SetObject(int nProjectHandle, Guid objectGuid)
        {
            ProjectHandle = nProjectHandle;
            ObjectGuid = objectGuid;
            var device = (Device)GetObjectToRead().Object;
            IDeviceEditorFactory best = EditorFactories.Best<IDeviceEditorFactory>(f => f.GetMatch(device));
            if (best == null)
                return;
            editor = best.Create(device, null);
            editor.DeviceEditorFrame = new DeviceEditorFrame(device);
            Reload();
        }

        public IMetaObject GetObjectToRead()
        {
            return Services.ObjectManager.GetObjectToRead(ProjectHandle, ObjectGuid);
        }

        public void Reload()
        {
            if (editor == null)
                return;
            editor.Reload();
            Controls.Clear();
            var tabs = new TabControl { Dock = DockStyle.Fill };
            foreach (IEditorPage page in editor.Pages)
            {
                var tab = new TabPage(page.PageName);
                page.Control.Dock = DockStyle.Fill;
                tab.Controls.Add(page.Control);
                tabs.TabPages.Add(tab);
            }
            Controls.Add(tabs);
        }

        public void Save(bool commit)
        {
            if (editor != null)
                editor.Save(commit);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && editor != null)
                editor.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>How the host picks an editor: the loaded factory of a kind that answers the highest match.</summary>
    public static class EditorFactories
    {
        /// <summary>Asks every loaded factory of this kind for its match; the highest non-negative one wins.</summary>
        public static T Best<T>(Func<T, int> match) where T : class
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
