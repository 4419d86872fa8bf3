/*
 * Represents an AS-Interface connection port. It keeps the base port's constructors and behaviour
 * and overrides only how the port is shown and classified. It always returns the fixed
 * AS-Interface colour, brush and connection type.
 */
using System.Windows.Media;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public class ASIConnectionPort : GenericConnectionPort
    {
        /// <summary>
        /// All three constructors pass their arguments unchanged to GenericConnectionPort. They
        /// differ only in whether the port gets a callback, a fixed manager or neither.
        /// </summary>
        public ASIConnectionPort(IExplicitAndImplicitConnector connector, GetPortManagerOfPortEventHandler getPortManagerOfPort)
            : base(connector, getPortManagerOfPort)
        {

        }

        public ASIConnectionPort(IExplicitAndImplicitConnector connector)
            : base(connector)
        {
        }

        public ASIConnectionPort(IExplicitAndImplicitConnector connector, IPortManager portManager)
            : base(connector, portManager)
        {
        }

        public override Brush PortColorBrush
        {
            get
            {
                return NetworkColorCoding.AsiConnectionColorBrush;
            }
        }

        /// <summary>
        /// Every instance reports ASIConnection whatever connector it wraps.
        /// </summary>
        public override NetworkConnectionTypes ConnectionType
        {
            get
            {
                return NetworkConnectionTypes.ASIConnection;
            }
        }

        public override Color PortColor
        {
            get
            {
                return NetworkColorCoding.AsiConnectionColor;
            }
        }
    }
}
