/*
 * Checks, enables and saves the parameters of one connector, and mirrors chosen options into two
 * configuration output parameters. As in Rules, each entry point first defers to TM5Helper and
 * handles an id itself only when the helper declines it. The low and high limits are checked
 * against their bounds and against each other. The input limitation is greyed out, and reset,
 * while the input filter is "0". Filter, limitation and channel type choices are written as
 * numeric fields at fixed positions via Tools.WriteConfigurationOutputValue, and parameterModified
 * is then raised. Initialize must run first, because every method reads the connector through the
 * fields it sets.
 */
namespace Zallanex.Automation.OEM.TM5.rules
{
    using System;
    using System.Globalization;
    using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
    using _3S.CoDeSys.DeviceObject;
    using _3S.CoDeSys.Controls.Controls;
    using _3S.CoDeSys.DeviceEditor;
    using Zallanex.Automation.OEM.M258Common;

    [global::_3S.CoDeSys.Core.Components.TypeGuid("{95CCD860-E4BE-4454-ABB5-856551285795}")]
    internal class TM5SAInLRules : IExpansionParameterRules, IBaseDeviceParameterRules
    {
        private const long LowLimitId = 50659348;
        private const long HighLimitId = 50659350;
        private const long InputFilterId = 2147483674;
        private const long InputLimitationId = 2147483675;
        private const long ChannelType0Id = 2147483699;
        private const long ChannelType1Id = 2147483724;
        private const long ChannelType2Id = 2147483749;
        private const long ChannelType3Id = 2147483774;
        /// <summary>
        /// Targets for the written fields: InputConfigOutputId receives the filter and limitation,
        /// and ChannelTypeConfigOutputId receives the channel types.
        /// </summary>
        private const long InputConfigOutputId = 50659344;
        private const long ChannelTypeConfigOutputId = 50659346;

        /// <summary>
        /// Stays -1 until Initialize runs.
        /// </summary>
        private int _connectorId = -1;

        private IConnectorEditorFrame _connectorEditorFrame;

        /// <summary>
        /// The private helpers invoke this event directly, so saving a filter, limitation or
        /// channel type expects a handler to be attached.
        /// </summary>
        public event ParameterModified parameterModified;

        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            this._connectorEditorFrame = connectorEditorFrame;
            this._connectorId = connectorId;
        }

        public bool CheckRules(long id, string fieldName, object value)
        {
            bool isCheckedWithTM5Helper;
            // TM5Helper decides first; its out value is returned when it handled the id.
            if (TM5Helper.CheckRules(this._connectorEditorFrame, this._connectorId, id, value, out isCheckedWithTM5Helper))
            {
                return isCheckedWithTM5Helper;
            }

            IParameter parameter = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(id);
            switch (parameter.Id)
            {
                case LowLimitId:
                    // Low limit must not be greater than high limit
                    Range32CellTreeTableViewCellData updatedLowLimitValue = value as Range32CellTreeTableViewCellData;
                    if (updatedLowLimitValue == null)
                    {
                        return false;
                    }

                    // A non-numeric cell text is rejected with false.
                    long lowLimitValue;
                    if (!Int64.TryParse(updatedLowLimitValue.Value, out lowLimitValue))
                    {
                        return false;
                    }

                    // Inclusive bounds taken from the parameter's MinValue and MaxValue.
                    if (lowLimitValue < Int64.Parse(parameter.MinValue) || lowLimitValue > Int64.Parse(parameter.MaxValue))
                    {
                        return false;
                    }

                    IParameter highLimitParameter = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(HighLimitId);
                    // Equal limits are allowed: with a high limit of 500, a low limit of 500
                    // passes and 501 fails.
                    if (lowLimitValue > Int64.Parse(highLimitParameter.Value))
                    {
                        return false;
                    }

                    return true;
                case HighLimitId:

                    Range32CellTreeTableViewCellData valueChanged = value as Range32CellTreeTableViewCellData;

                    if (valueChanged == null)
                    {
                        return false;
                    }

                    long highLimit;
                    if (!Int64.TryParse(valueChanged.Value, out highLimit))
                    {
                        return false;
                    }

                    if (highLimit < Int64.Parse(parameter.MinValue) || highLimit > Int64.Parse(parameter.MaxValue))
                    {
                        return false;
                    }

                    IParameter lowLimit = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(LowLimitId);
                    // Mirror of the low-limit check; with a low limit of 100, a high limit of 100
                    // passes and 99 fails.
                    if (highLimit < Int64.Parse(lowLimit.Value))
                    {
                        return false;
                    }

                    return true;
                default:
                    break; 

            }
            // Ids without a rule are accepted.
            return true;
        }

