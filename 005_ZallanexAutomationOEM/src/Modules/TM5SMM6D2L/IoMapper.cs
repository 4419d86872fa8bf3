/*
 * Adjusts a TM5SMM6D2L module's I/O mapping on load to match its stored settings. It finds the
 * connector whose id matches connectorId and reads the input-latch and output-status-info
 * parameters from that connector's host parameter set. It then removes or retypes mapping entries
 * through Tools. If the module, connector, parameter set or either parameter is missing, the call
 * ends and the mapping is left as it was.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;

using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.Modules.TM5SMM6D2L
{
    [TypeGuid("{0C6FFE35-B9C8-4fb0-8330-AE21AE519F7A}")]
    class IoMapper : IDeviceIOMapping
    {
        #region "IDeviceIOMapping Members"

        /// Initialize the expansion parameter to display
        public void SetInitialState(IDeviceObject module, int connectorId)
        {
            IConnector currentConn = null;
            // A connectorId of -1 skips the search, so currentConn stays null and nothing changes.
            // Otherwise the first connector with a matching id is used.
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
            if (currentConn == null)
                return;
            else
            {
                IParameterSet paramSet = currentConn.HostParameterSet;
                if (paramSet == null)
                    return;
                else
                {
                    IParameter inputLatchParam = currentConn.HostParameterSet.GetParameter(Constants.DiInputLatchId);
                    if (inputLatchParam == null)
                        return;
                    else
                    {
                        // Both parameters must exist before any change is made. If this one is
                        // absent, the latch entries below are kept even when the latch is off.
                        IParameter expressionParamParam = currentConn.HostParameterSet.GetParameter(Constants.DoOutputStatusInfosId);
                        if (expressionParamParam == null)
                            return;

                        if (inputLatchParam.Value == Constants.EnumInputLatchOff)
                        {
                            Tools.RemoveIOMappingParameter(module, connectorId, Constants.DigitalInputLatchId);
                            Tools.RemoveIOMappingParameter(module, connectorId, Constants.DigitalInputLatchQuitId);
                        }

                        // Any value other than "0" replaces the digital-inputs entry's type with
                        // the bitfield type named here. A value of "0" leaves the declared type in
                        // place.
                        if (expressionParamParam.Value != "0")
                        {
                            Tools.ReplaceIOMappingParameter(module, connectorId, Constants.DigitalInputsId, "localTypes:TM5SMM6D2L.BitfieldDigitalInputsv63");
                        }
                    }
                }
            }
        }
        #endregion
    }
}
