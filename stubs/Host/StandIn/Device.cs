// Stand-in for the host's API: a device object (and, in the repository, a device description).
using System.Collections.Generic;
using _3S.CoDeSys.Core.Device;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;

namespace _3S.CoDeSys.StandIn
{
    /// <summary>
    /// Builds a device around its identification and info, with one string table that its own
    /// parameter set and its connectors' sets share. AddConnector creates an ExplicitConnector when
    /// asked, GetConnector returns the first connector with the id or null, and
    /// GetPossibleInterfacesForInsert lists each interface of the implicit parent-role connectors
    /// once.
    /// </summary>
    public class Device : ProjectObject, IDeviceObject5, IDeviceDescription
    {
        public Device(IDeviceIdentification identification, DeviceInfo info)
        {
            DeviceIdentification = identification;
            DeviceInfo = info;
            DeviceParameterSet = new ParameterSet(StringTable);
        }

        public DriverInfo DriverInfo { get; } = new DriverInfo();

        IDriverInfo IDeviceObject2.DriverInfo
        {
            get { return DriverInfo; }
        }

        public IDeviceIdentification DeviceIdentification { get; set; }

        public IDeviceInfo DeviceInfo { get; private set; }

        public ConnectorCollection Connectors { get; } = new ConnectorCollection();

        IConnectorCollection IDeviceObject.Connectors
        {
            get { return Connectors; }
        }

        IConnectorCollection IDeviceDescription.Connectors
        {
            get { return Connectors; }
        }

        public ParameterSet DeviceParameterSet { get; private set; }

        IParameterSet IDeviceObject.DeviceParameterSet
        {
            get { return DeviceParameterSet; }
        }

        public CustomItemList CustomItems { get; } = new CustomItemList();

        ICustomItemList IDeviceObject.CustomItems
        {
            get { return CustomItems; }
        }

        /// <summary>Localized strings of the description, shared by the device's parameter sets.</summary>
        public StringTable StringTable { get; } = new StringTable();

        public bool Disable { get; set; }

        public bool SimulationMode { get; set; }

        public IDeviceIdentification DeviceIdentificationNoSimulation
        {
            get { return DeviceIdentification; }
        }

        /// <summary>Vendor attributes of the description (&lt;Attribute name="..."&gt;value&lt;/Attribute&gt;).</summary>
        public System.Collections.Specialized.StringDictionary Attributes { get; } = new System.Collections.Specialized.StringDictionary();

        public bool AllowTopLevel { get; set; } = true;

        public bool HideInCatalogue { get; set; }

        /// <summary>Children plug into the device's own (parent-role) implicit connectors, at any position.</summary>
        public string[] GetPossibleInterfacesForInsert(int nInsertPosition)
        {
            var interfaces = new List<string>();
            foreach (Connector connector in Connectors)
                if (connector.ConnectorRole == ConnectorRole.Parent && !connector.IsExplicit && !interfaces.Contains(connector.Interface))
                    interfaces.Add(connector.Interface);
            return interfaces.ToArray();
        }

        public Connector AddConnector(int connectorId, string interfaceName, ConnectorRole role, bool isExplicit = false)
        {
            var connector = isExplicit ? new ExplicitConnector(this, connectorId, interfaceName, role) : new Connector(this, connectorId, interfaceName, role);
            Connectors.Add(connector);
            return connector;
        }

        public Connector GetConnector(int connectorId)
        {
            foreach (Connector connector in Connectors)
                if (connector.ConnectorId == connectorId)
                    return connector;
            return null;
        }
    }

    public class ConnectorCollection : List<IConnector>, IConnectorCollection
    {
    }
}
