/*
 * Preserves a Profibus child connector's SlotId across a device parameter update.
 * StartUpdateParameters saves the current value and EndUpdateParameters writes it back, while no
 * parameters are added or merged.
 */
using _3S.CoDeSys.DeviceObject;

namespace Zallanex.Automation.OEM.ProfibusDP
{
    [_3S.CoDeSys.Core.Components.TypeGuid("{BC2075FA-37C1-4854-8AC3-FA1A02EA5024}")]
    public class UpdateSlotIdParameterFactory : IUpdateDeviceParametersFactory
    {
        /// <summary>
        /// This value is shared between the Start and End calls, so they must pair per connector.
        /// If Start finds no SlotId, the value from an earlier connector, or "0" the first time, is
        /// restored.
        /// </summary>
        private string _parameterSlotId = "0";

        #region IUpdateDeviceParametersFactory Members

        public bool AddParameter(IParameterSet paramset, IParameter newparam)
        {
            return false;
        }

        public void EndUpdateParameters(IDeviceObject deviceObject, IConnector connector)
        {
            IParameter param = connector.HostParameterSet.GetParameter(Constants.ParameterSlotId);
            if (param != null)
            {
                param.Value = _parameterSlotId;
            }
        }

        public bool GetMatch(IDeviceObject deviceObject, IConnector connector)
        {
            // Only child-role connectors with the Profibus interface are updated by this factory.
            return (connector.Interface == Constants.ProfibusConnectorInterface && connector.ConnectorRole == ConnectorRole.Child);
        }

        public bool MergeParameter(IParameterSet paramset, IParameter oldparam, IParameter newparam)
        {
            return false;
        }

        public void StartUpdateParameters(IDeviceObject deviceObject, IConnector connector)
        {
            IParameter slotIdParam = connector.HostParameterSet.GetParameter(Constants.ParameterSlotId);

            if (slotIdParam != null)
                    _parameterSlotId = slotIdParam.Value;
        }

        #endregion
    }
}
