/*
 * Models a Profibus port of a connector: the connection type is always Profibus, and the colour
 * and brush come from the port's manager when one is attached, otherwise from the fixed Profibus
 * colouring.
 */
using System.Windows.Media;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public class ProfibusConnectionPort : GenericConnectionPort
    {
        public ProfibusConnectionPort(IExplicitAndImplicitConnector connector, GetPortManagerOfPortEventHandler getPortManagerOfPort)
            : base(connector, getPortManagerOfPort)
        {
        }

        public ProfibusConnectionPort(IExplicitAndImplicitConnector connector)
            : base(connector)
        {
        }

        public ProfibusConnectionPort(IExplicitAndImplicitConnector connector, IPortManager portManager) : base(connector, portManager)
        {
        }

        public override EnumerationsAndConstants.NetworkConnectionTypes ConnectionType
        {
            get { return EnumerationsAndConstants.NetworkConnectionTypes.Profibus; }
        }

        public override Color PortColor
        {
            get
            {
                // Reads PortManager once so the null test and the returned colour use the same
                // instance.
                var portManager = PortManager;
                if (null != portManager)
                {
                    return portManager.PortColor;
                }

                // Without a manager, every Profibus port shows the same default colour.
                return NetworkColorCoding.ProfibusColor;
            }
        }

        public override Brush PortColorBrush
        {
            get
            {
                // Picks its source by the same rule as PortColor, so a port with a manager takes
                // both its colour and its brush from it.
                var portManager = PortManager;
                if (null != portManager)
                {
                    return portManager.PortColorBrush;
                }

                return NetworkColorCoding.ProfibusColorBrush;
            }
        }
    }
}
