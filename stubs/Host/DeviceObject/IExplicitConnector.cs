// Stand-in for the host's API: a connector shown as an object of its own in the device tree (the
// devices plugged into it are its child objects), the later versions of the connector interface,
// and the adapters (slots) of a connector.
using System.Collections;
using System.Collections.Generic;
using _3S.CoDeSys.Core.Objects;

namespace _3S.CoDeSys.DeviceObject
{
    public interface IExplicitConnector : IConnector7, IObject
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

    public interface IConnector5 : IConnector
    {
        /// <summary>Iterates over the modules (device objects) plugged into this connector.</summary>
        IIoModuleIterator CreateModuleIterator();
    }

    public interface IIoModuleIterator
    {
        bool MoveToFirstChild();

        bool MoveToNextSibling();

        IMetaObjectStub Current { get; }
    }

    public interface IConnector7 : IConnector5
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
