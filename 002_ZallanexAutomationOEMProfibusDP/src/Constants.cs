/*
 * Identifiers the Profibus code matches on: the device ID, the connector interface string, and the
 * numeric IDs of host parameters it reads or writes.
 */
namespace Zallanex.Automation.OEM.ProfibusDP
{
    static class Constants
    {
        public const string ProfibusDeviceID = "101a 0034";
        public const string ProfibusConnectorInterface = "Zallanex.Mxxx.PCI";

        public const long ParameterBaudRate = 101L;
        public const long ParameterSlotId   = 1879048193L;

        public const long ParameterWdgEnabled = 3410910201L;
        public const long ParameterWdgTime = 3410910202L;
    }
}
