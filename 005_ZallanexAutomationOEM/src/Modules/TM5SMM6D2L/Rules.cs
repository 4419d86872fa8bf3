/*
 * Applies editing rules to one connector's parameters in a device editor: it validates numeric
 * entries, decides which fields are editable, and stores chosen values. Initialize must run first,
 * because every other method reads the connector through the stored frame and id. Each public
 * method first offers the request to TM5Helper and returns at once if the helper reports that it
 * handled it; only the remaining parameter ids are handled here. SaveValue also turns some choices
 * into codes written into shared configuration-output parameters, or into changes of the I/O
 * mapping, and then raises parameterModified for each parameter it changed.
 */
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.TM5.rules;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using System;

namespace Zallanex.Automation.OEM.Modules.TM5SMM6D2L {
    /// <summary>
    /// Rule set for one connector, covering validation, enabled state and saving. It holds no
    /// parameter values of its own; all values are read from and written to the connector's host
    /// parameter set.
    /// </summary>
    [TypeGuid("{87C6E1B4-BDEA-4256-B3D5-A710BE5BD7C5}")]
    class Rules : IExpansionParameterRules, IBaseDeviceParameterRules {
        #region Attributes

        /// <summary>
        /// Frame used on every call to reach the connector; it stays null until Initialize runs.
        /// </summary>
        private IConnectorEditorFrame _connectorEditorFrame;
        /// <summary>
        /// Holds -1 until Initialize stores the real connector id.
        /// </summary>
        int _connectorId = -1;
        /// <summary>
        /// Raised by SaveValue with each configuration parameter it rewrote, and with the
        /// input-limitation parameter when that one is forced off; the second argument is always an
        /// empty string.
        /// </summary>
        public event ParameterModified parameterModified;

        #endregion Attributes

        #region Methods

        /// <summary>
        /// Must be called before any other method, since they all dereference the stored frame.
        /// </summary>
        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId) {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }

