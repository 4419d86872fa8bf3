// Part of the maker's library Zallanex.Automation.OEM.MxxxCommon,
// used by the expert I/O check of part 001.
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.MxxxCommon
{
    public static class Tools
    {
        /// <summary>
        /// The connector by which a child device is plugged into its parent device: the child's first
        /// child connector whose interface starts with the interface of one of the parent's parent
        /// connectors; null when there is none.
        /// </summary>
        public static IConnector GetUsedConnector(IDeviceObject parent, IDeviceObject child)
        {
            foreach (IConnector childConnector in child.Connectors)
            {
                if (childConnector.ConnectorRole != ConnectorRole.Child)
                    continue;
                foreach (IConnector parentConnector in parent.Connectors)
                    if (parentConnector.ConnectorRole == ConnectorRole.Parent && childConnector.Interface.StartsWith(parentConnector.Interface))
                        return childConnector;
            }
            return null;
        }
    }
}
