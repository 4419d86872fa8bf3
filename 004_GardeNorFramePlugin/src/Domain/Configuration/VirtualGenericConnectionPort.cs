/*
 * Connection port variant that adds no behaviour and only hands its connector to the base
 * constructor.
 */
namespace GardeNor.Frame.Plugin.Domain.Configuration
{
    public class VirtualGenericConnectionPort : VirtualConnectionPort
    {
        public VirtualGenericConnectionPort(IExplicitAndImplicitConnector connector) : base(connector)
        {
        }
    }
}
