/*
 * Specializes the generic connection port so that a virtual link reports its own connection type
 * but is drawn with the unknown-port-manager colour and brush, leaving everything else to the base
 * class.
 */
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public class VirtualConnectionPort : GenericConnectionPort
    {
        /// <summary>
        /// Each constructor forwards its arguments unchanged to the matching base constructor and
        /// adds no state.
        /// </summary>
        public VirtualConnectionPort(IExplicitAndImplicitConnector connector, GetPortManagerOfPortEventHandler getPortManagerOfPort) : base(connector, getPortManagerOfPort) { }
        public VirtualConnectionPort(IExplicitAndImplicitConnector connector) : base(connector) { }
        public VirtualConnectionPort(IExplicitAndImplicitConnector connector, IPortManager portManager) : base(connector, portManager) { }

        public override NetworkConnectionTypes ConnectionType => NetworkConnectionTypes.VirtualConnection;

        /// <summary>
        /// Colour and brush read the same coding entry, so change both together to keep them
        /// matching.
        /// </summary>
        public override System.Windows.Media.Color PortColor => NetworkColorCoding.UnknownPortManagerColor;

        public override System.Windows.Media.Brush PortColorBrush => NetworkColorCoding.UnknownPortManagerColorBrush;
    }
}
