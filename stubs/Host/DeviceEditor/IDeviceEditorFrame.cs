// Stand-in for the host's API: the frame that holds a device editor's pages and gives them the device.
using System;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.DeviceEditor
{
    public interface IDeviceEditorFrame
    {
        /// <summary>forWrite: the device is changed by the caller.</summary>
        IDeviceObject GetDeviceObject(bool forWrite);

        /// <summary>A parameter of the device changed outside the editor's pages.</summary>
        event EventHandler<ParameterChangedEventArgs> ParameterChanged;

        event EventHandler OnlineStateChanged;
    }

    public class ParameterChangedEventArgs : EventArgs
    {
        public ParameterChangedEventArgs(IParameter parameter, string path)
        {
            Parameter = parameter;
            Path = path;
        }

        public IParameter Parameter { get; private set; }

        /// <summary>The sub-element's identifier, or "" for the parameter itself.</summary>
        public string Path { get; private set; }
    }
}
