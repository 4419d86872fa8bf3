/*
 * Applies editor rules to a connector's parameters for this analog module family. Value checks and
 * enabling go to TM5Helper, and saving goes there first too. When TM5Helper does not take a save,
 * a change to one of the four channel settings of position 0 or 1 stores the chosen value. It then
 * rewrites that position's config output parameter as the sum of its four channel values and
 * reports it through parameterModified. A separate table fixes the order in which parameters are
 * shown, and Initialize must run before the rule and save methods use the stored frame and
 * connector id.
 */
using System.Collections.Generic;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.TM5.rules;


namespace Zallanex.Automation.OEM.Modules.CompactIO.TM5CAI8O8x
{
    [TypeGuidAttribute("{AD260ECE-8302-435c-938C-1DF1D7562B0F}")]
    class Rules: IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceParameterSetSorting
    {
        #region IExpansionParameterRules Members

        /// <summary>
        /// Frame and connector id set by Initialize; the id stays -1 until then.
        /// </summary>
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

        /// <summary>
        /// Returns TM5Helper's verdict when it handles the id; any id it does not handle is
        /// accepted.
        /// </summary>
        public bool CheckRules(long id, string fieldName, object value)
        {
            bool enabled;
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out enabled))
                return enabled;
            return true;
        }

        /// <summary>
        /// Parameters that TM5Helper does not handle stay enabled.
        /// </summary>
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
            // Once TM5Helper reports the save as handled, nothing more is done here.
            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
                return;

            // Compatibilité TMx
            IParameterSet paramSet = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet;
            // Without a host parameter set or a matching parameter, there is nothing to store.
            if (paramSet == null)
                return;
            IParameter parameter = paramSet.GetParameter(parameterId);
            if (parameter == null)
                return;

            switch (parameter.Id)
            {
                // For any of the four position 0 channels, store the chosen value, then recompute
                // the config output from all four channels so it follows the edit.
                case Constants.Pos0Channel00ConfId:
                case Constants.Pos0Channel01ConfId:
                case Constants.Pos0Channel02ConfId:
                case Constants.Pos0Channel03ConfId:
                    IFixedChoiceData refPulsEdge0 = value as IFixedChoiceData;
                    parameter.Value = refPulsEdge0.Value;
                    IParameter filter0 = paramSet.GetParameter(Constants.Pos0ConfigOutputId);
                    filter0.Value = ComputeParameterIds(
                        Constants.Pos0Channel00ConfId,
                        Constants.Pos0Channel01ConfId,
                        Constants.Pos0Channel02ConfId,
                        Constants.Pos0Channel03ConfId);
                    // Listeners are told about the derived config output, with an empty field
                    // name; the edited channel itself is not reported here.
                    if (parameterModified != null)
                        parameterModified(filter0, string.Empty);
                    break;
                // Same steps for position 1, writing Pos1ConfigOutputId instead.
                case Constants.Pos1Channel00ConfId:
                case Constants.Pos1Channel01ConfId:
                case Constants.Pos1Channel02ConfId:
                case Constants.Pos1Channel03ConfId:
                    IFixedChoiceData refPulsEdge1 = value as IFixedChoiceData;
                    parameter.Value = refPulsEdge1.Value;
                    IParameter filter1 = paramSet.GetParameter(Constants.Pos1ConfigOutputId);
                    filter1.Value = ComputeParameterIds(
                        Constants.Pos1Channel00ConfId,
                        Constants.Pos1Channel01ConfId,
                        Constants.Pos1Channel02ConfId,
                        Constants.Pos1Channel03ConfId);
                    if (parameterModified != null)
                        parameterModified(filter1, string.Empty);
                    break;
            }
        }

        /// <summary>
        /// Adds up the numeric values of the given parameters and returns the total as text: for
        /// example, values "1", "2", "0" and "8" give "11". A parameter that is missing is skipped,
        /// and a value that does not parse counts as 0, because TryParse sets its output to 0 on
        /// failure.
        /// </summary>
        private string ComputeParameterIds(params long[] parameterIds)
        {
            long result = 0;
            foreach (long p in parameterIds)
            {
                IParameter rp = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(p);
                if (rp == null)
                    continue;
                long converted;
                long.TryParse(rp.Value, out converted);
                result += converted;
            }
            return result.ToString();
        }

        #endregion

        #region ParameterSetSorting

        /// <summary>
        /// Maps display position to parameter id. The keys run from 0 without gaps, which lets
        /// FilterParameters walk the table by index.
        /// </summary>
        private Dictionary<int, long> parameterDisplayOrder = new Dictionary<int, long>();

        private void InitializeDictionary()
        {
            // The table is filled once, on first use. This guard stops repeat calls from adding
            // the same keys again, which Dictionary.Add would reject with an exception.
            if (parameterDisplayOrder.Count > 0)
                return;

            int i = 0;
            parameterDisplayOrder.Add(i++, TM5.rules.Constants.FunctionModelId);
            parameterDisplayOrder.Add(i++, TM5.rules.Constants.NodeNumberId);
            parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockId);
            parameterDisplayOrder.Add(i++, Constants.Pos0Channel00ConfId);
            parameterDisplayOrder.Add(i++, Constants.Pos0Channel01ConfId);
            parameterDisplayOrder.Add(i++, Constants.Pos0Channel02ConfId);
            parameterDisplayOrder.Add(i++, Constants.Pos0Channel03ConfId);
            parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot1Id);
            parameterDisplayOrder.Add(i++, Constants.Pos1Channel00ConfId);
            parameterDisplayOrder.Add(i++, Constants.Pos1Channel01ConfId);
            parameterDisplayOrder.Add(i++, Constants.Pos1Channel02ConfId);
            parameterDisplayOrder.Add(i++, Constants.Pos1Channel03ConfId);
            parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot2Id);
            parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot3Id);
            parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot4Id);
        }

        /// <summary>
        /// Returns the set's parameters in display order. Ids missing from the set are skipped, and
        /// parameters absent from the order table are left out of the result.
        /// </summary>
        public List<IParameter> FilterParameters(IParameterSet parameterSet)
        {
            List<IParameter> returnList = new List<IParameter>();
            InitializeDictionary();

            for (int i = 0; i < parameterDisplayOrder.Count; i++)
            {
                IParameter p = parameterSet.GetParameter(parameterDisplayOrder[i]);
                if (p != null)
                    returnList.Add(p);
            }
            return returnList;
        }

        #endregion
    }
}
