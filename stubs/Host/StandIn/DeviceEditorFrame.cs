// Stand-in for the host's API: the frame the host gives the editors of one device. It hands out
// the device and its connectors, is the editor view whose editor stores the device in its
// project, and passes the host's parameter and online-state changes on to the pages.
using System;
using System.Windows.Forms;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.Core.Views;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class DeviceEditorFrame : ConnectorEditorFrame, IDeviceEditorFrame, IEditorView, IEditor
    {
        public DeviceEditorFrame(Device device) : base(device)
        {
        }

        public event EventHandler OnlineStateChanged;

        public IDeviceObject GetDeviceObject(bool forWrite)
        {
            return Device;
        }

        public IEditor Editor
        {
            get { return this; }
        }

        public int ProjectHandle
        {
            get { return Device.MetaObject.ProjectHandle; }
        }

        public Guid ObjectGuid
        {
            get { return Device.MetaObject.ObjectGuid; }
        }

        public string Caption
        {
            get { return Device.MetaObject.Name; }
        }

        /// <summary>The panel the editor pages are shown in.</summary>
        public Control Control { get; } = new Panel { Dock = DockStyle.Fill };

        /// <summary>The frame edits its one device; it takes no other object.</summary>
        public void SetObject(int nProjectHandle, Guid objectGuid)
        {
            if (nProjectHandle != ProjectHandle || objectGuid != ObjectGuid)
                throw new ArgumentException("The device editor frame edits only its own device.");
        }

        public IMetaObject GetObjectToRead()
        {
            return Device.MetaObject;
        }

        /// <summary>The device changed in the project: the pages reload, as after an online change.</summary>
        public void Reload()
        {
            RaiseOnlineStateChanged();
        }

        /// <summary>Stores the device in its project, as the host's editor does.</summary>
        public void Save(bool commit)
        {
            Services.ObjectManager.SetObject(Device.MetaObject, true, null);
        }

        /// <summary>The host logged in or out: the pages reload.</summary>
        public void RaiseOnlineStateChanged()
        {
            if (OnlineStateChanged != null)
                OnlineStateChanged(this, EventArgs.Empty);
        }
    }
}
