/*
 * Applies the editing rules of a module connector with two counters. CheckRules, IsEnabled and
 * SaveValue first defer to TM5Helper and handle only the parameters it leaves. The input filter is
 * range-checked and stored. Each counter's mode and frequency choices are stored and also written
 * as fields into that counter's configuration output parameter. The two modes are coupled:
 * IsEnabled disables a counter's frequency while its mode is "0", FilterChoiceData trims one
 * mode's choice list whenever the other mode is "1", and a mode change raises parameterModified
 * for the other mode. Initialize must run before any other call.
 */
using _3S.CoDeSys.Controls;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using System;
using System.Collections.Generic;

namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{E105F603-1D14-41f9-8E6D-7059559139F3}")]
    internal class TM5SDI2DFRules : IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceParameterFiltering
    {
        #region Class fields
        /// <summary>
        /// Stays -1 until Initialize supplies the connector id used in every lookup.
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

        #region IParameterRules Members

        /// <summary>
        /// Check if theparameter value is correct
        /// </summary>
        public bool CheckRules(long id, string fieldName, object value)
        {
            bool check;
            // When the helper owns the parameter, its out value is returned; otherwise the switch
            // below decides.
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out check))
                return check;

            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            switch (param.Id)
            {
                case TM5SDI2DFConstants.InputFilterId:
                    Range32CellTreeTableViewCellData newValueInt32 = value as Range32CellTreeTableViewCellData;
                    if (newValueInt32 == null)
                        return false;
                    // The bounds are inclusive: with MinValue "0" and MaxValue "100", the text
                    // "100" passes and "101" fails.
                    long newValue = long.Parse(newValueInt32.Value); 
                    if (newValue < long.Parse(param.MinValue) || newValue > long.Parse(param.MaxValue))
                        return false;
                    break;
            }
            // Parameters without a local rule are accepted.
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

            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(parameterId);
            switch (param.Id)
            {
                // Counter 0's frequency is disabled while its mode is "0"; SaveValue also resets
                // that frequency to "0" when the mode becomes "0".
                case TM5SDI2DFConstants.Counter00FrequencyId:
                    return !IsParamEqualsValue(TM5SDI2DFConstants.Counter00ModeId, "0");

                case TM5SDI2DFConstants.Counter01FrequencyId:
                    return !IsParamEqualsValue(TM5SDI2DFConstants.Counter01ModeId, "0");
            }
            return true;
        }

        /// <summary>
        /// Compares the stored text with string.Equals, which is ordinal and case-sensitive, so "1"
        /// matches only "1". It reads the connector with the same false flag that CheckRules and
        /// IsEnabled use.
        /// </summary>
        private bool IsParamEqualsValue(long paramId, string value)
        { 
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(paramId);
            return param.Value.Equals(value);
        }
        /// <summary>
        /// Save parameter value
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <param name="value">New value of the parameter</param>
        public void SaveValue(long parameterId, string fieldName, object value)
        {
            // The parameter is fetched before the helper call but its value is read after it, so
            // the function-model check below sees whatever value is present once the helper has
            // run.
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);
            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value,parameterModified))
            {
                // When the helper handled the function model, the four status entries follow it:
                // "0" removes them from the I/O mapping and any other value adds them.
                if (param.Id==Constants.FunctionModelId)
                {
                    if (param.Value=="0")
                    {
                        Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDI2DFConstants.Status02Id);
                        Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDI2DFConstants.Status03Id);
                        Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDI2DFConstants.Status00Id);
                        Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDI2DFConstants.Status01Id);

                    }
                    else
                    {
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDI2DFConstants.Status02Id);
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDI2DFConstants.Status03Id);
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDI2DFConstants.Status00Id);
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDI2DFConstants.Status01Id);
                    }
                }
                return;
            }



            // Shared by the mode branch and the frequency branch below.
            IFixedChoiceData fixedChoiceData = null;
            switch (param.Id)
            {
                case TM5SDI2DFConstants.InputFilterId:
                    Range32CellTreeTableViewCellData newValueInt32 = value as Range32CellTreeTableViewCellData;
                    // Anything other than a range cell is ignored, and the value is stored without
                    // a bounds test here.
                    if (newValueInt32 == null)
                        return;
                    param.Value = newValueInt32.Value;
                    break;
                case TM5SDI2DFConstants.Counter00ModeId:
                case TM5SDI2DFConstants.Counter01ModeId:
                    fixedChoiceData = value as IFixedChoiceData;
                    if (fixedChoiceData.Value != null)
                    {
                        ushort scalingValue;
                        var selectedValue = fixedChoiceData.Value;
                        // Mode "0" gives flag 0 and every other mode gives 1; for example, mode
                        // "2" writes 1.
                        if (selectedValue == "0")
                            scalingValue = 0;
                        else
                            scalingValue = 1;
                        if (param.Id == TM5SDI2DFConstants.Counter00ModeId)
                        {
                            IParameter Input0_scaling = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SDI2DFConstants.ConfigOutput00Id);
                            // Writes the 0/1 flag into counter 0's configuration output, using the
                            // bounds 6 and 6.
                            Tools.WriteConfigurationOutputValue(Input0_scaling, 6, 6, scalingValue);
                            // Switching to mode "0" also writes 0 to the field with bounds 0 to 3,
                            // the same field the frequency branch writes, and resets the frequency
                            // parameter to "0" through ChangeValue, which notifies only on an
                            // actual change.
                            if (selectedValue == "0")
                            {
                                Tools.WriteConfigurationOutputValue(Input0_scaling, 0, 3, 00);
                                IParameter param1 = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SDI2DFConstants.Counter00FrequencyId);
                                ChangeValue(param1, "0");
                            }
                            // Listeners learn of the configuration output change before the mode
                            // value itself is stored.
                            parameterModified.Invoke(Input0_scaling, "");
                        }
                        else
                        {
                            // Counter 1 goes through the same steps, using its own configuration
                            // output and frequency parameter.
                            IParameter Input1_scaling = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SDI2DFConstants.ConfigOutput01Id);
                            Tools.WriteConfigurationOutputValue(Input1_scaling, 6, 6, scalingValue);
                            if (selectedValue == "0")
                            {
                                Tools.WriteConfigurationOutputValue(Input1_scaling, 0, 3, 00);
                                IParameter param1 = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SDI2DFConstants.Counter01FrequencyId);
                                ChangeValue(param1, "0");
                            }
                            parameterModified.Invoke(Input1_scaling, "");
                        }
                        // The mode is stored before the refresh below, so any FilterChoiceData
                        // call that the refresh triggers reads the new mode through
                        // IsParamEqualsValue.
                        param.Value = fixedChoiceData.Value;

                        //Refresh the filtered list of filtering scale combo 
                        if (parameterModified != null)
                        {
                            // Raises parameterModified for the opposite counter's mode (counter 1
                            // when counter 0 changed, and the reverse), so its choice list can be
                            // filtered again against the new value.
                            var refreshParam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(param.Id == TM5SDI2DFConstants.Counter00ModeId ? TM5SDI2DFConstants.Counter01ModeId : TM5SDI2DFConstants.Counter00ModeId);
                            parameterModified(refreshParam, String.Empty);
                        }
                    }
                    break;
                case TM5SDI2DFConstants.Counter00FrequencyId:
                case TM5SDI2DFConstants.Counter01FrequencyId:
                    fixedChoiceData = value as IFixedChoiceData;
                    if (fixedChoiceData != null)
                    {
                        ushort scalingFilter = 0;

                        // Choices "0" to "8" map to the frequency constants in the order listed;
                        // any other text leaves scalingFilter at 0.
                        switch (fixedChoiceData.Value)
                        {
                            case "0":
                                scalingFilter = TM5SDI2DFConstants.ConfCounterFreq48_MHz;
                                break;
                            case "1":
                                scalingFilter = TM5SDI2DFConstants.ConfCounterFreq24_MHz;
                                break;
                            case "2":
                                scalingFilter = TM5SDI2DFConstants.ConfCounterFreq12_MHz;
                                break;
                            case "3":
                                scalingFilter = TM5SDI2DFConstants.ConfCounterFreq6_MHz;
                                break;
                            case "4":
                                scalingFilter = TM5SDI2DFConstants.ConfCounterFreq3_MHz;
                                break;
                            case "5":
                                scalingFilter = TM5SDI2DFConstants.ConfCounterFreq1_5_MHz;
                                break;
                            case "6":
                                scalingFilter = TM5SDI2DFConstants.ConfCounterFreq750_kHz;
                                break;
                            case "7":
                                scalingFilter = TM5SDI2DFConstants.ConfCounterFreq375_kHz;
                                break;
                            case "8":
                                scalingFilter = TM5SDI2DFConstants.ConfCounterFreq187_5_kHz;
                                break;
                        }
                        if (param.Id == TM5SDI2DFConstants.Counter00FrequencyId)
                        {
                            IParameter InputFilter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SDI2DFConstants.ConfigOutput00Id);
                            // The chosen constant goes into bounds 0 to 3 of counter 0's
                            // configuration output, and then listeners are told.
                            Tools.WriteConfigurationOutputValue(InputFilter, 0, 3, scalingFilter);
                            parameterModified.Invoke(InputFilter, String.Empty);
                        }
                        else
                        {
                            IParameter InputFilter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SDI2DFConstants.ConfigOutput01Id);
                            Tools.WriteConfigurationOutputValue(InputFilter, 0, 3, scalingFilter);
                            parameterModified.Invoke(InputFilter, String.Empty);
                        }
                        // The choice text itself is stored in the frequency parameter after the
                        // configuration write.
                        param.Value = fixedChoiceData.Value;
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets the value and raises parameterModified only when the text differs, so an unchanged
        /// value produces no notification.
        /// </summary>
        private void ChangeValue(IParameter param, string value)
        {
            if (param.Value != value)
            {
                param.Value = value;
                parameterModified.Invoke(param, String.Empty);
            }
        }
        /// <summary>
        /// Raised when a parameter has been modified.
        /// </summary>
        public event ParameterModified parameterModified;

        #endregion

        #region IDeviceParameterFiltering Members

        /// <summary>
        /// Filters out filter time constant values based on scaling value
        /// </summary>
        public IList<IFixedChoiceData> FilterChoiceData(long parameterId, string fieldName, IList<IFixedChoiceData> initialList)
        {
            // Removes the last entry of a counter's mode list while the other counter's mode is
            // "1". For example, with counter 1 in mode "1", counter 0's list loses its final
            // choice. The list passed in is modified and then returned.
            switch (parameterId)
            {
                case TM5SDI2DFConstants.Counter00ModeId:
                    if (IsParamEqualsValue(TM5SDI2DFConstants.Counter01ModeId, "1"))
                        initialList.RemoveAt(initialList.Count - 1);
                    break;
                case TM5SDI2DFConstants.Counter01ModeId:
                    if (IsParamEqualsValue(TM5SDI2DFConstants.Counter00ModeId, "1"))
                        initialList.RemoveAt(initialList.Count - 1);


                    break;
            }
            return initialList;
        }

        /// <summary>
        /// Returns the selected index unchanged.
        /// </summary>
        public int FilterChoiceIndex(long parameterId, string fieldName, int index)
        {
            return index;
        }
        #endregion
    }
}
