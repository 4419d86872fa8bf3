/*
 * Validates, enables, stores and orders the editor parameters of one expansion connector. Each
 * public entry point first offers the request to TM5Helper. It falls through to its own switch
 * only when the helper reports that it did not handle the id. All values are read from and written
 * to the host parameter set of the connector given to Initialize, so Initialize must run before
 * any other call. SaveValue keeps three aggregate parameters equal to the sum of their hexadecimal
 * part values and reports each extra parameter it changes through parameterModified.
 * FilterParameters returns the set's parameters in a fixed display order that is built once, on
 * first use.
 */
using System;
using System.Collections.Generic;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using System.Globalization;
using _3S.CoDeSys.DeviceObject;


namespace Zallanex.Automation.OEM.Modules.CompactIO.TM5C12D6T6L
{
    using _3S.CoDeSys.DeviceEditor;
    using _3S.CoDeSys.Controls.Controls;
    using _3S.CoDeSys.Core.Components;
    using Zallanex.Automation.OEM.M258Common;
    using Zallanex.Automation.OEM.TM5.rules;

    [global::_3S.CoDeSys.Core.Components.TypeGuid("{E9B2ADD9-F773-4490-9596-D5814F747BE7}")]
    internal class Rules : IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceParameterSetSorting
    {
        /// <summary>
        /// Ids of the parameters this class handles itself; each must equal the id used in the
        /// connector's parameter set, or the matching switch case never fires.
        /// </summary>
        private const long RangeValue1Id = 50659346;
        private const long RangeValue2Id = 50659378;
        private const long LowerLimitId = 50659444;
        private const long UpperLimitId = 50659446;
        /// <summary>
        /// Config1Id holds the sum of Config1Part1Id and Config1Part2Id; the Config2 and Config3
        /// groups follow the same part-to-aggregate pattern.
        /// </summary>
        private const long Config1Part1Id = 2147483749;
        private const long Config1Part2Id = 2147483750;
        private const long Config1Id = 50659440;
        private const long Config2Part1Id = 2147483753;
        private const long Config2Part2Id = 2147483754;
        private const long Config2Part3Id = 2147483755;
        private const long Config2Part4Id = 2147483756;
        private const long Config2Id = 50659442;
        private const long Config3Part1Id = 2147483774;
        private const long Config3Part2Id = 2147483775;
        private const long Config3Id = 50659474;
        /// <summary>
        /// Choosing "1" for TypeId adds the TypeStatusInfoId I/O mapping parameter, and any other
        /// value removes it.
        /// </summary>
        private const long TypeId = 2147483724;
        private const long TypeStatusInfoId = 50331742;

        /// <summary>
        /// Raised for each parameter changed as a side effect of a save, and also handed to
        /// TM5Helper.SaveValue; every raise in this class is null-checked first.
        /// </summary>
        public event ParameterModified parameterModified;
        /// <summary>
        /// Stays -1 until Initialize supplies the real connector id.
        /// </summary>
        private int _connectorId = -1;
        private IConnectorEditorFrame _connectorEditorFrame;
        /// <summary>
        /// Maps display position (0, 1, 2, ...) to parameter id; filled once by
        /// InitializeDictionary.
        /// </summary>
        private Dictionary<int, long> parameterDisplayOrder = new Dictionary<int, long>();

        /// <summary>
        /// Must precede every other call, because each one looks up the connector through these two
        /// fields.
        /// </summary>
        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            this._connectorEditorFrame = connectorEditorFrame;
            this._connectorId = connectorId;
        }

