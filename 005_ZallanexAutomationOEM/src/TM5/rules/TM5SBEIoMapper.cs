/*
 * Trims a TM5SBE module's I/O mapping on load to match two settings on its connector. The
 * connector is found by id, and then each setting is checked independently. The status setting
 * controls the status inputs entry, and the current/voltage setting controls both supply entries,
 * so one group can be removed while the other stays.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;

using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.TM5.rules
{
    /// <summary>
    /// On load, this removes entry 0x03020001 when 0x8000001A is "0", and entries 0x03020002 and
    /// 0x03020003 when 0x8000001B is "0". A missing parameter keeps its entries.
    /// </summary>
    [TypeGuid("{30D950F6-7AC6-4263-AA29-F4C53DA7838D}")]
    class TM5SBEIoMapper : IDeviceIOMapping
    {
        #region "IDeviceIOMapping Members"

        /// Initialize the expansion parameter to display
        public void SetInitialState(IDeviceObject module, int connectorId)
        {
            IConnector currentConn = null;
            // With a null module or a connectorId of -1, no connector is chosen and nothing is
            // removed.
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
                IParameter statusState = currentConn.HostParameterSet.GetParameter(TM5SBEConstants.ModuleStatusInformationId);
                if (statusState != null && statusState.Value == TM5SBEConstants.EnumOff)
                {
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SBEConstants.StatusInputsId);
                }
                IParameter expectedState = currentConn.HostParameterSet.GetParameter(TM5SBEConstants.CurrentVoltageInformationId);
                // The supply current and supply voltage entries are removed together. This setting
                // cannot drop only one of them.
                if (expectedState != null && expectedState.Value == TM5SBEConstants.EnumOff)
                {
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SBEConstants.SupplyCurrentId);
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SBEConstants.SupplyVoltageId);
                }
            }
        }
        #endregion
    }
}
