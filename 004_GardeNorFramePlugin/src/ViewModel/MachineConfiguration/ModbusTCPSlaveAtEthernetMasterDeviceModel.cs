/*
 * Models a Modbus TCP slave device whose virtual Ethernet port is built on its first implicit
 * connector. The constructor registers that port in VirtualConnectionPorts. AddressParameters
 * collects parameters from connectors with a Modbus TCP master interface, and both address
 * properties are recomputed on every read. No baud rate applies, so BaudrateParameter is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// Model for Modbus Slave with integrated Ethernet-Master Interface
    /// </summary>
    public class ModbusTCPSlaveAtEthernetMasterDeviceModel : DeviceModel, IBusDeviceModel
    {
        private readonly EthernetConnectionPort virtualConnectionPort;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device"></param>
        public ModbusTCPSlaveAtEthernetMasterDeviceModel(IDevice device)
            : base(device)
        {
            // First() throws InvalidOperationException when the device has no implicit connectors,
            // so construction needs at least one.
            IExplicitAndImplicitConnector connector = ImplicitConnectors.First();
            virtualConnectionPort = new EthernetConnectionPort(connector);
            virtualConnectionPort.TooltipText = virtualConnectionPort.Name;
            VirtualConnectionPorts.Add(virtualConnectionPort);
        }

        /// <summary>
        /// Gets the virtual connection port.
        /// </summary>
        public IConnectionPort VirtualConnectionPort
        {
            get { return virtualConnectionPort; }
        }

        /// <summary>
        /// Gets the device address parameters
        /// </summary>
        /// <value>The device address parameters.</value>
        public ICollection<IParameterElement> AddressParameters
        {
            get
            {
                List<IParameterElement> addressParameste = new List<IParameterElement>();
                foreach (IExplicitAndImplicitConnector childConnector in ImplicitConnectors)
                {
                    // Matches by prefix, so any interface name that begins with this text
                    // qualifies; parameters of every matching connector are appended in connector
                    // order, e.g. two matching connectors with three parameters each yield six
                    // entries.
                    if (childConnector.InterfaceName.StartsWith("Common.ModbusTCPMaster"))
                    {
                        ICollection<IParameterElement> tmpParameters = childConnector.ParameterCollection;
                        foreach (IParameterElement parameter in tmpParameters)
                        {
                            addressParameste.Add(parameter);
                        }
                    }
                }
                return addressParameste;
            }
        }

        /// <summary>
        /// Gets the Address parameter
        /// </summary>
        /// <value>The address parameter.</value>
        public IParameterValueObject AddressParameter
        {
            get
            {
                // Looks up the unit ID by its parameter id and the master interface name, instead
                // of taking an entry from AddressParameters.
                return GetSpecificParameter(ParameterIDs.Modbus_TCP_SlaveAtModbusTCPMaster_UnitID, "Common.ModbusTCPMaster");
            }
        }

        public IParameterValueObject BaudrateParameter
        {
            get
            {
                return null;
            }
        }
    }
}