        public bool CheckRules(long id, string fieldName, object value)
        {
            // TM5Helper returns true when it handled the id itself, and then its out value is the
            // verdict; false means this class decides.
            bool isCheckedWithTM5Helper;
            if (TM5Helper.CheckRules(this._connectorEditorFrame, this._connectorId, id, value, out isCheckedWithTM5Helper))
            {
                return isCheckedWithTM5Helper;
            }

            // The id is resolved to the stored parameter so its Id, MinValue and MaxValue can be
            // read.
            IParameter parameter = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(id);
            switch (parameter.Id)
            {
                case RangeValue1Id:
                case RangeValue2Id:
                    // Range cells must arrive as Range32CellTreeTableViewCellData; any other type
                    // is rejected.
                    Range32CellTreeTableViewCellData refValue = value as Range32CellTreeTableViewCellData;
                    if (refValue == null)
                    {
                        return false;
                    }

                    long enumCtValue = long.Parse(refValue.Value);

                    // Both bounds are inclusive: with MinValue 0 and MaxValue 10, 10 passes and 11
                    // fails.
                    if (long.Parse(parameter.MinValue) > enumCtValue || long.Parse(parameter.MaxValue) < enumCtValue)
                    {
                        return false;
                    }
                    break;
                case LowerLimitId:
                    Range32CellTreeTableViewCellData lLimitValue = value as Range32CellTreeTableViewCellData;
                    if (lLimitValue == null)
                    {
                        return false;
                    }

                    long lLimitValueNumeric = long.Parse(lLimitValue.Value);
                    IParameter hlimitParam = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(UpperLimitId);
                    // The lower limit must reach MinValue and stay strictly below the upper
                    // limit's stored value; with an upper limit of 100, 99 passes and 100 fails.
                    // MaxValue is not consulted for this id.
                    if (long.Parse(parameter.MinValue) > lLimitValueNumeric || lLimitValueNumeric >= long.Parse(hlimitParam.Value))
                    {
                        return false;
                    }
                    break;

                case UpperLimitId:
                    Range32CellTreeTableViewCellData hLimitValue = value as Range32CellTreeTableViewCellData;
                    if (hLimitValue == null)
                    {
                        return false;
                    }

                    long hLimitValueNumeric = long.Parse(hLimitValue.Value);
                    IParameter llimitParam = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(LowerLimitId);
                    // Mirror of the lower-limit rule: strictly above the stored lower limit and at
                    // most MaxValue; with a lower limit of 20, 21 passes and 20 fails.
                    if (hLimitValueNumeric <= long.Parse(llimitParam.Value) || hLimitValueNumeric > long.Parse(parameter.MaxValue))
                    {
                        return false;
                    }
                    break;

                // Ids without a rule here are accepted.
                default:
                    break;
            }
            return true;
        }

        public bool IsEnabled(long parameterId, string fieldName)
        {
            bool isCheckedWithTM5Helper;
            // Same delegation to TM5Helper as in CheckRules.
            if (TM5Helper.IsEnabled(this._connectorEditorFrame, this._connectorId, parameterId, out isCheckedWithTM5Helper))
            {
                return isCheckedWithTM5Helper;
            }

            IParameterSet parameterSet = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet;
            switch (parameterId)
            {
                // Config1Part2Id is greyed out while Config1Part1Id equals Constants.Off;
                // SaveValue forces Part2 to Off in that same state.
                case Config1Part2Id:
                    IParameter part1Status = parameterSet.GetParameter(Config1Part1Id);
                    return part1Status.Value != Constants.Off;
            }
            // All other ids are enabled.
            return true;
        }

