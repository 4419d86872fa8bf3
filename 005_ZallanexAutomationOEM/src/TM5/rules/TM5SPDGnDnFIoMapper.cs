/*
 * On load, removes the first counter entry from a TM5SPDGnDnF module's I/O mapping when its edge
 * counter setting is off. The connector is matched by id. A null module, a connectorId of -1, no
 * match or a missing setting leaves the mapping unchanged.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;

using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{C659364A-4321-4a59-AA4C-007B79676C3D}")]
    class TM5SPDGnDnFIoMapper : IDeviceIOMapping
    {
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
                IParameter expectedState = currentConn.HostParameterSet.GetParameter(TM5SPDGnDnFConstants.EdgeCounterId);
                // Only Counter00Id is removed, and no other mapping entry is changed by this
                // setting.
                if (expectedState != null && expectedState.Value == TM5SPDGnDnFConstants.EnumActivateEdgeCountOff)
                {
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SPDGnDnFConstants.Counter00Id);
                }
            }
        }
        #endregion
    }
}
