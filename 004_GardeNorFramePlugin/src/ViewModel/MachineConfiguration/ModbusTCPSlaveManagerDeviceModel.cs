using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using System.Collections.Generic;
using System.Windows.Media;

namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    /// <summary>
    /// view model of modbus TCP slave
    /// </summary>
    public class ModbusTCPSlaveManagerDeviceModel : DeviceModel, IBusDeviceModel, IPortManager
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ModbusTCPSlaveManagerDeviceModel"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        public ModbusTCPSlaveManagerDeviceModel(IDevice device)
            : base(device)
        {
        }

        #endregion

        #region IBusDeviceModel

        /// <summary>
        /// Gets the virtual connection port.
        /// </summary>
        public IConnectionPort VirtualConnectionPort
        {
            get
            {
                // This device exposes no virtual connection port; callers get null.
                return null;
            }
        }

        /// <summary>
        /// Gets the address parameters.
        /// </summary>
        public ICollection<IParameterElement> AddressParameters
        {
            get
            {
                List<IParameterElement> parameterElements = new List<IParameterElement>();
                // Parameters from every implicit connector whose interface name starts with
                // "Common.Ethernet" are collected, in connector order; with none, an empty list
                // comes back, never null.
                foreach (IExplicitAndImplicitConnector connector in this.ImplicitConnectors)
                {
                    if (connector.InterfaceName.StartsWith("Common.Ethernet"))
                    {
                        foreach (IParameterElement parameterelement in connector.ParameterCollection)
                        {
                            parameterElements.Add(parameterelement);
                        }
                    }
                }
                return parameterElements;
            }
        }

        /// <summary>
        /// Gets the address parameter.
        /// </summary>
        public IParameterValueObject AddressParameter
        {
            get
            {
                // The unit ID is used as the address, searched for only among Ethernet connectors.
                return GetSpecificParameter(ParameterIDs.Modbus_TCP_Slave_UnitId, new[] { "Common.Ethernet" });
            }
        }

        /// <summary>
        /// Gets the baudrate parameter.
        /// </summary>
        public IParameterValueObject BaudrateParameter
        {
            get
            {
                // A TCP slave has no baud rate, so this is always null.
                return null;
            }
        }

        #endregion

        #region IPortManager

        /// <summary>
        /// Gets the color of the port.
        /// </summary>
        public Color PortColor
        {
            get
            {
                // The port colour is always the Ethernet colour, unlike serial devices.
                return NetworkColorCoding.EthernetColor;
            }
        }

        /// <summary>
        /// Gets the port color brush.
        /// </summary>
        public Brush PortColorBrush
        {
            get
            {
                return NetworkColorCoding.EthernetColorBrush;
            }
        }

        #endregion
    }
}