        public void SaveValue(long parameterId, string fieldName, object value)
        {
            // If TM5Helper saved the value, this class does nothing more.
            if (TM5Helper.SaveValue(this._connectorEditorFrame, this._connectorId, parameterId, value, this.parameterModified))
            {
                return;
            }

            IParameterSet actualParamSet = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet;
            IParameter actualParam = actualParamSet.GetParameter(parameterId);

            switch (actualParam.Id)
            {
                case RangeValue1Id:
                case RangeValue2Id:
                case LowerLimitId:
                case UpperLimitId:
                    // No range check is made in this method; bounds are applied only in
                    // CheckRules.
                    Range32CellTreeTableViewCellData stringCtValue = value as Range32CellTreeTableViewCellData;
                    actualParam.Value = stringCtValue.Value;
                    break;
                case Config1Part1Id:
                case Config1Part2Id:
                    // The chosen value is stored before the aggregate is computed, because
                    // ComputeParameterIds reads the stored part values.
                    IFixedChoiceData enumCtValue = value as IFixedChoiceData;
                    actualParam.Value = enumCtValue.Value;
                    // Turning Part1 Off also forces Part2 Off and reports that change, so the part
                    // that IsEnabled disables neither keeps its earlier choice nor adds it to the
                    // sum.
                    if (actualParam.Id == Config1Part1Id && actualParam.Value == Constants.Off)
                    {
                        IParameter part2Param = actualParamSet.GetParameter(Config1Part2Id);
                        part2Param.Value = Constants.Off;
                        if (this.parameterModified != null)
                        {
                            this.parameterModified(part2Param, string.Empty);
                        }
                    }

                    // Config1Id becomes the sum of both parts; for example, "16#2" and "16#0" give
                    // "2".
                    IParameter config1Param = actualParamSet.GetParameter(Config1Id);
                    config1Param.Value = this.ComputeParameterIds(Config1Part1Id, Config1Part2Id);

                    // The aggregate is updated even when no handler is attached; only the
                    // notification is skipped.
                    if (this.parameterModified == null)
                    {
                        break;
                    }

                    this.parameterModified(config1Param, string.Empty);
                    break;
                // Same pattern, with four parts feeding Config2Id.
                case Config2Part1Id:
                case Config2Part2Id:
                case Config2Part3Id:
                case Config2Part4Id:
                    IFixedChoiceData value1 = value as IFixedChoiceData;
                    actualParam.Value = value1.Value;
                    IParameter config2Param = actualParamSet.GetParameter(Config2Id);
                    config2Param.Value = this.ComputeParameterIds(Config2Part1Id, Config2Part2Id, Config2Part3Id, Config2Part4Id);

                    if (this.parameterModified == null)
                    {
                        break;
                    }

                    this.parameterModified(config2Param, string.Empty);
                    break;
                // Same pattern, with two parts feeding Config3Id.
                case Config3Part1Id:
                case Config3Part2Id:
                    IFixedChoiceData value3 = value as IFixedChoiceData;
                    actualParam.Value = value3.Value;
                    IParameter config3Param = actualParamSet.GetParameter(Config3Id);
                    config3Param.Value = this.ComputeParameterIds(Config3Part1Id, Config3Part2Id);

                    if (this.parameterModified == null)
                    {
                        break;
                    }

                    this.parameterModified(config3Param, string.Empty);
                    break;
                case TypeId:
                    IFixedChoiceData enumCtValue2 = value as IFixedChoiceData;
                    actualParam.Value = enumCtValue2.Value;
                    // Adds or removes the TypeStatusInfoId I/O mapping parameter to match the new
                    // type value.
                    this.UpdateTypeDynamicParameter(TypeStatusInfoId, actualParam.Value);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only the exact string "1" adds the parameter; every other value, null included, removes
        /// it.
        /// </summary>
        private void UpdateTypeDynamicParameter(long parameterId, string statusInfoValue)
        {
            if (statusInfoValue == "1")
            {
                Tools.AddIOMappingParameter(this._connectorEditorFrame, this._connectorId, parameterId);
                return;
            }

            Tools.RemoveIOMappingParameter(this._connectorEditorFrame, this._connectorId, parameterId);
        }

        /// <summary>
        /// Sums parameter values. Each value has any "16#" prefix removed, is parsed as hexadecimal
        /// and is added, and the total is returned in decimal. For "16#10" and "16#3" the sum is 16
        /// + 3 = 19, returned as "19".
        /// </summary>
        private string ComputeParameterIds(params long[] parameterIds)
        {
            long sum = 0L;
            // Add param values
            foreach (long parameterId in parameterIds)
            {
                IParameter param = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(parameterId);
                // A value that fails to parse leaves paramValue at 0, so it adds nothing to the
                // sum instead of throwing.
                long.TryParse(param.Value.Replace("16#", string.Empty), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var paramValue);

                sum += paramValue;
            }

            return sum.ToString();
        }

        /// <summary>
        /// Builds the display order once; a second pass would make Dictionary.Add throw, because
        /// keys 0 to 20 already exist.
        /// </summary>
        private void InitializeDictionary()
        {
            // If the dictionnary is already initialized, returns to prevent from being updated several times

            if (this.parameterDisplayOrder.Count > 0)
            {
                return;
            }

            // Keys run from 0 to 20 without gaps, which FilterParameters relies on when it indexes
            // 0 to Count - 1.
            int i = 0;
            this.parameterDisplayOrder.Add(i++, TM5.rules.Constants.FunctionModelId);
            this.parameterDisplayOrder.Add(i++, TM5.rules.Constants.NodeNumberId);
            this.parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockId);
            this.parameterDisplayOrder.Add(i++, RangeValue1Id);
            this.parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot1Id);
            this.parameterDisplayOrder.Add(i++, RangeValue2Id);
            this.parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot2Id);
            this.parameterDisplayOrder.Add(i++, TypeId);
            this.parameterDisplayOrder.Add(i++, TM5.rules.Constants.SensorActuatorConsumptionSlot2Id);
            this.parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot3Id);
            this.parameterDisplayOrder.Add(i++, LowerLimitId);
            this.parameterDisplayOrder.Add(i++, UpperLimitId);
            this.parameterDisplayOrder.Add(i++, Config1Part1Id);
            this.parameterDisplayOrder.Add(i++, Config1Part2Id);
            this.parameterDisplayOrder.Add(i++, Config2Part1Id);
            this.parameterDisplayOrder.Add(i++, Config2Part2Id);
            this.parameterDisplayOrder.Add(i++, Config2Part3Id);
            this.parameterDisplayOrder.Add(i++, Config2Part4Id);
            this.parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot4Id);
            this.parameterDisplayOrder.Add(i++, Config3Part1Id);
            this.parameterDisplayOrder.Add(i++, Config3Part2Id);
        }

        /// <summary>
        /// Returns only the listed parameters, in display order. Ids missing from parameterSet are
        /// skipped and unlisted parameters are dropped, so an empty set gives an empty list.
        /// </summary>
        public List<IParameter> FilterParameters(IParameterSet parameterSet)
        {
            List<IParameter> list = new List<IParameter>();
            this.InitializeDictionary();
            

            for (int i = 0; i < this.parameterDisplayOrder.Count; i++)
            {
                // Indexing by i works only because the keys are contiguous from 0.
                IParameter param = parameterSet.GetParameter(parameterDisplayOrder[i]);
                if (param != null)
                {
                    list.Add(param);
                }
            }

            return list;
        }
    }
}
