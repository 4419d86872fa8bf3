/*
 * Models a serial line connection port whose connection type is always SerialConnection. Its
 * colour and brush come from the assigned port manager, with NetworkColorCoding's serial line
 * values used when there is none.
 */
using System.Windows.Media;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public class SerialConnectionPort : GenericConnectionPort
    {
        public SerialConnectionPort(IExplicitAndImplicitConnector connector, GetPortManagerOfPortEventHandler getPortManagerOfPort)
            : base(connector, getPortManagerOfPort)
        {
        }

        public SerialConnectionPort(IExplicitAndImplicitConnector connector)
            : base(connector)
        {
        }

        public override NetworkConnectionTypes ConnectionType => NetworkConnectionTypes.SerialConnection;

        public override Color PortColor
        {
            get { return this.PortManager?.PortColor ?? NetworkColorCoding.SerialLineColor; }
        }

        public override Brush PortColorBrush
        {
            get { return this.PortManager?.PortColorBrush ?? NetworkColorCoding.SerialLineColorBrush; }
        }
    }
}
