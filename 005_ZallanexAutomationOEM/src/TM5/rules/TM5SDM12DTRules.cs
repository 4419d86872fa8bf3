/*
 * Applies the editing rules of one module connector, first deferring each check, enable test and
 * save to TM5Helper. Only the input filter has a local check, an inclusive range test on its text
 * value. Saving stores the input filter as text. It also stores the status-info choice and adds or
 * removes the digital outputs status entry in the I/O mapping to match it. Any other fixed-choice
 * value is stored as given. Initialize must run before the other methods.
 */
using _3S.CoDeSys.Controls;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{40A08076-1EA1-4d75-B752-0BF5F723B5F1}")]
    internal class TM5SDM12DTRules : IExpansionParameterRules, IBaseDeviceParameterRules
    {
        #region Class fields
        /// <summary>
        /// Stays -1 until Initialize supplies the connector id.
        /// </summary>
        private int _connectorId = -1;
        private IConnectorEditorFrame _connectorEditorFrame;

        #endregion

        #region IConstantParameterRules Members

        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }

        #endregion

        #region IParameterRules

        /// <summary>
        /// Check if theparameter value is correct
        /// </summary>
        public bool CheckRules(long id, string fieldName, object value)
        {
            bool check;
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out check))
                return check;

            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            switch (param.Id)
            {
                case TM5SDM12DTConstants.InputFilterId:
                    // The pattern match rejects anything that is not a range cell, including null.
                    if (!(value is Range32CellTreeTableViewCellData data))
                        return false;
                    var newValue = long.Parse(data.Value);
                    // A value is accepted only inside both inclusive bounds: with MinValue "1" and
                    // MaxValue "10", "10" passes and "11" fails.
                    if (!(newValue < long.Parse(param.MinValue) || newValue > long.Parse(param.MaxValue)))
                        return true;
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Enables or disables a parameter
        /// </summary>
        /// <param name="parameterId">Parameter that is to be enabled/disabled</param>
        /// <returns>True to enable, false to disable</returns>
        public bool IsEnabled(long parameterId, string fieldName)
        {
            bool check;
            if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out check))
                return check;

            // Parameters the helper does not decide stay enabled.
            return true;
        }

        /// <summary>
        /// Save parameter value
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <param name="value">New value of the parameter</param>
        public void SaveValue(long parameterId, string fieldName, object value)
        {
            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value,parameterModified))
                return;

            IFixedChoiceData fixedChoiceData = null;
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);
            switch (param.Id)
            {
                case TM5SDM12DTConstants.InputFilterId:
                    Range32CellTreeTableViewCellData newValue = value as Range32CellTreeTableViewCellData;
                    // A value that is not a range cell leaves the parameter unchanged.
                    if (newValue == null)
                        return;
                    param.Value = newValue.Value;
                    break;
                case TM5SDM12DTConstants.StatusInfoId:
                    fixedChoiceData = value as IFixedChoiceData;
                    // A value that is not a choice saves nothing and leaves the mapping as it was.
                    if (fixedChoiceData == null)
                        break;
                    param.Value = fixedChoiceData.Value;
                    // Compares the value just stored: the off value removes the digital outputs
                    // status entry from the I/O mapping, and any other value adds it.
                    if (param.Value == TM5SDM12DTConstants.StatusDigitalOutputsOff)
                        Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDM12DTConstants.StatusDigitalOutputsId);
                    else
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDM12DTConstants.StatusDigitalOutputsId);
                    break;
                default: // Process checkbox
                    // Every other parameter is treated as a fixed choice: its choice text is
                    // stored, and anything else is ignored.
                    fixedChoiceData = value as IFixedChoiceData;
                    if (fixedChoiceData == null)
                        return;
                    param.Value = fixedChoiceData.Value;
                    break;
            }
        }

        /// <summary>
        /// Raised when a parameter has been modified.
        /// </summary>
        public event ParameterModified parameterModified;

        #endregion
    }

}
