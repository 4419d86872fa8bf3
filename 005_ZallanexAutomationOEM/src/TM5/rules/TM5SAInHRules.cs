using System;
using System.Collections.Generic;
using System.Linq;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Controls.Controls;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.TM5.rules
{
    /// <summary>
    /// Editor rules for one analog input expansion module with four channels. Every channel uses
    /// the same set of parameter ids, and the switches below pick the block that belongs to channel
    /// 0, 1, 2 or 3.
    /// </summary>
    [TypeGuid("{39DE9E48-E7CD-4bcb-8903-93FA40CBF173}")]
    class TM5SAInHRules : IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceParameterSetSorting, IDeviceParameterFilterStrings
    {
        #region private variable
        private IConnectorEditorFrame _connectorEditorFrame = null;
        private int _connectorId = -1;
        private Dictionary<int, long> _parameterDisplayOrder = new Dictionary<int, long>();
        #endregion

        #region implements IExpansionParameterRules
        /// <summary>
        /// Stores the frame and connector that every later lookup uses, so this must run before any
        /// other member is called. It then rebuilds all five status bitfield types so the I/O
        /// mapping matches the values already loaded.
        /// </summary>
        public void Initialize(_3S.CoDeSys.DeviceEditor.IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;

            TM5SAInHIoMapper.BitfieldTypeForStatus00(_connectorEditorFrame, _connectorId);
            TM5SAInHIoMapper.BitfieldTypeForStatus01(_connectorEditorFrame, _connectorId);
            TM5SAInHIoMapper.BitfieldTypeForStatus02(_connectorEditorFrame, _connectorId);
            TM5SAInHIoMapper.BitfieldTypeForStatus03(_connectorEditorFrame, _connectorId);
            TM5SAInHIoMapper.BitfieldTypeForStatus04(_connectorEditorFrame, _connectorId);
        }

        /// <summary>
        /// Returns whether the value is acceptable. The shared TM5 check goes first and its answer
        /// is final when it handles the id. Ids that no case lists here are accepted.
        /// </summary>
        public bool CheckRules(long id, string fieldName, object value)
        {
            bool valid;
            // common checking logic
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out valid) == true)
            {
                return valid;
            }

            // private checking logic
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            switch (param.Id)
            {
                // Plain range check against the limits the parameter declares. A value that is not
                // range cell data is rejected, and so is a value that cannot be parsed as an
                // integer.
                case 50659587L:
                case 50659590L:
                case 50659604L:
                case 50659612L:
                case 50659619L:
                case 50659622L:
                case 50659636L:
                case 50659644L:
                case 50659651L:
                case 50659654L:
                case 50659668L:
                case 50659676L:
                case 50659683L:
                case 50659686L:
                case 50659700L:
                case 50659708L:
                case 50659718L:
                    Range32CellTreeTableViewCellData v = value as Range32CellTreeTableViewCellData;
                    if (v == null)
                        return false;
                    long vValue;
                    if (!Int64.TryParse(v.Value, out vValue))
                        return false;
                    if ((vValue >= Int64.Parse(param.MinValue)) && (vValue <= Int64.Parse(param.MaxValue)))
                        return true;
                    else
                        return false;
                // The minimum of each channel is checked against that channel's current maximum
                // and its channel type parameter. The maximum is checked against the current
                // minimum.
                case 50659594L:
                    return CheckMin(value, 50659598L, 2147483724L);
                case 50659626L:
                    return CheckMin(value, 50659630L, 2147483799L);
                case 50659658L:
                    return CheckMin(value, 50659662L, 2147483874L);
                case 50659690L:
                    return CheckMin(value, 50659694L, 2147483949L);
                case 50659598L:
                    return CheckMax(value, 50659594L, param.MaxValue);
                case 50659630L:
                    return CheckMax(value, 50659626L, param.MaxValue);
                case 50659662L:
                    return CheckMax(value, 50659658L, param.MaxValue);
                case 50659694L:
                    return CheckMax(value, 50659690L, param.MaxValue);
                default:
                    break;
            }

            return true;
        }

        /// <summary>
        /// Accepts a new minimum when it lies between the lower bound set by the channel type and
        /// the current value of the maximum parameter. Channel type "0" uses the declared MinValue
        /// of the maximum parameter as the lower bound, and type "1" uses 0. For any other type the
        /// bound stays at 0. Example: with type "1" and a maximum of 1000, a minimum of -5 is
        /// rejected and 0..1000 is accepted.
        /// </summary>
        private bool CheckMin(object value, long paramMaxId, long paramChannelTypeId)
        {
            IParameterSet parameterSet = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet;
            Range32CellTreeTableViewCellData data = value as Range32CellTreeTableViewCellData;
            long userValue;
            // Text that does not parse as an integer is rejected.
            if (!long.TryParse(data.Value, out userValue))
                return false;

            IParameter maxParameter = parameterSet.GetParameter(paramMaxId);
            IParameter channelTypeParameter = parameterSet.GetParameter(paramChannelTypeId);
            long min = 0;

            switch (channelTypeParameter.Value)
            {
                case "0":
                    long.TryParse(maxParameter.MinValue, out min);
                    break;
                case "1":
                    long.TryParse("0", out min);
                    break;
            }

            if ((min <= userValue) && (userValue <= Int64.Parse(maxParameter.Value)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Accepts a new maximum when it lies between the current value of the minimum parameter
        /// and the declared MaxValue passed in. Unparsable text is rejected, as in CheckMin.
        /// </summary>
        private bool CheckMax(object value, long paramMinId, string maxValue)
        {
            Range32CellTreeTableViewCellData data = value as Range32CellTreeTableViewCellData;
            long userValue;
            if (!long.TryParse(data.Value, out userValue))
                return false;

            IParameter minParameter = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(paramMinId);

            if ((Int64.Parse(minParameter.Value) <= userValue) && (userValue <= Int64.Parse(maxValue)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Greys out a setting when the setting it depends on is off (value "0"). The shared TM5
        /// rule is asked first and its answer wins. Anything not listed stays enabled.
        /// </summary>
        public bool IsEnabled(long parameterId, string fieldName)
        {
            bool isEnabled;
            // common checking logic
            if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out isEnabled) == true)
            {
                return isEnabled;
            }

            // private checking logic
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(parameterId);
            switch (param.Id)
            {
                // channel 0, depending on filter
                case 50659587L:
                case 50659590L:
                    {
                        IParameter filterPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(2147483731L);
                        if (filterPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 0, depending on channel
                case 50659594L:
                case 50659598L:
                case 50659604L:
                case 50659612L:
                case 2147483724L:
                case 2147483725L:
                case 2147483726L:
                case 2147483731L:
                    {
                        IParameter channelPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(2147483699L);
                        if (channelPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 1, depending on filter
                case 50659619L:
                case 50659622L:
                    {
                        IParameter filterPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(2147483806L);
                        if (filterPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 1, depending on channel
                case 50659626L:
                case 50659630L:
                case 50659636L:
                case 50659644L:
                case 2147483799L:
                case 2147483800L:
                case 2147483801L:
                case 2147483806L:
                    {
                        IParameter channelPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(2147483774L);
                        if (channelPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 2, depending on filter
                case 50659651L:
                case 50659654L:
                    {
                        IParameter filterPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(2147483881L);
                        if (filterPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 2, depending on channel
                case 50659658L:
                case 50659662L:
                case 50659668L:
                case 50659676L:
                case 2147483874L:
                case 2147483875L:
                case 2147483876L:
                case 2147483881L:
                    {
                        IParameter channelPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(2147483849L);
                        if (channelPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 3, depending on filter
                case 50659683L:
                case 50659686L:
                    {
                        IParameter filterPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(2147483956L);
                        if (filterPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 3, depending on channel
                case 50659690L:
                case 50659694L:
                case 50659700L:
                case 50659708L:
                case 2147483949L:
                case 2147483950L:
                case 2147483951L:
                case 2147483956L:
                    {
                        IParameter channelPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(2147483924L);
                        if (channelPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                default:
                    break;
            }

            return true;
        }

        public event ParameterModified parameterModified;
        /// <summary>
        /// Writes the edited value and applies its side effects: configuration bits, I/O mapping
        /// entries, status bitfield types and modified notifications. The shared TM5 handler runs
        /// first and stops the work here when it handles the id.
        /// </summary>
        public void SaveValue(long parameterId, string fieldName, object value)
        {
            // common checking logic
            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified) == true)
            {
                return;
            }

            // private checking logic
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);
            switch (param.Id)
            {
                // A plain numeric value is stored as it is. The range check is left to CheckRules,
                // and a value of any other kind is ignored.
                case 50659587L:
                case 50659590L:
                case 50659594L:
                case 50659598L:
                case 50659604L:
                case 50659612L:
                case 50659619L:
                case 50659622L:
                case 50659626L:
                case 50659630L:
                case 50659636L:
                case 50659644L:
                case 50659651L:
                case 50659654L:
                case 50659658L:
                case 50659662L:
                case 50659668L:
                case 50659676L:
                case 50659683L:
                case 50659686L:
                case 50659690L:
                case 50659694L:
                case 50659700L:
                case 50659708L:
                case 50659718L:
                    Range32CellTreeTableViewCellData v = value as Range32CellTreeTableViewCellData;
                    if (v == null)
                        return;
                    param.Value = v.Value;
                    break;
                // After this choice changes, status bitfield type 00 is rebuilt. The next choice
                // rebuilds types 01 and 02. These rebuilds run even when the value is not a fixed
                // choice.
                case 2147483674L:
                    Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.IFixedChoiceData fcd = value as IFixedChoiceData;
                    if (fcd != null)
                    {
                        param.Value = fcd.Value;
                    }
                    TM5SAInHIoMapper.BitfieldTypeForStatus00(_connectorEditorFrame, _connectorId);
                    break;
                case 2147483675L:
                    IFixedChoiceData fcd1 = value as IFixedChoiceData;
                    if (fcd1 != null)
                    {
                        param.Value = fcd1.Value;
                    }
                    TM5SAInHIoMapper.BitfieldTypeForStatus01(_connectorEditorFrame, _connectorId);
                    TM5SAInHIoMapper.BitfieldTypeForStatus02(_connectorEditorFrame, _connectorId);
                    break;

                // Save ChannelType
                case 2147483724L:
                case 2147483799L:
                case 2147483874L:
                case 2147483949L:
                    {
                        SaveValueForChannelType(param, value);
                    }
                    break;

                // Save Filter
                case 2147483731L:
                case 2147483806L:
                case 2147483881L:
                case 2147483956L:
                    {
                        SaveValueForFilter(param, value);
                    }
                    break;

                // Save Channel
                case 2147483699L:
                case 2147483774L:
                case 2147483849L:
                case 2147483924L:
                    {
                        // The channel's I/O entries are changed before the status bitfield types
                        // are rebuilt, so the rebuild sees the final set of channels.
                        SaveValueForChannel(param, value);

                        TM5SAInHIoMapper.BitfieldTypeForStatus00(_connectorEditorFrame, _connectorId);
                        TM5SAInHIoMapper.BitfieldTypeForStatus01(_connectorEditorFrame, _connectorId);
                        TM5SAInHIoMapper.BitfieldTypeForStatus02(_connectorEditorFrame, _connectorId);
                        TM5SAInHIoMapper.BitfieldTypeForStatus03(_connectorEditorFrame, _connectorId);
                        TM5SAInHIoMapper.BitfieldTypeForStatus04(_connectorEditorFrame, _connectorId);
                    }
                    break;

                // Save ErrorCheck
                case 2147483725L:
                case 2147483800L:
                case 2147483875L:
                case 2147483950L:
                    {
                        SaveValueForErrorCheck(param, value);
                    }
                    break;

                // Save MinMaxValueString
                case 2147483726L:
                case 2147483801L:
                case 2147483876L:
                case 2147483951L:
                    {
                        SaveValueForMinMaxValueString(param, value);

                        // The min/max option adds or removes I/O entries, so status bitfield types
                        // 03 and 04 are rebuilt afterwards.
                        TM5SAInHIoMapper.BitfieldTypeForStatus03(_connectorEditorFrame, _connectorId);
                        TM5SAInHIoMapper.BitfieldTypeForStatus04(_connectorEditorFrame, _connectorId);
                    }
                    break;
                default:
                    break;
            }
        }

        #region split configurations as methods.
        /// <summary>
        /// Turns a channel on or off. Turning it off removes its three I/O entries and writes the
        /// disable pattern into the channel's configuration word: bit 7 set and bits 0..6 cleared.
        /// It then resets every dependent setting to its default and clears the channel's bit in both
        /// shared words. Turning it on maps only the value entry. The two min/max entries are added
        /// later by SaveValueForMinMaxValueString. An id outside the four cases leaves p_tbm null.
        /// </summary>
        private void SaveValueForChannel(IParameter param, object value)
        {
            Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.IFixedChoiceData fcd = value as IFixedChoiceData;
            IParameter p_tbm = null;
            long p_filterValue1ID = 0, p_filterValue2ID = 0, p_filterID = 0, p_minID = 0, p_maxID = 0, p_limit1ID = 0, p_limit2ID = 0;
            long p_typeID = 0, p_errorCheckID = 0, p_minMaxStrID = 0;
            long p_ioValueID = 0, p_minEn = 0, p_minDis = 0;
            ushort p_bitNum = 0;

            switch (param.Id)
            {
                case 2147483699L:
                    p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659585L);
                    p_filterValue1ID = 50659587L;
                    p_filterValue2ID = 50659590L;
                    p_filterID = 2147483731L;
                    p_minID = 50659594L;
                    p_maxID = 50659598L;
                    p_limit1ID = 50659604L;
                    p_limit2ID = 50659612L;
                    p_typeID = 2147483724L;
                    p_errorCheckID = 2147483725L;
                    p_minMaxStrID = 2147483726L;
                    p_ioValueID = 50331648L;
                    p_minEn = 50332178L;
                    p_minDis = 50332182L;
                    p_bitNum = 4;
                    break;

                case 2147483774L:
                    p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659617L);
                    p_filterValue1ID = 50659619L;
                    p_filterValue2ID = 50659622L;
                    p_filterID = 2147483806L;
                    p_minID = 50659626L;
                    p_maxID = 50659630L;
                    p_limit1ID = 50659636L;
                    p_limit2ID = 50659644L;
                    p_typeID = 2147483799L;
                    p_errorCheckID = 2147483800L;
                    p_minMaxStrID = 2147483801L;
                    p_ioValueID = 50331652L;
                    p_minEn = 50332210L;
                    p_minDis = 50332214L;
                    p_bitNum = 5;
                    break;

                case 2147483849L:
                    p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659649L);
                    p_filterValue1ID = 50659651L;
                    p_filterValue2ID = 50659654L;
                    p_filterID = 2147483881L;
                    p_minID = 50659658L;
                    p_maxID = 50659662L;
                    p_limit1ID = 50659668L;
                    p_limit2ID = 50659676L;
                    p_typeID = 2147483874L;
                    p_errorCheckID = 2147483875L;
                    p_minMaxStrID = 2147483876L;
                    p_ioValueID = 50331656L;
                    p_minEn = 50332242L;
                    p_minDis = 50332246L;
                    p_bitNum = 6;
                    break;

                case 2147483924L:
                    p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659681L);
                    p_filterValue1ID = 50659683L;
                    p_filterValue2ID = 50659686L;
                    p_filterID = 2147483956L;
                    p_minID = 50659690L;
                    p_maxID = 50659694L;
                    p_limit1ID = 50659700L;
                    p_limit2ID = 50659708L;
                    p_typeID = 2147483949L;
                    p_errorCheckID = 2147483950L;
                    p_minMaxStrID = 2147483951L;
                    p_ioValueID = 50331660L;
                    p_minEn = 50332274L;
                    p_minDis = 50332278L;
                    p_bitNum = 7;
                    break;
            }

            if (fcd != null)
            {
                param.Value = fcd.Value;

                if (fcd.Value == "0")  // Disable
                {
                    // Remove channel from IoMapping
                    Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, p_ioValueID);
                    Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, p_minEn);
                    Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, p_minDis);

                    // set disable
                    Tools.WriteConfigurationOutputValue(p_tbm, 7, 7, type: 1);
                    Tools.WriteConfigurationOutputValue(p_tbm, 0, 6, type: 0);

                    // reset the channel settings to their defaults
                    long[] resetIds = new long[] { p_filterValue1ID, p_filterValue2ID, p_filterID, p_minID, p_maxID, p_limit1ID, p_limit2ID, p_typeID, p_errorCheckID, p_minMaxStrID };
                    foreach (long resetId in resetIds)
                    {
                        IParameter resetParam = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(resetId);
                        // ChangeValue raises a notification only for values that actually change,
                        // so settings already at their default stay quiet.
                        ChangeValue(resetParam, resetParam.DefaultValue);
                    }

                    IParameter p_tb3 = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659461L);
                    // Bits 4..7 of both shared words hold one min/max flag per channel (channel n
                    // uses bit n+4). Only the flag of the channel being turned off is cleared.
                    Tools.WriteConfigurationOutputValue(p_tb3, p_bitNum, p_bitNum, 0);
                    IParameter p_tb10 = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659463L);
                    Tools.WriteConfigurationOutputValue(p_tb10, p_bitNum, p_bitNum, 0);

                    parameterModified.Invoke(p_tb3, "");
                    parameterModified.Invoke(p_tb10, "");
                }
                else
                {
                    // Add channel to IoMapping
                    Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, p_ioValueID);

                    // enable parameter
                    Tools.WriteConfigurationOutputValue(p_tbm, 7, 7, type: 0);
                }
            }

            // Raised even when the value is not a fixed choice, so the configuration word is
            // refreshed in either case.
            parameterModified.Invoke(p_tbm, "");
        }

        /// <summary>
        /// Filter on sets bit 4 of the channel's configuration word. Filter off clears the bit and
        /// resets both filter values to their defaults. When the value is not a fixed choice, p_tbm
        /// stays null and only the notification runs.
        /// </summary>
        private void SaveValueForFilter(IParameter param, object value)
        {
            Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.IFixedChoiceData fcd = value as IFixedChoiceData;
            IParameter p_tbm = null;
            long channelSVId = 0, channelSAId = 0;

            if (fcd != null)
            {
                param.Value = fcd.Value;
                // Convert value for bit mask
                switch (param.Id)
                {
                    case 2147483731L:
                        p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659585L);
                        channelSVId = 50659587L;
                        channelSAId = 50659590L;
                        break;
                    case 2147483806L:
                        p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659617L);
                        channelSVId = 50659619L;
                        channelSAId = 50659622L;
                        break;
                    case 2147483881L:
                        p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659649L);
                        channelSVId = 50659651L;
                        channelSAId = 50659654L;
                        break;
                    case 2147483956L:
                        p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659681L);
                        channelSVId = 50659683L;
                        channelSAId = 50659686L;
                        break;
                }

                if (fcd.Value == "0")
                {
                    Tools.WriteConfigurationOutputValue(p_tbm, 4, 4, type: 0);

                    IParameter ffp = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(channelSVId);
                    ChangeValue(ffp, ffp.DefaultValue);
                    IParameter svfPam = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(channelSAId);
                    ChangeValue(svfPam, svfPam.DefaultValue);
                }
                else
                {
                    Tools.WriteConfigurationOutputValue(p_tbm, 4, 4, type: 1);
                }
            }
            parameterModified.Invoke(p_tbm, "");
        }

        /// <summary>
        /// Writes the channel type into bits 0..1 of the configuration word. Type "0" gives 0 and
        /// every other type gives 3. For types "0" and "1" the maximum is set back to its declared
        /// MaxValue. The minimum becomes 0 for type "1" and its default for type "0". Unlike the
        /// other savers, this one assumes the value is a fixed choice.
        /// </summary>
        private void SaveValueForChannelType(IParameter param, object value)
        {
            Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.IFixedChoiceData fcd = value as IFixedChoiceData;
            IParameterSet parameterSet = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet;
            ushort value0Or3 = 0;

            param.Value = fcd.Value;
            // Convert value for bit mask
            if (fcd.Value == "0")
            {
                value0Or3 = 0;
            }
            else
            {
                value0Or3 = 3;
            }
            IParameter p5 = null;
            switch (param.Id)
            {
                case 2147483724L:
                    p5 = parameterSet.GetParameter(50659585L);
                    break;
                case 2147483799L:
                    p5 = parameterSet.GetParameter(50659617L);
                    break;
                case 2147483874L:
                    p5 = parameterSet.GetParameter(50659649L);
                    break;
                case 2147483949L:
                    p5 = parameterSet.GetParameter(50659681L);
                    break;
            }
            Tools.WriteConfigurationOutputValue(p5, 0, 1, value0Or3);

            if ((fcd.Value == "1") ||
                  (fcd.Value == "0"))
            {
                IParameter maxValue = null;
                IParameter min = null;

                switch (param.Id)
                {
                    case 2147483724L:
                        min = parameterSet.GetParameter(50659594L);
                        maxValue = parameterSet.GetParameter(50659598L);
                        break;
                    case 2147483799L:
                        min = parameterSet.GetParameter(50659626L);
                        maxValue = parameterSet.GetParameter(50659630L);
                        break;
                    case 2147483874L:
                        min = parameterSet.GetParameter(50659658L);
                        maxValue = parameterSet.GetParameter(50659662L);
                        break;
                    case 2147483949L:
                        min = parameterSet.GetParameter(50659690L);
                        maxValue = parameterSet.GetParameter(50659694L);
                        break;
                }

                // Set directly, without ChangeValue, and so always notified by the explicit call
                // below.
                maxValue.Value = maxValue.MaxValue;
                if (fcd.Value == "1")
                {
                    ChangeValue(min, "0");
                }
                else if (fcd.Value == "0")
                {
                    ChangeValue(min, min.DefaultValue);
                }

                parameterModified.Invoke(min, "");
                parameterModified.Invoke(maxValue, "");
            }

            parameterModified.Invoke(p5, "");
        }

        /// <summary>
        /// Bit 5 of the configuration word is set for every option except "0". The option also
        /// selects the channel's bit in the two shared words: "1" sets the bit in the second word,
        /// "2" sets it in the first, and "3" sets it in both. Example: channel 2 uses bit 6. "0"
        /// clears the bit in both words and removes the min/max I/O entries. Options "1".."3" add
        /// those entries, and "1" or "2" clears the bit in the other word.
        /// </summary>
        private void SaveValueForMinMaxValueString(IParameter param, object value)
        {
            Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.IFixedChoiceData fcd = value as IFixedChoiceData;
            ushort value0_3Ed1 = 0;
            IParameter channelTM = null;
            ushort channelNum = 0;
            long p_minEn = 0, p_minDis = 0;

            if (fcd != null)
            {
                param.Value = fcd.Value;
                if (fcd.Value == "0")
                {
                    value0_3Ed1 = 0;
                }
                else
                {
                    value0_3Ed1 = 1;
                }

                switch (param.Id)
                {
                    case 2147483726L:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659585L);
                        // Bit positions 4..7 map to channels 0..3, the same bit cleared when this
                        // channel is turned off.
                        channelNum = 4;
                        p_minEn = 50332178L;
                        p_minDis = 50332182L;
                        break;
                    case 2147483801L:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659617L);
                        channelNum = 5;
                        p_minEn = 50332210L;
                        p_minDis = 50332214L;
                        break;
                    case 2147483876L:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659649L);
                        channelNum = 6;
                        p_minEn = 50332242L;
                        p_minDis = 50332246L;
                        break;
                    case 2147483951L:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659681L);
                        channelNum = 7;
                        p_minEn = 50332274L;
                        p_minDis = 50332278L;
                        break;
                }
                Tools.WriteConfigurationOutputValue(channelTM, 5, 5, value0_3Ed1);

                IParameter p_tb3 = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659461L);
                IParameter p_tb10 = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659463L);
                switch (fcd.Value)
                {
                    case "0":
                        Tools.WriteConfigurationOutputValue(p_tb3, channelNum, channelNum, type: 0);
                        Tools.WriteConfigurationOutputValue(p_tb10, channelNum, channelNum, type: 0);
                        Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, p_minEn);
                        Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, p_minDis);
                        break;
                    case "2":
                        Tools.WriteConfigurationOutputValue(p_tb3, channelNum, channelNum, type: 1);
                        Tools.WriteConfigurationOutputValue(p_tb10, channelNum, channelNum, type: 0);
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, p_minEn);
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, p_minDis);
                        break;
                    case "1":
                        Tools.WriteConfigurationOutputValue(p_tb10, channelNum, channelNum, type: 1);
                        Tools.WriteConfigurationOutputValue(p_tb3, channelNum, channelNum, type: 0);
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, p_minEn);
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, p_minDis);
                        break;
                    case "3":
                        Tools.WriteConfigurationOutputValue(p_tb3, channelNum, channelNum, type: 1);
                        Tools.WriteConfigurationOutputValue(p_tb10, channelNum, channelNum, type: 1);
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, p_minEn);
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, p_minDis);
                        break;
                    default:
                        break;
                }

                parameterModified.Invoke(channelTM, "");
                parameterModified.Invoke(p_tb3, "");
                parameterModified.Invoke(p_tb10, "");
            }
        }

        /// <summary>
        /// Error check "0" sets bit 6 of the configuration word and any other choice clears it, so
        /// the bit is the inverse of the choice.
        /// </summary>
        private void SaveValueForErrorCheck(IParameter param, object value)
        {
            Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.IFixedChoiceData fcd = value as IFixedChoiceData;
            IParameter channelTM = null;
            ushort p_type = 0;

            if (fcd != null)
            {
                param.Value = fcd.Value;
                if (fcd.Value == "0")
                {
                    p_type = 1;
                }
                else
                {
                    p_type = 0;
                }
                switch (param.Id)
                {
                    case 2147483725L:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659585L);
                        break;
                    case 2147483800L:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659617L);
                        break;
                    case 2147483875L:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659649L);
                        break;
                    case 2147483950L:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(50659681L);
                        break;
                }
                Tools.WriteConfigurationOutputValue(channelTM, 6, 6, type: p_type);

                parameterModified.Invoke(channelTM, "");
            }
        }

        /// <summary>
        /// Assigns and notifies only on a real change, which avoids repeated refreshes when
        /// defaults are reset.
        /// </summary>
        private void ChangeValue(IParameter param, string value)
        {
            if (param.Value != value)
            {
                param.Value = value;
                parameterModified.Invoke(param, "");
            }
        }
        #endregion
        public Dictionary<int, long> ParameterDisplayOrder
        {
            get { return _parameterDisplayOrder; }
        }

        /// <summary>
        /// Fills the display order once. Keys are consecutive from 0, which FilterParameters
        /// depends on when it reads them back by index. Order: general settings, then each channel
        /// with its enable first and its filter values last, then the raw configuration words.
        /// </summary>
        private void InitializeDictionary()
        {
            if (ParameterDisplayOrder.Count == 0)
            {
                var i = 0;

                ParameterDisplayOrder.Add(i++, 33554522L);
                ParameterDisplayOrder.Add(i++, 50266113L);
                ParameterDisplayOrder.Add(i++, 50659718L);
                ParameterDisplayOrder.Add(i++, 2147483674L);
                ParameterDisplayOrder.Add(i++, 2147483675L);
                ParameterDisplayOrder.Add(i++, 2415919104L);
                ParameterDisplayOrder.Add(i++, 2415919105L);
                ParameterDisplayOrder.Add(i++, 2415919106L);

                // channel 0
                ParameterDisplayOrder.Add(i++, 2147483699L);
                ParameterDisplayOrder.Add(i++, 50659594L);
                ParameterDisplayOrder.Add(i++, 50659598L);
                ParameterDisplayOrder.Add(i++, 50659604L);
                ParameterDisplayOrder.Add(i++, 50659612L);
                ParameterDisplayOrder.Add(i++, 2147483724L);
                ParameterDisplayOrder.Add(i++, 2147483725L);
                ParameterDisplayOrder.Add(i++, 2147483726L);
                ParameterDisplayOrder.Add(i++, 2147483731L);
                ParameterDisplayOrder.Add(i++, 50659587L);
                ParameterDisplayOrder.Add(i++, 50659590L);

                // channel 1
                ParameterDisplayOrder.Add(i++, 2147483774L);
                ParameterDisplayOrder.Add(i++, 50659626L);
                ParameterDisplayOrder.Add(i++, 50659630L);
                ParameterDisplayOrder.Add(i++, 50659636L);
                ParameterDisplayOrder.Add(i++, 50659644L);
                ParameterDisplayOrder.Add(i++, 2147483799L);
                ParameterDisplayOrder.Add(i++, 2147483800L);
                ParameterDisplayOrder.Add(i++, 2147483801L);
                ParameterDisplayOrder.Add(i++, 2147483806L);
                ParameterDisplayOrder.Add(i++, 50659619L);
                ParameterDisplayOrder.Add(i++, 50659622L);

                // channel 2
                ParameterDisplayOrder.Add(i++, 2147483849L);
                ParameterDisplayOrder.Add(i++, 50659658L);
                ParameterDisplayOrder.Add(i++, 50659662L);
                ParameterDisplayOrder.Add(i++, 50659668L);
                ParameterDisplayOrder.Add(i++, 50659676L);
                ParameterDisplayOrder.Add(i++, 2147483874L);
                ParameterDisplayOrder.Add(i++, 2147483875L);
                ParameterDisplayOrder.Add(i++, 2147483876L);
                ParameterDisplayOrder.Add(i++, 2147483881L);
                ParameterDisplayOrder.Add(i++, 50659651L);
                ParameterDisplayOrder.Add(i++, 50659654L);

                // channel 3
                ParameterDisplayOrder.Add(i++, 2147483924L);
                ParameterDisplayOrder.Add(i++, 50659690L);
                ParameterDisplayOrder.Add(i++, 50659694L);
                ParameterDisplayOrder.Add(i++, 50659700L);
                ParameterDisplayOrder.Add(i++, 50659708L);
                ParameterDisplayOrder.Add(i++, 2147483949L);
                ParameterDisplayOrder.Add(i++, 2147483950L);
                ParameterDisplayOrder.Add(i++, 2147483951L);
                ParameterDisplayOrder.Add(i++, 2147483956L);
                ParameterDisplayOrder.Add(i++, 50659683L);
                ParameterDisplayOrder.Add(i++, 50659686L);

                ParameterDisplayOrder.Add(i++, 33554436L);
                ParameterDisplayOrder.Add(i++, 33554437L);
                ParameterDisplayOrder.Add(i++, 33554438L);
                ParameterDisplayOrder.Add(i++, 50659585L);
                ParameterDisplayOrder.Add(i++, 50659617L);
                ParameterDisplayOrder.Add(i++, 50659649L);
                ParameterDisplayOrder.Add(i++, 50659681L);
                ParameterDisplayOrder.Add(i++, 50659461L);
                ParameterDisplayOrder.Add(i++, 50659463L);
            }
        }

        /// <summary>
        /// Replaces the negative lower bound in a range type text with 0. Example: "INT(-100..100)"
        /// becomes "INT(0..100)". It does nothing without "(-" or "..". Replace changes every
        /// occurrence of the found text, not only the bound.
        /// </summary>
        private void ReplaceMinValue(ref string type)
        {
            int maxIndex = type.IndexOf("..");
            int minIndex = type.IndexOf("(-");
            // Moves past "(" so the "-" sign becomes part of the text that is replaced. When "(-"
            // is missing, IndexOf returns -1, the index becomes 0, and the check below fails.
            minIndex++;
            if ((minIndex > 0) && (maxIndex != -1))
            {
                string min = type.Substring(minIndex, maxIndex - minIndex);
                type = type.Replace(min, "0");
            }
        }

        /// <summary>
        /// Returns only the parameters in display order. Parameters that are not in the order are
        /// hidden, and ids that are missing from the set are skipped.
        /// </summary>
        public List<IParameter> FilterParameters(IParameterSet parameterSet)
        {
            List<IParameter> parameters = new List<IParameter>();

            InitializeDictionary();
            for (int i = 0; i < ParameterDisplayOrder.Count; i++)
            {
                IParameter p = parameterSet.GetParameter(ParameterDisplayOrder[i]);
                if (p != null)
                    parameters.Add(p);
            }
            return parameters;
        }

        /// <summary>
        /// For channel type "1" the minimum and maximum are shown with a lower bound of 0, which
        /// matches the 0 bound CheckMin uses for that type.
        /// </summary>
        public string FilterTypeString(long parameterId, string fieldName, string type)
        {
            switch (parameterId)
            {
                case 50659594L:
                case 50659598L:
                    {
                        var tm = _connectorEditorFrame.GetConnector(_connectorId, false);
                        var p = tm.HostParameterSet.GetParameter(2147483724L);
                        if (p.Value == "1")
                        {
                            ReplaceMinValue(ref type);
                        }
                    }
                    break;
                case 50659626L:
                case 50659630L:
                    {
                        var tm = _connectorEditorFrame.GetConnector(_connectorId, false);
                        var p = tm.HostParameterSet.GetParameter(2147483799L);
                        if (p.Value == "1")
                        {
                            ReplaceMinValue(ref type);
                        }
                    }
                    break;
                case 50659658L:
                case 50659662L:
                    {
                        var tm = _connectorEditorFrame.GetConnector(_connectorId, false);
                        var p = tm.HostParameterSet.GetParameter(2147483874L);
                        if (p.Value == "1")
                        {
                            ReplaceMinValue(ref type);
                        }
                    }
                    break;
                case 50659690L:
                case 50659694L:
                    {
                        var tm = _connectorEditorFrame.GetConnector(_connectorId, false);
                        var p = tm.HostParameterSet.GetParameter(2147483949L);
                        if (p.Value == "1")
                        {
                            ReplaceMinValue(ref type);
                        }
                    }
                    break;
            }

            return type;
        }
        #endregion
    }
}
