/*
 * Models a CAN bus connection port whose connection type is always CanBus. Its colour and brush
 * come from the assigned port manager, with NetworkColorCoding's CANopen values used when there is
 * none.
 */
using System.Windows.Media;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
using GardeNor.Frame.Plugin.Properties;

namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public class CanBusConnectionPort : GenericConnectionPort
    {
        public CanBusConnectionPort(IExplicitAndImplicitConnector connector, GetPortManagerOfPortEventHandler getPortManagerOfPort)
            : base(connector, getPortManagerOfPort)
        {
        }

        public CanBusConnectionPort(IExplicitAndImplicitConnector connector)
            : base(connector)
        {
        }

        public override NetworkConnectionTypes ConnectionType => NetworkConnectionTypes.CanBus;
        public override Color PortColor
        {
            get 
            {
                // Color is a struct, so the conditional access yields a nullable value, and only a
                // null PortManager leads to the CANopen default.
                return this.PortManager?.PortColor ?? NetworkColorCoding.CANopenColor;                
            }
        }

        public override System.Windows.Media.Brush PortColorBrush
        {
            get
            {
                // The CANopen brush is used both when PortManager is null and when it returns a
                // null brush.
                return this.PortManager?.PortColorBrush ?? NetworkColorCoding.CANopenColorBrush;
            }
        }
    }
}
