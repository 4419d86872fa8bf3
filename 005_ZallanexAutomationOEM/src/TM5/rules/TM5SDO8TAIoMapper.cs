/*
 * On load, removes the power supply input entry from a TM5SDO8TA module's I/O mapping when the
 * connector's power supply setting equals the off value. The connector is matched by id. A null
 * module, a connectorId of -1, no match or a missing setting leaves the mapping as is.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;

using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{01141C36-AC1F-4f7f-8F35-B2AE47FACBAC}")]
    class TM5SDO8TAIoMapper : IDeviceIOMapping
    {
        public TM5SDO8TAIoMapper() { }

        #region "IDeviceIOMapping Members"

        /// Initialize the expansion parameter to display
        public void SetInitialState(IDeviceObject module, int connectorId)
        {
            IConnector currentConn = null;
            if (module != null && connectorId != -1)
            {
                foreach (IConnector conn in module.Connectors)
                {
                    if (conn.ConnectorId == connectorId)
                    {
                        currentConn = conn;
                        break;
                    }
                }
            }
            if (currentConn != null)
            {
                IParameter expectedState = currentConn.HostParameterSet.GetParameter(TM5SDO8TAConstants.PowerSupplyParameterId);
		        // Only an exact match with PowerSupplyOff removes the entry.
		        if (expectedState != null && expectedState.Value == TM5SDO8TAConstants.PowerSupplyOff)
		        {
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SDO8TAConstants.PowerSupplyInputId);
		        }
            }
        }
        #endregion
    }
}
