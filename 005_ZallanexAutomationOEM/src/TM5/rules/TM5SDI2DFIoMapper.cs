/*
 * Removes the four status entries from a TM5SDI2DF module's I/O mapping on load when its function
 * model parameter holds the default value. The function model is read with the shared Constants id
 * but compared with this module's own default enum. Any other value, a missing parameter or an
 * unmatched connector keeps all four entries.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;

using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{D01849C9-38CF-4d5a-B8E6-8DC420A9BC43}")]
    class TM5SDI2DFIoMapper : IDeviceIOMapping
    {
        public TM5SDI2DFIoMapper() { }

        #region "IDeviceIOMapping Members"

        /// Initialize the expansion parameter to display
        public void SetInitialState(IDeviceObject module, int connectorId)
        {
            IConnector currentConn = null;
            // A connectorId of -1 skips the search. Otherwise the first connector with the
            // matching id is used.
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
                IParameter functionModelParam = currentConn.HostParameterSet.GetParameter(Constants.FunctionModelId);
                if (functionModelParam != null && functionModelParam.Value == TM5SDI2DFConstants.EnumFunctionModelDefault)
                {
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SDI2DFConstants.Status02Id);
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SDI2DFConstants.Status03Id);
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SDI2DFConstants.Status00Id);
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SDI2DFConstants.Status01Id);
                }
            }
        }
        #endregion
    }
}
