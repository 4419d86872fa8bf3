// Stand-in for the host's API: the frame the host gives a connector editor and its parameter rules;
// it hands out the connectors of the edited device and passes the host's parameter changes on.
using System;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class ConnectorEditorFrame : IConnectorEditorFrame
    {
        public ConnectorEditorFrame(Device device)
        {
            Device = device;
        }

        public Device Device { get; private set; }

        public IConnector GetConnector(int connectorId)
        {
            return GetConnector(connectorId, false);
        }

        public IConnector GetConnector(int connectorId, bool forWrite)
        {
            return Device.GetConnector(connectorId);
        }

        public event EventHandler<ParameterChangedEventArgs> ParameterChanged;

        /// <summary>The host changed a parameter (path: a sub-element's identifier, or ""): the pages refresh it.</summary>
        public void RaiseParameterChanged(IParameter parameter, string path)
        {
            if (ParameterChanged != null)
                ParameterChanged(this, new ParameterChangedEventArgs(parameter, path));
        }
    }
}
