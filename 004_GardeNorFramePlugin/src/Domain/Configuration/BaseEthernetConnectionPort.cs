/*
 * Defines the port type used for Ethernet links in the network configuration. Its constructors
 * only forward the connector to the base class, with a port manager, a callback that fetches one,
 * or neither. The port's connection type, legend colour and brush are fixed to the Ethernet
 * values, whatever connector is passed in. The XBT Ethernet port shown below inherits all three
 * values without overriding them.
 */
namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    using GardeNor.Frame.Plugin.CoDeSys;
    using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
    using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

    /// <summary>
    /// Implements the base connection port for ethernet connections.
    /// </summary>
    public class BaseEthernetConnectionPort : GenericConnectionPort
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseEthernetConnectionPort"/> class.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="getPortManagerOfPort">A callback to get the PortManager from the ViewModel.</param>
        public BaseEthernetConnectionPort(IExplicitAndImplicitConnector connector, GetPortManagerOfPortEventHandler getPortManagerOfPort)
            : base(connector, getPortManagerOfPort)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseEthernetConnectionPort"/> class.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="portManager">The port manager.</param>
        public BaseEthernetConnectionPort(IExplicitAndImplicitConnector connector, IPortManager portManager)
            : base(connector, portManager)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseEthernetConnectionPort"/> class.
        /// </summary>
        /// <param name="connector">The connector.</param>
        public BaseEthernetConnectionPort(IExplicitAndImplicitConnector connector)
            : base(connector)
        {
        }

        /// <summary>
        /// Gets the NetworkConnectionType.
        /// </summary>
        /// <value>
        /// The <see cref="NetworkConnectionTypes"/>.
        /// </value>
        public override NetworkConnectionTypes ConnectionType
        {
            // Constant result, so every port of this type or of a subclass that does not override
            // it is grouped as Ethernet, whatever its connector.
            get { return NetworkConnectionTypes.EthernetConnection; }
        }

        /// <summary>
        /// Gets the unique legend color of the NetworkConnectionType.
        /// </summary>
        /// <value>
        /// The <see cref="System.Windows.Media.Color"/>.
        /// </value>
        public override System.Windows.Media.Color PortColor
        {
            // Read from the shared colour table so that all Ethernet ports and the legend show one
            // colour; changing it here would set this port type apart from the rest.
            get { return NetworkColorCoding.EthernetColor; }
        }

        /// <summary>
        /// Gets the unique legend color brush of the NetworkConnectionType.
        /// </summary>
        /// <value>
        /// The color of the port.
        /// </value>
        public override System.Windows.Media.Brush PortColorBrush
        {
            // Taken from the same table as the colour, so the brush used for drawing matches the
            // legend colour; if one is changed, change the other with it.
            get { return NetworkColorCoding.EthernetColorBrush; }
        }
    }
}
