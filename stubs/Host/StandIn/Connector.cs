// Stand-in for the host's API: a connector of a device with its host parameters.
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    public class Connector : IConnector
    {
        private readonly Device _device;

        internal Connector(Device device, int connectorId, string interfaceName, ConnectorRole role)
        {
            _device = device;
            ConnectorId = connectorId;
            Interface = interfaceName;
            VisibleInterfaceName = interfaceName;
            ConnectorRole = role;
            HostParameterSet = new ParameterSet(device.StringTable);
        }

        public int ConnectorId { get; private set; }

        public string Interface { get; private set; }

        public string VisibleInterfaceName { get; set; }

        public ConnectorRole ConnectorRole { get; private set; }

        public bool IsExplicit { get; set; }

        public int ModuleType { get; set; }

        public ParameterSet HostParameterSet { get; internal set; }

        IParameterSet IConnector.HostParameterSet
        {
            get { return HostParameterSet; }
        }

        public CustomItemList CustomItems { get; } = new CustomItemList();

        ICustomItemList IConnector.CustomItems
        {
            get { return CustomItems; }
        }

        /// <summary>The slots of the connector (&lt;Adapter modules="n" [maxDevices="m"]/&gt;).</summary>
        public System.Collections.Generic.List<IAdapter> Adapters { get; } = new System.Collections.Generic.List<IAdapter>();

        System.Collections.IEnumerable IConnector.Adapters
        {
            get { return Adapters; }
        }

        public IDeviceObject GetDeviceObject()
        {
            return _device;
        }
    }
}
