// Stand-in for the host's API: a device editor, created by an IDeviceEditorFactory; implemented by the plug-ins.
using System;

namespace _3S.CoDeSys.DeviceEditor
{
    public delegate bool HideParameterDelegate(long parameterId, string path);

    public interface IDeviceEditor : IDisposable
    {
        IDeviceEditorFrame DeviceEditorFrame { get; set; }
        HideParameterDelegate GetParameterFilter();
        bool HideGenericEditor { get; }
        IEditorPage[] Pages { get; }
        void Reload();
        void Save(bool commit);
    }

    public interface IDeviceEditorFactory
    {
        /// <summary>How well the factory's editor fits the device; -1 when it does not.</summary>
        int GetMatch(_3S.CoDeSys.DeviceObject.IDeviceObject deviceObject);
        IDeviceEditor Create(_3S.CoDeSys.DeviceObject.IDeviceObject deviceObject, HideParameterDelegate paramFilter);
    }
}
