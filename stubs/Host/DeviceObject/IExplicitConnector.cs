// Stand-in for the host's API: a connector shown as an object of its own in the device tree, and
// the adapters (slots) of a connector.
using System.Collections;
using System.Collections.Generic;

namespace _3S.CoDeSys.DeviceObject
{
    public interface IExplicitConnector : IConnector
    {
        /// <summary>Interfaces of the devices that can be inserted at this child index.</summary>
        string[] GetPossibleInterfacesForInsert(int nInsertPosition);
    }

    public class ConnectorInterface
    {
        public ConnectorInterface(string stInterface) { Interface = stInterface; }
        public string Interface { get; private set; }
        public override string ToString() { return Interface; }
    }

    public interface IConnector7 : IConnector
    {
        ICollection<ConnectorInterface> AdditionalInterfaces { get; }
    }

    public interface IAdapter
    {
        int ModulesCount { get; }
    }

    /// <summary>An adapter that takes a variable number of devices.</summary>
    public interface IVarAdapter : IAdapter
    {
        int? MaxDevices { get; }
    }
}
