// Stand-in for the host's API: the frame the host gives a connector editor and its parameter rules;
// it hands out the connectors of the edited device.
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
    }
}
