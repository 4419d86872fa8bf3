namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    using GardeNor.Frame.Plugin.CoDeSys;

    /// <summary>
    /// Implements the XBT ethernet connection port.
    /// </summary>
    public class XBTEthernetConnectionPort : BaseEthernetConnectionPort
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XBTEthernetConnectionPort" /> class.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="getPortManagerOfPort">A callback to get the PortManager from the ViewModel.</param>
        public XBTEthernetConnectionPort(IExplicitAndImplicitConnector connector, GetPortManagerOfPortEventHandler getPortManagerOfPort)
            : base(connector, getPortManagerOfPort)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="XBTEthernetConnectionPort"/> class.
        /// </summary>
        /// <param name="connector">The connector.</param>
        public XBTEthernetConnectionPort(IExplicitAndImplicitConnector connector)
            : base(connector)
        {
        }
    }
}
