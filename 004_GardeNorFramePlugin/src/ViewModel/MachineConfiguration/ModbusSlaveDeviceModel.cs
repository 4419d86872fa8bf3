using System.Collections.Generic;
using System.Linq;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// M258 Modbus Slave, Model Class
    /// </summary>
    public class ModbusSlaveDeviceModel : DeviceModel, IBusDeviceModel
    {
        private readonly IConnectionPort virtualConnectionPort;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device"></param>
        public ModbusSlaveDeviceModel(IDevice device)
            : base(device)
        {
            // Serial slave: a virtual connector with index 1 backs the single serial port.
            IExplicitAndImplicitConnector connector = new VirtualConnector(this, 1)
            {
                Name = "Virtual Port"
            };
            virtualConnectionPort = new SerialConnectionPort(connector);
            virtualConnectionPort.TooltipText = virtualConnectionPort.Name;
            VirtualConnectionPorts.Add(virtualConnectionPort);
        }

        /// <summary>
        /// Gets the virtual connection port.
        /// </summary>
        /// <value>The virtual connection port.</value>
        public IConnectionPort VirtualConnectionPort
        {
            get { return virtualConnectionPort; }
        }

        /// <summary>
        /// Gets the device address parameters
        /// </summary>
        public ICollection<IParameterElement> AddressParameters
        {
            get
            {
                // Always exactly one entry, which may be null if GetSpecificParameter finds
                // nothing.
                return new List<IParameterElement> {
                    GetSpecificParameter(ParameterIDs.Modbus_TCP_SlaveAtModbusTCPMaster_UnitID, "Zallanex.ModbusSerial")
                };
            }
        }

        /// <summary>
        /// Gets the Address parameter
        /// </summary>
        public IParameterValueObject AddressParameter
        {
            get
            {
                // Builds a new one-item list on each call and takes its entry.
                return AddressParameters.First();
            }
        }

        /// <summary>
        /// Gets the baudrate parameter
        /// </summary>
        public IParameterValueObject BaudrateParameter
        {
            get
            {
                return null;
            }
        }
    }
}