        /// <summary>
        /// Returns true when the value is acceptable. Ids outside the three numeric cases below
        /// pass without any check. For those three cases, any failed lookup or parse gives false,
        /// and so does a value that is not a Range32CellTreeTableViewCellData.
        /// </summary>
        public bool CheckRules(long id, string fieldName, object value) {

            // The initial false is replaced by TM5Helper's out value; it is only returned when the
            // helper reports that it handled the id.
            bool checkResult = false;
            // --- TM5 commun code ---
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out checkResult)) {
                return checkResult;
            }

            // The bounds come from the live host parameter set, so the limits check against the
            // values currently stored for the other parameters.
            IParameterSet ps = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet;
            if (ps == null) {
                return false;
            }

            IParameter modifiedParameter = ps.GetParameter(id);
            if (modifiedParameter == null)
                return false;

            long minValue;
            long maxValue;
            bool successfulParsing;

            // Each case fills minValue and maxValue; the shared range check after the switch uses
            // both.
            switch (modifiedParameter.Id) {

                //Range given by the parameter's own bounds
                case Constants.DiInputFilterId:
                    successfulParsing = long.TryParse(modifiedParameter.MinValue, out minValue);
                    if (successfulParsing == false) {
                        return false;
                    }

                    successfulParsing = long.TryParse(modifiedParameter.MaxValue, out maxValue);
                    if (successfulParsing == false) {
                        return false;
                    }

                    break;

                //Lower limit: its maximum is the current value of the upper limit
                case Constants.AiLowerLimitId:
                    successfulParsing = long.TryParse(modifiedParameter.MinValue, out minValue);
                    if (successfulParsing == false) {
                        return false;
                    }

                    IParameter upperLimitParameter = ps.GetParameter(Constants.AiUpperLimitId);
                    if (upperLimitParameter == null) {
                        return false;
                    }

                    successfulParsing = long.TryParse(upperLimitParameter.Value, out maxValue);
                    if (successfulParsing == false) {
                        return false;
                    }

                    break; 

                //Upper limit: its minimum is the current value of the lower limit
                case Constants.AiUpperLimitId:
                    IParameter lowerLimitParameter = ps.GetParameter(Constants.AiLowerLimitId);
                    if (lowerLimitParameter == null) {
                        return false;
                    }

                    successfulParsing = long.TryParse(lowerLimitParameter.Value, out minValue);
                    if (successfulParsing == false) {
                        return false;
                    }

                    successfulParsing = long.TryParse(modifiedParameter.MaxValue, out maxValue);
                    if (successfulParsing == false) {
                        return false;
                    }

                    break;

                // Returns true without inspecting the value, so other parameters are never
                // rejected here.
                default:
                    //We don't want to check other parameter.
                    return true;
            }

            Range32CellTreeTableViewCellData range32Value = value as Range32CellTreeTableViewCellData;
            if (range32Value == null)
                return false;

            long newValue;
            successfulParsing = long.TryParse(range32Value.Value, out newValue);
            if (successfulParsing == false)
                return false;

            // Both bounds are inclusive. Example: with min 0 and max 100, the value "100" is
            // accepted, "-1" is rejected, and non-numeric text has already returned false.
            return minValue <= newValue && newValue <= maxValue;

        }

        /// <summary>
        /// Reports whether a field can be edited. Ids that TM5Helper does not handle are enabled,
        /// except input limitation, which depends on the input level filter. A missing parameter
        /// set or parameter disables the field.
        /// </summary>
        public bool IsEnabled(long parameterId, string fieldName) {

            bool isEnabled = false;
            // --- TM5 commun code ---
            if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId,parameterId,out isEnabled)) {
                return isEnabled;
            }

            IParameterSet ps = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet;
            if (ps == null) {
                return false;
            }

            IParameter par = ps.GetParameter(parameterId);
            if (par == null) {
                return false;
            }
            switch (par.Id) {

                #region InputLimitation

                //Input limitation is only enabled when the input level filter is not 0.
                case Constants.AiInputLimitationId:

                    // The filter is looked up fresh on each call, so enabling follows the value
                    // SaveValue last stored for the filter.
                    IParameter inputLevelFilter = ps.GetParameter (Constants.AiInputFilterId);
                    if (inputLevelFilter == null) {
                        return false;
                    }
                    else {
                        // Compares without regard to case, so any spelling of the Off value in
                        // upper or lower case disables limitation.
                        return !inputLevelFilter.Value.Equals(Constants.EnumInputLevelFilterOff, StringComparison.OrdinalIgnoreCase);
                    }

                #endregion InputLimitation

                default:
                    return true;
            }
        }

        /// <summary>
        /// Stores the edited value, then updates dependent configuration. The value is ignored if
        /// it is not of the type each case expects: IFixedChoiceData for choices,
        /// Range32CellTreeTableViewCellData for numbers. Parameter ids that TM5Helper does not
        /// handle and that match no case are left unchanged.
        /// </summary>
        public void SaveValue(long parameterId, string fieldName, object value) {
            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified)) {
                return;
            } else {
                IParameterSet ps = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet;
                if (ps == null) {
                    return;
                }

                IParameter parameter = ps.GetParameter(parameterId);
                if (parameter == null) {
                    return;
                }



                switch (parameter.Id) {
                    #region SupervisedBit

                    // Supervision de la valeur de la couche logique
                    case Constants.DoOutputStatusInfosId:
                        IFixedChoiceData supervison = value as IFixedChoiceData;
                        if (supervison == null) {
                            break;
                        }

                        parameter.Value = supervison.Value;

                        if (parameter.Value == "0") {
                            Tools.ReplaceIOMappingParameter(_connectorEditorFrame, _connectorId, Constants.DigitalInputsId, "localTypes:TM5SMM6D2L.BitfieldDigitalInputsv15");
                        } else {
                            Tools.ReplaceIOMappingParameter(_connectorEditorFrame, _connectorId, Constants.DigitalInputsId, "localTypes:TM5SMM6D2L.BitfieldDigitalInputsv63");
                        }
                        break;
                    #endregion SupervisedBit

                    // The two latch mapping entries are removed together when latching is off, and
                    // added together for any other choice.
                    case Constants.DiInputLatchId:
                        IFixedChoiceData ioMappingChoice = value as IFixedChoiceData;
                        if (ioMappingChoice == null) {
                            break;
                        }

                        parameter.Value = ioMappingChoice.Value;

                        if (parameter.Value == Constants.EnumInputLatchOff) {
                            Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, Constants.DigitalInputLatchId);
                            Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, Constants.DigitalInputLatchQuitId);
                        } else {
                            Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, Constants.DigitalInputLatchId);
                            Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, Constants.DigitalInputLatchQuitId);
                        }
                        break;

                    // Input level filter
                    case Constants.AiInputFilterId:
                        IFixedChoiceData inputLevelFilter = value as IFixedChoiceData;
                        if (inputLevelFilter == null) {
                            break;
                        }

                        parameter.Value = inputLevelFilter.Value;

                        ushort inputLevelFilterValue = GetInputLevelFilterValue(inputLevelFilter.Value);
                        IParameter filterConfigParameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(Constants.ConfigOutput01Id);
                        Tools.WriteConfigurationOutputValue(filterConfigParameter, 0, 3, inputLevelFilterValue);

                        // Turning the filter off also forces limitation off, both as a parameter
                        // value and in the shared configuration. This matches IsEnabled, which
                        // disables limitation while the filter is off. This comparison is exact,
                        // unlike the one in IsEnabled.
                        if (inputLevelFilter.Value.Equals(Constants.EnumInputLevelFilterOff)) {
                            IParameter inputLimitationParameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(Constants.AiInputLimitationId);
                            inputLimitationParameter.Value = Constants.EnumInputLimitationOff;
                            Tools.WriteConfigurationOutputValue(filterConfigParameter, 4, 7, Constants.ConfInputLimitationOff);
                            parameterModified(inputLimitationParameter, string.Empty);
                        }

                        // Raised in every filter case, after the optional limitation update, so
                        // listeners see the final configuration value.
                        parameterModified(filterConfigParameter, string.Empty);
                        break;

                    // Input limitation
                    case Constants.AiInputLimitationId:
                        IFixedChoiceData inputLimitation = value as IFixedChoiceData;
                        if (inputLimitation == null) {
                            break;
                        }

                        parameter.Value = inputLimitation.Value;

                        ushort inputLimitationValue = GetInputLimitationValue(inputLimitation.Value);
                        IParameter limitationConfigParameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(Constants.ConfigOutput01Id);
                        Tools.WriteConfigurationOutputValue(limitationConfigParameter, 4, 7, inputLimitationValue);
                        parameterModified(limitationConfigParameter, string.Empty);
                        break;

                    // Analog input
                    case Constants.AiChannelTypeId:
                        IFixedChoiceData analogInput = value as IFixedChoiceData;
                        if (analogInput == null) {
                            break;
                        }

                        parameter.Value = analogInput.Value;

                        ushort analogInputValue = GetAnalogInputValue(analogInput.Value);
                        IParameter analogInputConfigParameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(Constants.ConfigOutput02Id);
                        Tools.WriteConfigurationOutputValue(analogInputConfigParameter, 0, 1, analogInputValue);
                        parameterModified(analogInputConfigParameter, string.Empty);
                        break;

                    // Analog output
                    case Constants.AoChannelTypeId:
                        IFixedChoiceData analogOutput = value as IFixedChoiceData;
                        if (analogOutput == null) {
                            break;
                        }

                        parameter.Value = analogOutput.Value;

                        ushort analogOutputValue = GetAnalogOutputValue(analogOutput.Value);
                        IParameter analogOutputConfigParameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(Constants.ConfigOutput02Id);
                        Tools.WriteConfigurationOutputValue(analogOutputConfigParameter, 4, 4, analogOutputValue);
                        parameterModified(analogOutputConfigParameter, string.Empty);
                        break;

                    // Numeric fields are only stored as text, with no configuration write. Their
                    // range was already enforced by CheckRules.
                    case Constants.DiInputFilterId:
                    case Constants.AiLowerLimitId:
                    case Constants.AiUpperLimitId:
                        Range32CellTreeTableViewCellData range32Value = value as Range32CellTreeTableViewCellData;
                        if (range32Value != null) {
                            parameter.Value = range32Value.Value;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Maps a filter choice string to its configuration code. Any string not listed throws,
        /// including null and a value spelled with different case.
        /// </summary>
        private ushort GetInputLevelFilterValue(string inputLevelFilterEnum) {
            switch (inputLevelFilterEnum) {
                case Constants.EnumInputLevelFilterOff: return Constants.ConfInputLevelFilterOff;
                case Constants.EnumInputLevelFilterLevel2: return Constants.ConfInputLevelFilterLevel2;
                case Constants.EnumInputLevelFilterLevel4: return Constants.ConfInputLevelFilterLevel4;
                case Constants.EnumInputLevelFilterLevel8: return Constants.ConfInputLevelFilterLevel8;
                case Constants.EnumInputLevelFilterLevel16: return Constants.ConfInputLevelFilterLevel16;
                case Constants.EnumInputLevelFilterLevel32: return Constants.ConfInputLevelFilterLevel32;
                case Constants.EnumInputLevelFilterLevel64: return Constants.ConfInputLevelFilterLevel64;
                case Constants.EnumInputLevelFilterLevel128: return Constants.ConfInputLevelFilterLevel128;
                default:
                    throw new Exception(string.Format("Wrong value {0} found in Input Level Filter Parameter.", inputLevelFilterEnum));
            }
        }

        /// <summary>
        /// Maps a limitation choice string to its configuration code, throwing for any other
        /// string.
        /// </summary>
        private ushort GetInputLimitationValue(string inputLimitationEnum) {
            switch (inputLimitationEnum) {
                case Constants.EnumInputLimitationOff: return Constants.ConfInputLimitationOff;
                case Constants.EnumInputLimitation16383: return Constants.ConfInputLimitation16383;
                case Constants.EnumInputLimitation8191: return Constants.ConfInputLimitation8191;
                case Constants.EnumInputLimitation4095: return Constants.ConfInputLimitation4095;
                case Constants.EnumInputLimitation2047: return Constants.ConfInputLimitation2047;
                case Constants.EnumInputLimitation1023: return Constants.ConfInputLimitation1023;
                case Constants.EnumInputLimitation511: return Constants.ConfInputLimitation511;
                case Constants.EnumInputLimitation255: return Constants.ConfInputLimitation255;
                default:
                    throw new Exception(string.Format("Wrong value {0} found in Input Limitation Parameter.", inputLimitationEnum));
            }
        }

        /// <summary>
        /// Maps an analog input choice to its code; there are three accepted strings, and any other
        /// string throws.
        /// </summary>
        private ushort GetAnalogInputValue(string analogInputEnum) {
            switch (analogInputEnum) {
                case Constants.EnumAnalogInput10V: return Constants.ConfAnalogInput10V;
                case Constants.EnumAnalogInput020mA: return Constants.ConfAnalogInput020mA;
                case Constants.EnumAnalogInput420mA: return Constants.ConfAnalogInput420mA;
                default:
                    throw new Exception(string.Format("Wrong value {0} found in Analog Input Parameter.", analogInputEnum));
            }
        }

        /// <summary>
        /// Maps an analog output choice to its code; only two strings are accepted, and any other
        /// string throws.
        /// </summary>
        private ushort GetAnalogOutputValue(string analogOutputEnum) {
            switch (analogOutputEnum) {
                case Constants.EnumAnalogOutput10V: return Constants.ConfAnalogOutput10V;
                case Constants.EnumAnalogOutput20mA: return Constants.ConfAnalogOutput20mA;
                default:
                    throw new Exception(string.Format("Wrong value {0} found in Analog Output Parameter.", analogOutputEnum));
            }
        }
        #endregion Methods

    }
} 