        public bool IsEnabled(long parameterId, string fieldName)
        {
            bool isCheckedWithTM5Helper;
            if (TM5Helper.IsEnabled(this._connectorEditorFrame, this._connectorId, parameterId, out isCheckedWithTM5Helper))
            {
                return isCheckedWithTM5Helper;
            }

            IParameter parameter = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(parameterId);
            switch (parameter.Id)
            {
                // The input limitation is editable only while the input filter is not "0";
                // InputLevelFilterOutputManagement also resets it to "0" when the filter is turned
                // off.
                case InputLimitationId:
                    IParameter inputFilterParam = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(InputFilterId);
                    if (inputFilterParam.Value.Equals("0"))
                    {
                        return false;
                    }

                    return true;
                default:
                    break;
            }
            return true;
        }

        public void SaveValue(long parameterId, string fieldName, object value)
        {
            if (TM5Helper.SaveValue(this._connectorEditorFrame, this._connectorId, parameterId, value, this.parameterModified))
            {
                return;
            }

            IParameter parameter = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(parameterId);

            switch (parameter.Id)
            {
                case LowLimitId:
                case HighLimitId:
                    // Limit text is stored as is when the cell has the expected type; otherwise
                    // the save is ignored.
                    Range32CellTreeTableViewCellData lowLimitValueChanged = value as Range32CellTreeTableViewCellData;
                    if (lowLimitValueChanged == null)
                    {
                        break;
                    }

                    parameter.Value = lowLimitValueChanged.Value;
                    break;
                case InputFilterId:
                case InputLimitationId:
                    IFixedChoiceData fixedChoiceValue = value as IFixedChoiceData;
                    if (fixedChoiceValue != null)
                    {
                        parameter.Value = fixedChoiceValue.Value;
                    }

                    // Filter and limitation share InputConfigOutputId, with the filter at
                    // positions 0 to 3 and the limitation at positions 4 to 7.
                    if (parameter.Id.Equals(InputFilterId))
                    {
                        this.InputLevelFilterOutputManagement(fixedChoiceValue);
                        break;
                    }

                    this.InputLimitationOutputManagement(fixedChoiceValue);
                    break;
                case ChannelType0Id:
                case ChannelType1Id:
                case ChannelType2Id:
                case ChannelType3Id:
                    IFixedChoiceData enumCtValue = value as IFixedChoiceData;
                    if (enumCtValue != null)
                    {
                        parameter.Value = enumCtValue.Value;
                    }
                    
                    // The stored value is then mirrored into ChannelTypeConfigOutputId.
                    ChannelTypeOutputManagement(parameter.Id, enumCtValue);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Each channel n owns two single positions of the channel type output: n and n + 4. Choice
        /// "0" writes 0 to both, "1" writes 1 to the lower and 0 to the upper, and "2" writes 1 to
        /// both. For example, ChannelType2Id set to "1" puts 1 at position 2 and 0 at position 6.
        /// Other choice values write nothing, but the output is still reported.
        /// </summary>
        private void ChannelTypeOutputManagement(long parameterId, IFixedChoiceData cellValue)
        {
            IParameter configOutput = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(ChannelTypeConfigOutputId);
            ushort ang1Config = 0;
            ushort ang2Config = 0;
            switch (parameterId)
            {
                case ChannelType0Id:
                    ang1Config = 0;
                    ang2Config = 4;
                    break;
                case ChannelType1Id:
                    ang1Config = 1;
                    ang2Config = 5;
                    break;
                case ChannelType2Id:
                    ang1Config = 2;
                    ang2Config = 6;
                    break;
                case ChannelType3Id:
                    ang1Config = 3;
                    ang2Config = 7;
                    break;
                default:
                    break;
            }

            switch (cellValue.Value)
            {
                case "0":
                    Tools.WriteConfigurationOutputValue(configOutput, ang1Config, ang1Config, 0);
                    Tools.WriteConfigurationOutputValue(configOutput, ang2Config, ang2Config, 0);
                    break;
                case "1":
                    Tools.WriteConfigurationOutputValue(configOutput, ang1Config, ang1Config, 1);
                    Tools.WriteConfigurationOutputValue(configOutput, ang2Config, ang2Config, 0);
                    break;
                case "2":
                    Tools.WriteConfigurationOutputValue(configOutput, ang1Config, ang1Config, 1);
                    Tools.WriteConfigurationOutputValue(configOutput, ang2Config, ang2Config, 1);
                    break;
                default:
                    break;
            }

            this.parameterModified(configOutput, string.Empty);
        }

        /// <summary>
        /// Writes the filter level into positions 0 to 3 of InputConfigOutputId; for example, "5"
        /// stores 5 there. Choice "0" clears both the filter and the limitation fields, and sets
        /// the limitation parameter back to "0" through ChangeValue.
        /// </summary>
        private void InputLevelFilterOutputManagement(IFixedChoiceData cellValue)
        {
            IParameter configOutput = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(InputConfigOutputId);
            switch (cellValue.Value)
            {
                case "0":
                    // Filter off also resets the input limitation
                    Tools.WriteConfigurationOutputValue(configOutput, 0, 3, 0);
                    Tools.WriteConfigurationOutputValue(configOutput, 4, 7, 0);
                    IParameter inputLimitation = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(InputLimitationId);
                    // Keeps the limitation parameter in line with its cleared field and with
                    // IsEnabled, which disables it while the filter is "0".
                    this.ChangeValue(inputLimitation, "0");
                    this.parameterModified(configOutput, string.Empty);
                    break;
                case "1":
                case "2":
                case "3":
                case "4":
                case "5":
                case "6":
                case "7":
                    Tools.WriteConfigurationOutputValue(configOutput, 0, 3, ushort.Parse(cellValue.Value, CultureInfo.InvariantCulture));
                    break;
                default:
                    break;
            }

            this.parameterModified(configOutput, string.Empty);
        }

        /// <summary>
        /// Writes the limitation choice into positions 4 to 7 of InputConfigOutputId; for example,
        /// "3" stores 3. Values outside "0" to "7" write nothing, but the output is still reported.
        /// </summary>
        private void InputLimitationOutputManagement(IFixedChoiceData cellValue)
        {
            IParameter configOutput = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(InputConfigOutputId);
            switch (cellValue.Value)
            {
                case "0":
                case "1":
                case "2":
                case "3":
                case "4":
                case "5":
                case "6":
                case "7":
                    Tools.WriteConfigurationOutputValue(configOutput, 4, 7, ushort.Parse(cellValue.Value, CultureInfo.InvariantCulture));
                    break;
                default:
                    break;
            }

            this.parameterModified(configOutput, string.Empty);
        }

        /// <summary>
        /// Writes and reports only when the value differs, so setting the same value again raises
        /// no notification.
        /// </summary>
        private void ChangeValue(IParameter param, string value)
        {
            if (param.Value != value)
            {
                param.Value = value;
                this.parameterModified(param, string.Empty);
            }
        }
    }
}
