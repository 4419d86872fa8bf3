using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;

using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;


namespace Zallanex.Automation.OEM.TM5.rules
{
    /// <summary>
    /// Sets the starting I/O mapping of a counter module so that it matches the reference pulse
    /// edge and the reference enable switch saved on its connector.
    /// </summary>
    [TypeGuidAttribute("{35802AC6-AC85-4e53-8F07-C4AC7FC7E115}")]
    class TM5SPSIoMapper : IDeviceIOMapping
    {
        #region IDeviceIOMapping Members

        public void SetInitialState(IDeviceObject module, int connectorId)
        {
            IConnector connector = null;
            // A null module or a connector id of -1 leaves the mapping untouched.
            if (module != null && connectorId != -1)
            {
                foreach (IConnector curConnector in module.Connectors)
                {
                    if (curConnector.ConnectorId == connectorId)
                    {
                        connector = curConnector;
                        break;
                    }
                }
            }

            if (connector != null)
            {
                IParameter referencePulseParam = connector.HostParameterSet.GetParameter(TM5SEnIC0nConstants.ReferencePulse0Id);
                // Same rule as SaveValue: a negative edge removes I/O-mapping entry 50462721.
                if (referencePulseParam != null && referencePulseParam.Value == TM5SEnIC0nConstants.RefPulsEdge.Neg)
                {
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SPSConstants.StatusInputsId);
                }
                IParameter referenceEnableSwitchParam = connector.HostParameterSet.GetParameter(TM5SEnIC0nConstants.ReferenceEnableSwitch0Id);
                // Same rule as SaveValue: "Off" removes I/O-mapping entry 50462723. Nothing is
                // added here, so other values keep the default mapping.
                if (referenceEnableSwitchParam != null && referenceEnableSwitchParam.Value == TM5SEnIC0nConstants.ReferenceEnableSwitch.Off)
                {
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SPSConstants.SupplyVoltageId);
                }
            }
        }

        #endregion
    }
}
