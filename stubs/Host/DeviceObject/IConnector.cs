// Stand-in for the host's API: a connector of a device (its side of a bus or slot), holding host parameters.
using System.Collections;

namespace _3S.CoDeSys.DeviceObject
{
    public enum ConnectorRole
    {
        Parent,
        Child
    }

    public interface IConnector
    {
        int ConnectorId { get; }

        string Interface { get; }

        string VisibleInterfaceName { get; }

        ConnectorRole ConnectorRole { get; }

        bool IsExplicit { get; }

        int ModuleType { get; }

        IParameterSet HostParameterSet { get; }

        ICustomItemList CustomItems { get; }

        IDeviceObject GetDeviceObject();

        /// <summary>The adapters (slots) of the connector (IAdapter items).</summary>
        IEnumerable Adapters { get; }
    }

    public interface IConnectorCollection : IEnumerable
    {
        IConnector this[int index] { get; }
    }
}
