/*
 * On load, drops the I/O cycle counter entry from a TM5SAInPH module's I/O mapping when the
 * connector's cycle counter setting equals the off value. The connector is found by id. A null
 * module, a connectorId of -1, no matching connector or a missing setting leaves the mapping
 * unchanged.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;

using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;


namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{DC710BB0-C140-458d-81D5-8A4D4532B067}")]
    class TM5SAInPHIoMapper : IDeviceIOMapping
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
                IParameter expectedState = currentConn.HostParameterSet.GetParameter(TM5SAInPHConstants.IoCycleCounterId);
		        // The value is compared with the off enum constant, so any other stored value
		        // keeps the mapping entry.
		        if (expectedState != null && expectedState.Value==TM5SAInPHConstants.EnumIOCycleCounterOff)
		        {
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SAInPHConstants.MappingIOCycleCounterId);
		        }
            }
        }
        #endregion
    }
}
