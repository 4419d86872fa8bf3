/*
 * Holds parameter rules shared by the TM5 per-module rule classes. Each public method looks up the
 * parameter by id on the given connector and switches on that id. It returns true only when it
 * handled the id, with the outcome in the out argument or the change applied; false tells the
 * caller to use its own module-specific handling. Node-number logic goes to Tools and range checks
 * are done here. Saving a per-slot consumption value also rewrites the total consumption parameter
 * from the five slot values.
 */
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;

using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Controls.Controls;

using System;

namespace Zallanex.Automation.OEM.TM5.rules
{
    internal static class TM5Helper
    {
        #region Public methods

        /// <summary>
        /// Returns whether this helper validates the id, with the verdict in result. An id not
        /// listed leaves result false and returns false.
        /// </summary>
        public static bool CheckRules(IConnectorEditorFrame connectorEditorFrame, int connectorId, long parameterId, object value, out bool result)
        {
            result = false;
            IParameter parameter = connectorEditorFrame.GetConnector(connectorId).HostParameterSet.GetParameter(parameterId);
            switch (parameter.Id)
            {
                case Constants.NodeNumberId: // Node Number parameter vs TM5P_i
                    Range32CellTreeTableViewCellData rangeNodeNumberValue = value as Range32CellTreeTableViewCellData;
                    // The cell text is parsed with long.Parse, so it must be a plain integer.
                    // Tools decides whether the node number is accepted.
                    result = Tools.NodeNumberCheckRules(connectorEditorFrame, connectorId, long.Parse(rangeNodeNumberValue.Value));
                    return true;
                case Constants.SensorActuatorConsumptionId:
                case Constants.ProvidedTM5Id:
                case Constants.Provided24VIOId:
                case Constants.InternalTM5Id:
                case Constants.Internal24VIOId:
                case Constants.SensorActuatorConsumptionSlot0Id:
                case Constants.SensorActuatorConsumptionSlot1Id:
                case Constants.SensorActuatorConsumptionSlot2Id:
                case Constants.SensorActuatorConsumptionSlot3Id:
                case Constants.SensorActuatorConsumptionSlot4Id:
                    // A value passes when min <= current <= max. TryParse leaves 0 for text that
                    // does not parse, so an unparsable bound or value counts as 0. For example,
                    // min "0", max "500" and value "600" gives false, while value "abc" is read as
                    // 0 and passes.
                    long min, max, current;
                    long.TryParse(parameter.MinValue, out min);
                    long.TryParse(parameter.MaxValue, out max);
                    long.TryParse(value.ToString(), out current);
                    result = min <= current && current <= max;
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Applies an edited value to the parameter and returns true when the id is handled here.
        /// parameterModified is raised only for the node-number parameter updated after a
        /// bus-module change.
        /// </summary>
        public static bool SaveValue(IConnectorEditorFrame connectorEditorFrame, int connectorId, long parameterId, object value, ParameterModified parameterModified)
        {
            IParameter parameter = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(parameterId);
            switch (parameter.Id)
            {
                case Constants.BusModuleId: // Module Type parameter

                    // Retrieves the selected module from the list
                    IFixedChoiceData dropDownvalue = value as IFixedChoiceData;

                    // Sets the module With the Selected Module
                    parameter.Value = dropDownvalue.Value;

                    // Tools returns a string that is written into the node-number parameter. When
                    // it is null or empty, that parameter is left as is and no change is reported.
                    string deviceType = Tools.BusModuleSaveValue(connectorEditorFrame, connectorId, dropDownvalue.Value);
                    if (!String.IsNullOrEmpty(deviceType))
                    {
                        IParameter deviceTypeParameter = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(Constants.NodeNumberId);
                        deviceTypeParameter.Value = deviceType;
                        parameterModified(deviceTypeParameter, string.Empty);
                    }
                    return true;

                case Constants.FunctionModelId:
                case Constants.TerminalBlockId:
                case Constants.TerminalBlockSlot1Id:
                case Constants.TerminalBlockSlot2Id:
                case Constants.TerminalBlockSlot3Id:
                case Constants.TerminalBlockSlot4Id:
                    // Retrieves the selected value from the list
                    IFixedChoiceData boolValue = value as IFixedChoiceData;
                    // Sets the value 
                    parameter.Value = boolValue.Value;
                    return true;

                case Constants.NodeNumberId:
                    Range32CellTreeTableViewCellData rangeNodeNumberValue = value as Range32CellTreeTableViewCellData;
                    parameter.Value = rangeNodeNumberValue.Value;
                    // The node number is stored on the parameter before Tools is given the parsed
                    // number.
                    Tools.NodeNumberSaveValue(connectorEditorFrame, connectorId, long.Parse(rangeNodeNumberValue.Value));
                    return true;

                case Constants.SensorActuatorConsumptionId:
                case Constants.ProvidedTM5Id:
                case Constants.Provided24VIOId:
                case Constants.InternalTM5Id:
                case Constants.Internal24VIOId:
                    Range32CellTreeTableViewCellData valueCellData = value as Range32CellTreeTableViewCellData;
                    parameter.Value = valueCellData.Value;
                    return true;

                case Constants.SensorActuatorConsumptionSlot0Id:
                case Constants.SensorActuatorConsumptionSlot1Id:
                case Constants.SensorActuatorConsumptionSlot2Id:
                case Constants.SensorActuatorConsumptionSlot3Id:
                case Constants.SensorActuatorConsumptionSlot4Id:
                    // The slot value is stored first, and then the total consumption parameter is
                    // rewritten as the sum of the five slot parameters. For example, slots 10, 20,
                    // 0, 5 and 0 give "35".
                    IParameter param = connectorEditorFrame.GetConnector(connectorId, true).HostParameterSet.GetParameter(Constants.SensorActuatorConsumptionId);
                    Range32CellTreeTableViewCellData currentValue = value as Range32CellTreeTableViewCellData;
                    parameter.Value = currentValue.Value;
                    param.Value = GetSumParametersValues(connectorEditorFrame, connectorId, Constants.SensorActuatorConsumptionSlot0Id, 
                        Constants.SensorActuatorConsumptionSlot1Id, Constants.SensorActuatorConsumptionSlot2Id,
                        Constants.SensorActuatorConsumptionSlot3Id, Constants.SensorActuatorConsumptionSlot4Id).ToString();
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Rule for parameter dependencies.
        /// </summary>
        /// <param name="parameterId">The identity of the parameter which value has been modified (property changed).</param>
        public static bool IsEnabled(IConnectorEditorFrame connectorEditorFrame, int connectorId, long parameterId, out bool result)
        {
            result = false;
            IParameter parameter = connectorEditorFrame.GetConnector(connectorId).HostParameterSet.GetParameter(parameterId);
            // Only the node-number parameter has an enable rule here. Any other id returns false
            // so that the caller applies its default.
            switch (parameter.Id)
            {
                case Constants.NodeNumberId: // Node Number parameter vs TM5P_i
                    result = Tools.NodeNumberIsEnabled(connectorEditorFrame, connectorId);
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Adds up the integer values of the listed parameters on the connector. A missing
        /// parameter is skipped and a value that does not parse adds 0, so an empty list or
        /// all-missing ids give 0.
        /// </summary>
        private static long GetSumParametersValues(IConnectorEditorFrame connectorEditorFrame, int connectorId, params long[] parameterIds)
        {
            long retValue = 0;
            foreach (long id in parameterIds)
            {
                IParameter param = connectorEditorFrame.GetConnector(connectorId).HostParameterSet.GetParameter(id);
                if (param != null)
                {
                    long paramValue;
                    long.TryParse(param.Value, out paramValue);
                    retValue += paramValue;
                }
            }
            return retValue;
        }
        #endregion
    }
}
