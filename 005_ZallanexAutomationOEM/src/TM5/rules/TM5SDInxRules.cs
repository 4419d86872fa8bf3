/*
 * Applies editor rules to a connector's parameters for this digital input module. Checks, enabling
 * and saving go to TM5Helper first. When TM5Helper does not handle a parameter, only the input
 * filter gets local handling: a value is accepted if it is a ranged cell value within the
 * parameter's own limits, and saving copies that value's text into the parameter. Initialize must
 * be called first to set the frame and connector id each method uses.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Controls;
using _3S.CoDeSys.Controls.Controls;

using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;


namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuidAttribute("{87811D12-A31D-4a26-9B19-9288DF089D27}")]
    class TM5SDInxRules : IExpansionParameterRules, IBaseDeviceParameterRules
    {
        #region IExpansionParameterRules Members

        private IConnectorEditorFrame _connectorEditorFrame;
        private int _connectorId = -1;

        public event ParameterModified parameterModified;

        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }

        #endregion

        #region IParameterRules Members

        public bool CheckRules(long id, string fieldName, object value)
        {
            bool enabled;
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out enabled))
                return enabled;

            // The limits are read from the parameter itself, taken from the connector's host
            // parameter set.
            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);

            switch (parameter.Id)
            {
                case TM5SDInxConstants.InputFilterId:
                    Range32CellTreeTableViewCellData rangedValue = value as Range32CellTreeTableViewCellData;
                    // The input filter rejects any other kind of value.
                    if (rangedValue == null)
                        return false;

                    // The value and both limits are parsed as whole numbers, so each must be
                    // numeric text. The range is inclusive: with a minimum of 0 and a maximum of
                    // 250, 250 passes and 251 fails.
                    long intValue = long.Parse(rangedValue.Value);
                    return intValue < long.Parse(parameter.MinValue) || intValue > long.Parse(parameter.MaxValue) ? false : true;

                default:
                    break;
            }
            return true;
        }

        public bool IsEnabled(long parameterId, string fieldName)
        {
            bool enabled;
            if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out enabled))
                return enabled;
            return true;
        }

        /// <summary>
        /// Saves the value of the parameter
        /// </summary>
        /// <param name="parameterId">The analog output filter parameter id</param>
        /// <param name="fieldName">The name of the field where the
        ///        view will store the name of its pointer</param>
        /// <param name="value">The value to save</param>
        public void SaveValue(long parameterId, string fieldName, object value)
        {
            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
                return;

            // Compatibilité TMx
            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);

            switch (parameter.Id)
            {
                case TM5SDInxConstants.InputFilterId:
                    Range32CellTreeTableViewCellData rangedValue = value as Range32CellTreeTableViewCellData;
                    // Values of any other type are ignored, and this save raises no
                    // parameterModified event.
                    if (rangedValue == null)
                        return;

                    parameter.Value = rangedValue.Value;
                    break;

                default:
                    break;
            }
        }

        #endregion
    }
}
