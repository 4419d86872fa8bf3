/*
 * Sets up the initial I/O mapping of one module connector. It looks the connector up by id,
 * removes the IO cycle counter mapping entry when its enable parameter holds the off value, and
 * removes the external compensation temperature entry when the function model holds the default
 * value.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{8C078813-B9D3-4e96-9DB1-3EC861182AA0}")]
    internal class TM5SAInTHIoMapper : IDeviceIOMapping
    {
        public void SetInitialState(IDeviceObject module, int connectorId)
        {
            IConnector connector = null;
            // A null module or a connector id of -1 leaves connector null, so nothing is removed.
            if (module != null && connectorId != -1)
            {
                foreach (IConnector connectorItem in module.Connectors)
                {
                    if (connectorItem.ConnectorId == connectorId)
                    {
                        connector = connectorItem;
                        break;
                    }
                }
            }
            if (connector != null)
            {
                // A parameter that is missing from the set (null) skips its removal.
                IParameter enableParam = connector.HostParameterSet.GetParameter(TM5SAInTHConstants.IoCycleCounterId);
                if (enableParam != null && enableParam.Value == TM5SAInTHConstants.EnumIOCycleCounterOff)
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SAInTHConstants.MappingIOCycleCounterId);

                IParameter enableParam1 = connector.HostParameterSet.GetParameter(TM5SAInTHConstants.FunctionModelId);

                if (enableParam1 != null && enableParam1.Value == TM5SAInTHConstants.EnumFunctionModelDefault)
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SAInTHConstants.ExternalCompensationTemperatureId);
            }
        }
    }
}
