/*
 * Applies editor rules to the parameters of a four-channel expansion on one connector: whether a
 * value is accepted, whether a field is editable, how a saved choice is written, and in which
 * order parameters are listed. CheckRules, IsEnabled and SaveValue first hand the call to
 * TM5Helper and use their own per-parameter switch only when the helper returns false. Saves turn
 * choices into bits of four per-channel configuration words and two shared words, add or remove
 * I/O mapping entries, refresh status bitfields through TM5SAInHIoMapper and raise
 * parameterModified. Initialize must run before the checks and saves, since it stores the
 * connector frame and id they use.
 */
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
    /// Serves value checks, enablement, saves, parameter ordering and type-string filtering for one
    /// connector, whose frame and id Initialize stores in the fields below.
    /// </summary>
    [TypeGuid("{39DE9E48-E7CD-4bcb-8903-93FA40CBF173}")]
    class TM5SAInHRules : IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceParameterSetSorting, IDeviceParameterFilterStrings
    {
        #region private variable
        /// <summary>
        /// Editor frame of the connector being edited. It stays null until Initialize, and every
        /// path below that looks up the connector goes through it, so reaching those paths first
        /// throws.
        /// </summary>
        private IConnectorEditorFrame _connectorEditorFrame = null;
        /// <summary>
        /// Connector id passed to each GetConnector call and to the TM5Helper and TM5SAInHIoMapper
        /// routines; -1 until Initialize sets it.
        /// </summary>
        private int _connectorId = -1;
        /// <summary>
        /// Maps display position (0, 1, 2, ...) to parameter id. Empty until InitializeDictionary
        /// fills it on the first FilterParameters call; it is never cleared, so later calls reuse
        /// it.
        /// </summary>
        private Dictionary<int, long> _parameterDisplayOrder = new Dictionary<int, long>();
        #endregion

        #region implements IExpansionParameterRules
        /// <summary>
        /// Stores the frame and connector id, then runs the five status bitfield routines for the
        /// current parameter values. The assignments come first because the routines receive these
        /// fields. SaveValue reruns all five after a channel switch and subsets of them after the
        /// status and min/max option saves.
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
        /// Returns whether value may be stored for parameter id; fieldName is not read. A verdict
        /// from TM5Helper wins; otherwise the switch below applies, and ids it does not list are
        /// accepted. Example: a parameter declaring MinValue -100 and MaxValue 100 in the range
        /// group accepts text "100" and rejects "101".
        /// </summary>
        public bool CheckRules(long id, string fieldName, object value)
        {
            // Filled by TM5Helper.CheckRules and meaningful only when that call returns true.
            bool valid;
            // common checking logic
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out valid) == true)
            {
                // Ids the helper settles never reach the per-parameter rules below.
                return valid;
            }

            // private checking logic
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            // The switch uses the id of the looked-up parameter, so a null result from
            // GetParameter throws here before any case is tried.
            switch (param.Id)
            {
                // Plain range check against the limits the parameter declares. A value that is not
                // range cell data is rejected, and so is a value that cannot be parsed as an
                // integer.
                case TM5SAInHConstants.FilterOrder00Id:
                case TM5SAInHConstants.FilterConstant00Id:
                case TM5SAInHConstants.Gain00Id:
                case TM5SAInHConstants.Offset00Id:
                case TM5SAInHConstants.FilterOrder01Id:
                case TM5SAInHConstants.FilterConstant01Id:
                case TM5SAInHConstants.Gain01Id:
                case TM5SAInHConstants.Offset01Id:
                case TM5SAInHConstants.FilterOrder02Id:
                case TM5SAInHConstants.FilterConstant02Id:
                case TM5SAInHConstants.Gain02Id:
                case TM5SAInHConstants.Offset02Id:
                case TM5SAInHConstants.FilterOrder03Id:
                case TM5SAInHConstants.FilterConstant03Id:
                case TM5SAInHConstants.Gain03Id:
                case TM5SAInHConstants.Offset03Id:
                case TM5SAInHConstants.SampleTimeId:
                    Range32CellTreeTableViewCellData v = value as Range32CellTreeTableViewCellData;
                    if (v == null)
                        return false;
                    long vValue;
                    // TryParse also fails on empty text and on numbers beyond the Int64 range, so
                    // those are rejected rather than clamped.
                    if (!Int64.TryParse(v.Value, out vValue))
                        return false;
                    // Both bounds are inclusive and are parsed from the parameter's declared
                    // limits on each call; Int64.Parse throws FormatException if a declared limit
                    // is not integer text. Example: limits 0 and 4 accept 0 and 4 and reject -1
                    // and 5.
                    if ((vValue >= Int64.Parse(param.MinValue)) && (vValue <= Int64.Parse(param.MaxValue)))
                        return true;
                    else
                        return false;
                // A channel's minimum is checked against its own channel type and the current
                // value of its maximum, which CheckMin looks up by the ids passed here.
                case TM5SAInHConstants.MinValue00Id:
                    return CheckMin(value, TM5SAInHConstants.MaxValue00Id, TM5SAInHConstants.ChannelType00Id);
                case TM5SAInHConstants.MinValue01Id:
                    return CheckMin(value, TM5SAInHConstants.MaxValue01Id, TM5SAInHConstants.ChannelType01Id);
                case TM5SAInHConstants.MinValue02Id:
                    return CheckMin(value, TM5SAInHConstants.MaxValue02Id, TM5SAInHConstants.ChannelType02Id);
                case TM5SAInHConstants.MinValue03Id:
                    return CheckMin(value, TM5SAInHConstants.MaxValue03Id, TM5SAInHConstants.ChannelType03Id);
                // A maximum is checked against the current minimum and the declared MaxValue of
                // the parameter being edited.
                case TM5SAInHConstants.MaxValue00Id:
                    return CheckMax(value, TM5SAInHConstants.MinValue00Id, param.MaxValue);
                case TM5SAInHConstants.MaxValue01Id:
                    return CheckMax(value, TM5SAInHConstants.MinValue01Id, param.MaxValue);
                case TM5SAInHConstants.MaxValue02Id:
                    return CheckMax(value, TM5SAInHConstants.MinValue02Id, param.MaxValue);
                case TM5SAInHConstants.MaxValue03Id:
                    return CheckMax(value, TM5SAInHConstants.MinValue03Id, param.MaxValue);
                default:
                    break;
            }

            // Ids in no case above, and not settled by TM5Helper, are accepted as they are.
            return true;
        }

        /// <summary>
        /// The lower bound depends on the channel type parameter: type "0" uses the declared
        /// MinValue of the maximum parameter, type "1" uses 0, and any other type keeps the initial
        /// 0. The upper bound is the maximum's current value, so min may equal max. A value that is
        /// not range cell data leaves data null and the parse below throws. Example: type "1" with
        /// max "1000" rejects "-5" and accepts "0" and "1000".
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
            // Starting value that also stands for any channel type other than "0" or "1".
            long min = 0;

            switch (channelTypeParameter.Value)
            {
                case "0":
                    // If the declared MinValue is not integer text, TryParse leaves min at 0.
                    long.TryParse(maxParameter.MinValue, out min);
                    break;
                case "1":
                    // Always yields 0, the same floor that SaveValueForChannelType writes into the
                    // minimum when the type becomes "1" and that FilterTypeString shows in the
                    // type string.
                    long.TryParse("0", out min);
                    break;
            }

            // Inclusive at both ends; Int64.Parse throws if the maximum's current value is not
            // integer text.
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
            // A value that is not range cell data leaves data null, so the parse on the next lines
            // throws instead of returning false.
            Range32CellTreeTableViewCellData data = value as Range32CellTreeTableViewCellData;
            long userValue;
            if (!long.TryParse(data.Value, out userValue))
                return false;

            // Reads the minimum's current value, not its declared limit. Example: current min
            // "200" and declared max "1000" accept "200" and "1000" and reject "199".
            IParameter minParameter = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(paramMinId);

            // Int64.Parse throws if either the current minimum or maxValue is not integer text.
            if ((Int64.Parse(minParameter.Value) <= userValue) && (userValue <= Int64.Parse(maxValue)))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns whether a field is editable; fieldName is not read. TM5Helper is asked first.
        /// Otherwise each channel's filter order and filter constant are disabled while that
        /// channel's filter is "0", and the channel's other settings, the filter selector included,
        /// are disabled while its on/off parameter is "0". Unlisted ids stay enabled.
        /// </summary>
        public bool IsEnabled(long parameterId, string fieldName)
        {
            // Set by TM5Helper.IsEnabled and used only when that call returns true.
            bool isEnabled;
            // common checking logic
            if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out isEnabled) == true)
            {
                return isEnabled;
            }

            // private checking logic
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(parameterId);
            // As in CheckRules, a null lookup result throws here.
            switch (param.Id)
            {
                // channel 0, depending on filter
                case TM5SAInHConstants.FilterOrder00Id:
                case TM5SAInHConstants.FilterConstant00Id:
                    {
                        // Read paths in this class pass false to GetConnector, while SaveValue and
                        // its helpers pass true. Equals on a null Value would throw.
                        IParameter filterPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(TM5SAInHConstants.Filter00Id);
                        if (filterPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 0, depending on channel
                case TM5SAInHConstants.MinValue00Id:
                case TM5SAInHConstants.MaxValue00Id:
                case TM5SAInHConstants.Gain00Id:
                case TM5SAInHConstants.Offset00Id:
                case TM5SAInHConstants.ChannelType00Id:
                case TM5SAInHConstants.ErrorCheck00Id:
                case TM5SAInHConstants.MinMaxValueString00Id:
                case TM5SAInHConstants.Filter00Id:
                    {
                        // The filter order and constant cases above check only the filter
                        // selector, not this on/off value; switching a channel off resets the
                        // selector to its default through SaveValueForChannel.
                        IParameter channelPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(TM5SAInHConstants.Channel00OnOffId);
                        if (channelPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 1, depending on filter
                case TM5SAInHConstants.FilterOrder01Id:
                case TM5SAInHConstants.FilterConstant01Id:
                    {
                        IParameter filterPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(TM5SAInHConstants.Filter01Id);
                        if (filterPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 1, depending on channel
                case TM5SAInHConstants.MinValue01Id:
                case TM5SAInHConstants.MaxValue01Id:
                case TM5SAInHConstants.Gain01Id:
                case TM5SAInHConstants.Offset01Id:
                case TM5SAInHConstants.ChannelType01Id:
                case TM5SAInHConstants.ErrorCheck01Id:
                case TM5SAInHConstants.MinMaxValueString01Id:
                case TM5SAInHConstants.Filter01Id:
                    {
                        IParameter channelPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(TM5SAInHConstants.Channel01OnOffId);
                        if (channelPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 2, depending on filter
                case TM5SAInHConstants.FilterOrder02Id:
                case TM5SAInHConstants.FilterConstant02Id:
                    {
                        IParameter filterPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(TM5SAInHConstants.Filter02Id);
                        if (filterPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 2, depending on channel
                case TM5SAInHConstants.MinValue02Id:
                case TM5SAInHConstants.MaxValue02Id:
                case TM5SAInHConstants.Gain02Id:
                case TM5SAInHConstants.Offset02Id:
                case TM5SAInHConstants.ChannelType02Id:
                case TM5SAInHConstants.ErrorCheck02Id:
                case TM5SAInHConstants.MinMaxValueString02Id:
                case TM5SAInHConstants.Filter02Id:
                    {
                        IParameter channelPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(TM5SAInHConstants.Channel02OnOffId);
                        if (channelPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 3, depending on filter
                case TM5SAInHConstants.FilterOrder03Id:
                case TM5SAInHConstants.FilterConstant03Id:
                    {
                        IParameter filterPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(TM5SAInHConstants.Filter03Id);
                        if (filterPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                // channel 3, depending on channel
                case TM5SAInHConstants.MinValue03Id:
                case TM5SAInHConstants.MaxValue03Id:
                case TM5SAInHConstants.Gain03Id:
                case TM5SAInHConstants.Offset03Id:
                case TM5SAInHConstants.ChannelType03Id:
                case TM5SAInHConstants.ErrorCheck03Id:
                case TM5SAInHConstants.MinMaxValueString03Id:
                case TM5SAInHConstants.Filter03Id:
                    {
                        IParameter channelPam = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(TM5SAInHConstants.Channel03OnOffId);
                        if (channelPam.Value.Equals("0"))
                            return false;
                    }
                    break;
                default:
                    break;
            }

            // Reached for unlisted ids and for listed ones whose controlling value is not "0".
            return true;
        }

        /// <summary>
        /// Raised with each parameter this class changes. The save paths call Invoke on it
        /// directly, so a handler must be attached before SaveValue runs, or the first notification
        /// throws NullReferenceException.
        /// </summary>
        public event ParameterModified parameterModified;
        /// <summary>
        /// Stores a value edited in the grid. TM5Helper.SaveValue is tried first and receives the
        /// event; otherwise the switch writes the value and updates the configuration words, I/O
        /// mapping and status bitfields tied to it. No range check is made here; the limits live in
        /// CheckRules.
        /// </summary>
        public void SaveValue(long parameterId, string fieldName, object value)
        {
            // common checking logic
            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified) == true)
            {
                // When the helper handles the id, none of the configuration, mapping or status
                // updates below run.
                return;
            }

            // private checking logic
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);
            switch (param.Id)
            {
                case TM5SAInHConstants.FilterOrder00Id:
                case TM5SAInHConstants.FilterConstant00Id:
                case TM5SAInHConstants.MinValue00Id:
                case TM5SAInHConstants.MaxValue00Id:
                case TM5SAInHConstants.Gain00Id:
                case TM5SAInHConstants.Offset00Id:
                case TM5SAInHConstants.FilterOrder01Id:
                case TM5SAInHConstants.FilterConstant01Id:
                case TM5SAInHConstants.MinValue01Id:
                case TM5SAInHConstants.MaxValue01Id:
                case TM5SAInHConstants.Gain01Id:
                case TM5SAInHConstants.Offset01Id:
                case TM5SAInHConstants.FilterOrder02Id:
                case TM5SAInHConstants.FilterConstant02Id:
                case TM5SAInHConstants.MinValue02Id:
                case TM5SAInHConstants.MaxValue02Id:
                case TM5SAInHConstants.Gain02Id:
                case TM5SAInHConstants.Offset02Id:
                case TM5SAInHConstants.FilterOrder03Id:
                case TM5SAInHConstants.FilterConstant03Id:
                case TM5SAInHConstants.MinValue03Id:
                case TM5SAInHConstants.MaxValue03Id:
                case TM5SAInHConstants.Gain03Id:
                case TM5SAInHConstants.Offset03Id:
                case TM5SAInHConstants.SampleTimeId:
                    // Range values are stored as the text the cell holds; anything that is not
                    // range cell data is ignored. These cases raise no parameterModified for the
                    // saved parameter here.
                    Range32CellTreeTableViewCellData v = value as Range32CellTreeTableViewCellData;
                    if (v == null)
                        return;
                    param.Value = v.Value;
                    break;
                // The status choice is stored when a choice is given, but the first status
                // bitfield is rebuilt in either case.
                case TM5SAInHConstants.StatusInformationId:
                    Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.IFixedChoiceData fcd = value as IFixedChoiceData;
                    if (fcd != null)
                    {
                        param.Value = fcd.Value;
                    }
                    TM5SAInHIoMapper.BitfieldTypeForStatus00(_connectorEditorFrame, _connectorId);
                    break;
                // The extended status choice is followed by a rebuild of the second and third
                // status bitfields, even if value is not a choice.
                case TM5SAInHConstants.ExtStatusInformationId:
                    IFixedChoiceData fcd1 = value as IFixedChoiceData;
                    if (fcd1 != null)
                    {
                        param.Value = fcd1.Value;
                    }
                    TM5SAInHIoMapper.BitfieldTypeForStatus01(_connectorEditorFrame, _connectorId);
                    TM5SAInHIoMapper.BitfieldTypeForStatus02(_connectorEditorFrame, _connectorId);
                    break;

                // Save ChannelType
                case TM5SAInHConstants.ChannelType00Id:
                case TM5SAInHConstants.ChannelType01Id:
                case TM5SAInHConstants.ChannelType02Id:
                case TM5SAInHConstants.ChannelType03Id:
                    {
                        SaveValueForChannelType(param, value);
                    }
                    break;

                // Save Filter
                case TM5SAInHConstants.Filter00Id:
                case TM5SAInHConstants.Filter01Id:
                case TM5SAInHConstants.Filter02Id:
                case TM5SAInHConstants.Filter03Id:
                    {
                        SaveValueForFilter(param, value);
                    }
                    break;

                // Save Channel
                case TM5SAInHConstants.Channel00OnOffId:
                case TM5SAInHConstants.Channel01OnOffId:
                case TM5SAInHConstants.Channel02OnOffId:
                case TM5SAInHConstants.Channel03OnOffId:
                    {
                        SaveValueForChannel(param, value);

                        TM5SAInHIoMapper.BitfieldTypeForStatus00(_connectorEditorFrame, _connectorId);
                        TM5SAInHIoMapper.BitfieldTypeForStatus01(_connectorEditorFrame, _connectorId);
                        TM5SAInHIoMapper.BitfieldTypeForStatus02(_connectorEditorFrame, _connectorId);
                        TM5SAInHIoMapper.BitfieldTypeForStatus03(_connectorEditorFrame, _connectorId);
                        TM5SAInHIoMapper.BitfieldTypeForStatus04(_connectorEditorFrame, _connectorId);
                    }
                    break;

                // Save ErrorCheck
                case TM5SAInHConstants.ErrorCheck00Id:
                case TM5SAInHConstants.ErrorCheck01Id:
                case TM5SAInHConstants.ErrorCheck02Id:
                case TM5SAInHConstants.ErrorCheck03Id:
                    {
                        SaveValueForErrorCheck(param, value);
                    }
                    break;

                // Save MinMaxValueString
                case TM5SAInHConstants.MinMaxValueString00Id:
                case TM5SAInHConstants.MinMaxValueString01Id:
                case TM5SAInHConstants.MinMaxValueString02Id:
                case TM5SAInHConstants.MinMaxValueString03Id:
                    {
                        SaveValueForMinMaxValueString(param, value);

                        TM5SAInHIoMapper.BitfieldTypeForStatus03(_connectorEditorFrame, _connectorId);
                        TM5SAInHIoMapper.BitfieldTypeForStatus04(_connectorEditorFrame, _connectorId);
                    }
                    break;
                // Other ids are left unchanged here.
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
            // If value is not a choice, fcd is null: nothing is written, but p_tbm is still
            // notified at the end.
            Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.IFixedChoiceData fcd = value as IFixedChoiceData;
            IParameter p_tbm = null;
            // These ids stay 0 when param.Id is not one of the four on/off parameters.
            long p_filterValue1ID = 0, p_filterValue2ID = 0, p_filterID = 0, p_minID = 0, p_maxID = 0, p_limit1ID = 0, p_limit2ID = 0;
            long p_typeID = 0, p_errorCheckID = 0, p_minMaxStrID = 0;
            long p_ioValueID = 0, p_minEn = 0, p_minDis = 0;
            // Bit for this channel in the two shared words: channel n uses n + 4, so 4..7 for
            // channels 0..3.
            ushort p_bitNum = 0;

            switch (param.Id)
            {
                case TM5SAInHConstants.Channel00OnOffId:
                    // Each channel has its own configuration word; channel 0 uses ConfigOutput00,
                    // channel 3 ConfigOutput03.
                    p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput00Id);
                    p_filterValue1ID = TM5SAInHConstants.FilterOrder00Id;
                    p_filterValue2ID = TM5SAInHConstants.FilterConstant00Id;
                    p_filterID = TM5SAInHConstants.Filter00Id;
                    p_minID = TM5SAInHConstants.MinValue00Id;
                    p_maxID = TM5SAInHConstants.MaxValue00Id;
                    p_limit1ID = TM5SAInHConstants.Gain00Id;
                    p_limit2ID = TM5SAInHConstants.Offset00Id;
                    p_typeID = TM5SAInHConstants.ChannelType00Id;
                    p_errorCheckID = TM5SAInHConstants.ErrorCheck00Id;
                    p_minMaxStrID = TM5SAInHConstants.MinMaxValueString00Id;
                    p_ioValueID = TM5SAInHConstants.AnalogInput00Id;
                    p_minEn = TM5SAInHConstants.MinInput00Id;
                    p_minDis = TM5SAInHConstants.MaxInput00Id;
                    // Channel 0 uses shared-word bit 4; each following case steps up by one.
                    p_bitNum = 4;
                    break;

                case TM5SAInHConstants.Channel01OnOffId:
                    p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput01Id);
                    p_filterValue1ID = TM5SAInHConstants.FilterOrder01Id;
                    p_filterValue2ID = TM5SAInHConstants.FilterConstant01Id;
                    p_filterID = TM5SAInHConstants.Filter01Id;
                    p_minID = TM5SAInHConstants.MinValue01Id;
                    p_maxID = TM5SAInHConstants.MaxValue01Id;
                    p_limit1ID = TM5SAInHConstants.Gain01Id;
                    p_limit2ID = TM5SAInHConstants.Offset01Id;
                    p_typeID = TM5SAInHConstants.ChannelType01Id;
                    p_errorCheckID = TM5SAInHConstants.ErrorCheck01Id;
                    p_minMaxStrID = TM5SAInHConstants.MinMaxValueString01Id;
                    p_ioValueID = TM5SAInHConstants.AnalogInput01Id;
                    p_minEn = TM5SAInHConstants.MinInput01Id;
                    p_minDis = TM5SAInHConstants.MaxInput01Id;
                    p_bitNum = 5;
                    break;

                case TM5SAInHConstants.Channel02OnOffId:
                    p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput02Id);
                    p_filterValue1ID = TM5SAInHConstants.FilterOrder02Id;
                    p_filterValue2ID = TM5SAInHConstants.FilterConstant02Id;
                    p_filterID = TM5SAInHConstants.Filter02Id;
                    p_minID = TM5SAInHConstants.MinValue02Id;
                    p_maxID = TM5SAInHConstants.MaxValue02Id;
                    p_limit1ID = TM5SAInHConstants.Gain02Id;
                    p_limit2ID = TM5SAInHConstants.Offset02Id;
                    p_typeID = TM5SAInHConstants.ChannelType02Id;
                    p_errorCheckID = TM5SAInHConstants.ErrorCheck02Id;
                    p_minMaxStrID = TM5SAInHConstants.MinMaxValueString02Id;
                    p_ioValueID = TM5SAInHConstants.AnalogInput02Id;
                    p_minEn = TM5SAInHConstants.MinInput02Id;
                    p_minDis = TM5SAInHConstants.MaxInput02Id;
                    p_bitNum = 6;
                    break;

                case TM5SAInHConstants.Channel03OnOffId:
                    p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput03Id);
                    p_filterValue1ID = TM5SAInHConstants.FilterOrder03Id;
                    p_filterValue2ID = TM5SAInHConstants.FilterConstant03Id;
                    p_filterID = TM5SAInHConstants.Filter03Id;
                    p_minID = TM5SAInHConstants.MinValue03Id;
                    p_maxID = TM5SAInHConstants.MaxValue03Id;
                    p_limit1ID = TM5SAInHConstants.Gain03Id;
                    p_limit2ID = TM5SAInHConstants.Offset03Id;
                    p_typeID = TM5SAInHConstants.ChannelType03Id;
                    p_errorCheckID = TM5SAInHConstants.ErrorCheck03Id;
                    p_minMaxStrID = TM5SAInHConstants.MinMaxValueString03Id;
                    p_ioValueID = TM5SAInHConstants.AnalogInput03Id;
                    p_minEn = TM5SAInHConstants.MinInput03Id;
                    p_minDis = TM5SAInHConstants.MaxInput03Id;
                    p_bitNum = 7;
                    break;
            }

            // Without a choice the on/off parameter keeps its old value.
            if (fcd != null)
            {
                param.Value = fcd.Value;

                // Only "0" disables; any other choice text takes the enable branch.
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
                        // Each id is looked up afresh; a null result throws at DefaultValue.
                        IParameter resetParam = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(resetId);
                        ChangeValue(resetParam, resetParam.DefaultValue);
                    }

                    // First shared word; ConfigOutput05 below is the second.
                    IParameter p_tb3 = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput04Id);
                    // Bits 4..7 of both shared words hold one min/max flag per channel (channel n
                    // uses bit n+4). Only the flag of the channel being turned off is cleared.
                    Tools.WriteConfigurationOutputValue(p_tb3, p_bitNum, p_bitNum, 0);
                    IParameter p_tb10 = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput05Id);
                    Tools.WriteConfigurationOutputValue(p_tb10, p_bitNum, p_bitNum, 0);

                    // The shared words are notified only on disable; the enable branch does not
                    // touch them.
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

            // Raised in every case, even when fcd is null; for an id outside the four cases p_tbm
            // is null and the handler receives null.
            parameterModified.Invoke(p_tbm, "");
        }

        /// <summary>
        /// Stores the filter selector and mirrors it in bit 4 of the channel's configuration word:
        /// "0" clears the bit and resets the filter order and constant to their defaults, any other
        /// choice sets it. Example: Filter02 set to "1" sets bit 4 of ConfigOutput02.
        /// </summary>
        private void SaveValueForFilter(IParameter param, object value)
        {
            Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.IFixedChoiceData fcd = value as IFixedChoiceData;
            IParameter p_tbm = null;
            // Ids of the filter order and filter constant parameters of the same channel.
            long channelSVId = 0, channelSAId = 0;

            if (fcd != null)
            {
                param.Value = fcd.Value;
                // Convert value for bit mask
                switch (param.Id)
                {
                    // Each selector maps to the configuration word of its own channel, as in
                    // SaveValueForChannel.
                    case TM5SAInHConstants.Filter00Id:
                        p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput00Id);
                        channelSVId = TM5SAInHConstants.FilterOrder00Id;
                        channelSAId = TM5SAInHConstants.FilterConstant00Id;
                        break;
                    case TM5SAInHConstants.Filter01Id:
                        p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput01Id);
                        channelSVId = TM5SAInHConstants.FilterOrder01Id;
                        channelSAId = TM5SAInHConstants.FilterConstant01Id;
                        break;
                    case TM5SAInHConstants.Filter02Id:
                        p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput02Id);
                        channelSVId = TM5SAInHConstants.FilterOrder02Id;
                        channelSAId = TM5SAInHConstants.FilterConstant02Id;
                        break;
                    case TM5SAInHConstants.Filter03Id:
                        p_tbm = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput03Id);
                        channelSVId = TM5SAInHConstants.FilterOrder03Id;
                        channelSAId = TM5SAInHConstants.FilterConstant03Id;
                        break;
                }

                // Only "0" counts as off, matching IsEnabled, which disables the order and
                // constant fields while the selector is "0".
                if (fcd.Value == "0")
                {
                    Tools.WriteConfigurationOutputValue(p_tbm, 4, 4, type: 0);

                    // The resets go through ChangeValue, so each raises parameterModified only if
                    // its value changes.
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
            // Raised even when value is not a choice; p_tbm is then null because the lookup
            // happens inside the fcd check.
            parameterModified.Invoke(p_tbm, "");
        }

        /// <summary>
        /// Stores the channel type, writes it into bits 0..1 of the channel's configuration word
        /// and, for types "0" and "1", resets the channel's min and max. fcd is not checked for
        /// null, so a value that is not a choice throws at the first assignment.
        /// </summary>
        private void SaveValueForChannelType(IParameter param, object value)
        {
            Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces.IFixedChoiceData fcd = value as IFixedChoiceData;
            IParameterSet parameterSet = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet;
            // Two-bit field value: "0" gives 0 (binary 00), any other type gives 3 (binary 11).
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
            // Stays null for an id outside the four channel types.
            IParameter p5 = null;
            switch (param.Id)
            {
                case TM5SAInHConstants.ChannelType00Id:
                    p5 = parameterSet.GetParameter(TM5SAInHConstants.ConfigOutput00Id);
                    break;
                case TM5SAInHConstants.ChannelType01Id:
                    p5 = parameterSet.GetParameter(TM5SAInHConstants.ConfigOutput01Id);
                    break;
                case TM5SAInHConstants.ChannelType02Id:
                    p5 = parameterSet.GetParameter(TM5SAInHConstants.ConfigOutput02Id);
                    break;
                case TM5SAInHConstants.ChannelType03Id:
                    p5 = parameterSet.GetParameter(TM5SAInHConstants.ConfigOutput03Id);
                    break;
            }
            // Example: ChannelType01 set to "1" writes 3 into bits 0..1 of ConfigOutput01.
            Tools.WriteConfigurationOutputValue(p5, 0, 1, value0Or3);

            // Other types change only the two bits; min and max keep their values.
            if ((fcd.Value == "1") ||
                  (fcd.Value == "0"))
            {
                IParameter maxValue = null;
                IParameter min = null;

                switch (param.Id)
                {
                    case TM5SAInHConstants.ChannelType00Id:
                        min = parameterSet.GetParameter(TM5SAInHConstants.MinValue00Id);
                        maxValue = parameterSet.GetParameter(TM5SAInHConstants.MaxValue00Id);
                        break;
                    case TM5SAInHConstants.ChannelType01Id:
                        min = parameterSet.GetParameter(TM5SAInHConstants.MinValue01Id);
                        maxValue = parameterSet.GetParameter(TM5SAInHConstants.MaxValue01Id);
                        break;
                    case TM5SAInHConstants.ChannelType02Id:
                        min = parameterSet.GetParameter(TM5SAInHConstants.MinValue02Id);
                        maxValue = parameterSet.GetParameter(TM5SAInHConstants.MaxValue02Id);
                        break;
                    case TM5SAInHConstants.ChannelType03Id:
                        min = parameterSet.GetParameter(TM5SAInHConstants.MinValue03Id);
                        maxValue = parameterSet.GetParameter(TM5SAInHConstants.MaxValue03Id);
                        break;
                }

                // Assigned directly rather than through ChangeValue, so the notification below
                // fires even if the maximum already held its declared MaxValue.
                maxValue.Value = maxValue.MaxValue;
                if (fcd.Value == "1")
                {
                    // Type "1" floors the minimum at 0, the same bound CheckMin applies and
                    // FilterTypeString shows.
                    ChangeValue(min, "0");
                }
                else if (fcd.Value == "0")
                {
                    // Type "0" restores the default minimum; CheckMin then allows values down to
                    // the maximum's declared MinValue.
                    ChangeValue(min, min.DefaultValue);
                }

                // min is notified here even when ChangeValue already did so, so a handler may see
                // it twice.
                parameterModified.Invoke(min, "");
                parameterModified.Invoke(maxValue, "");
            }

            // The configuration word is notified for every type value.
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
            // Value for bit 5 of the channel's configuration word: 0 for option "0", 1 for every
            // other option.
            ushort value0_3Ed1 = 0;
            IParameter channelTM = null;
            // Bit position in the shared words, not the channel index.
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
                    case TM5SAInHConstants.MinMaxValueString00Id:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput00Id);
                        // Bit positions 4..7 map to channels 0..3, the same bit cleared when this
                        // channel is turned off.
                        channelNum = 4;
                        p_minEn = TM5SAInHConstants.MinInput00Id;
                        p_minDis = TM5SAInHConstants.MaxInput00Id;
                        break;
                    case TM5SAInHConstants.MinMaxValueString01Id:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput01Id);
                        channelNum = 5;
                        p_minEn = TM5SAInHConstants.MinInput01Id;
                        p_minDis = TM5SAInHConstants.MaxInput01Id;
                        break;
                    case TM5SAInHConstants.MinMaxValueString02Id:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput02Id);
                        channelNum = 6;
                        p_minEn = TM5SAInHConstants.MinInput02Id;
                        p_minDis = TM5SAInHConstants.MaxInput02Id;
                        break;
                    case TM5SAInHConstants.MinMaxValueString03Id:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput03Id);
                        channelNum = 7;
                        p_minEn = TM5SAInHConstants.MinInput03Id;
                        p_minDis = TM5SAInHConstants.MaxInput03Id;
                        break;
                }
                // Bit 5 is written before the option switch, so an option outside "0".."3" still
                // sets it while leaving the shared words and I/O entries untouched.
                Tools.WriteConfigurationOutputValue(channelTM, 5, 5, value0_3Ed1);

                IParameter p_tb3 = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput04Id);
                IParameter p_tb10 = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput05Id);
                // Example: option "1" on channel 1 sets bit 5 in ConfigOutput05, clears it in
                // ConfigOutput04 and adds MinInput01 and MaxInput01 to the I/O mapping.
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

                // All three words are notified whenever a choice is given, even for an option
                // outside the switch; a non-choice value writes and notifies nothing.
                parameterModified.Invoke(channelTM, "");
                parameterModified.Invoke(p_tb3, "");
                parameterModified.Invoke(p_tb10, "");
            }
        }

        /// <summary>
        /// Stores the error check choice and writes it inverted into bit 6 of the channel word: "0"
        /// sets the bit, any other choice clears it. Example: ErrorCheck03 set to "1" clears bit 6
        /// of ConfigOutput03. Nothing is written or notified if value is not a choice.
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
                    case TM5SAInHConstants.ErrorCheck00Id:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput00Id);
                        break;
                    case TM5SAInHConstants.ErrorCheck01Id:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput01Id);
                        break;
                    case TM5SAInHConstants.ErrorCheck02Id:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput02Id);
                        break;
                    case TM5SAInHConstants.ErrorCheck03Id:
                        channelTM = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(TM5SAInHConstants.ConfigOutput03Id);
                        break;
                }
                // channelTM is null here if param.Id is not one of the four error check ids.
                Tools.WriteConfigurationOutputValue(channelTM, 6, 6, type: p_type);

                parameterModified.Invoke(channelTM, "");
            }
        }

        /// <summary>
        /// Writes value and raises parameterModified only when it differs from the current text, by
        /// ordinal string comparison, so settings already at their default raise no notification
        /// during the reset paths.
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
        /// <summary>
        /// Returns the field itself, not a copy; it is empty until FilterParameters has run once.
        /// </summary>
        public Dictionary<int, long> ParameterDisplayOrder
        {
            get { return _parameterDisplayOrder; }
        }

        /// <summary>
        /// Fills the display order once: 8 general entries, then 11 per channel for channels 0..3,
        /// then 9 configuration and identity entries, 61 keys in all, 0 to 60. The Count == 0 guard
        /// keeps later calls from adding duplicate keys, which Dictionary.Add would reject with
        /// ArgumentException.
        /// </summary>
        private void InitializeDictionary()
        {
            if (ParameterDisplayOrder.Count == 0)
            {
                // Post-increment makes each key the position of its entry with no gaps, which
                // FilterParameters relies on when it reads keys 0 to Count - 1.
                var i = 0;

                ParameterDisplayOrder.Add(i++, Constants.FunctionModelId);
                ParameterDisplayOrder.Add(i++, Constants.NodeNumberId);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.SampleTimeId);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.StatusInformationId);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ExtStatusInformationId);
                ParameterDisplayOrder.Add(i++, Constants.BusModuleId);
                ParameterDisplayOrder.Add(i++, Constants.TerminalBlockId);
                ParameterDisplayOrder.Add(i++, Constants.SensorActuatorConsumptionId);

                // channel 0
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Channel00OnOffId);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.MinValue00Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.MaxValue00Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Gain00Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Offset00Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ChannelType00Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ErrorCheck00Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.MinMaxValueString00Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Filter00Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.FilterOrder00Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.FilterConstant00Id);

                // channel 1
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Channel01OnOffId);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.MinValue01Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.MaxValue01Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Gain01Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Offset01Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ChannelType01Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ErrorCheck01Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.MinMaxValueString01Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Filter01Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.FilterOrder01Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.FilterConstant01Id);

                // channel 2
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Channel02OnOffId);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.MinValue02Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.MaxValue02Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Gain02Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Offset02Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ChannelType02Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ErrorCheck02Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.MinMaxValueString02Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Filter02Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.FilterOrder02Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.FilterConstant02Id);

                // channel 3
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Channel03OnOffId);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.MinValue03Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.MaxValue03Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Gain03Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Offset03Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ChannelType03Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ErrorCheck03Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.MinMaxValueString03Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.Filter03Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.FilterOrder03Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.FilterConstant03Id);

                // The configuration words come last, after the identity entries.
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ConfigurationMode);
                ParameterDisplayOrder.Add(i++, Constants.DeviceID);
                ParameterDisplayOrder.Add(i++, Constants.VendorID);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ConfigOutput00Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ConfigOutput01Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ConfigOutput02Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ConfigOutput03Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ConfigOutput04Id);
                ParameterDisplayOrder.Add(i++, TM5SAInHConstants.ConfigOutput05Id);
            }
        }

        /// <summary>
        /// Replaces the negative lower bound in a range type string with 0. minIndex starts at the
        /// "(" of "(-", and the increment moves it to the "-", so the sign is part of the replaced
        /// text. Example: "INT(-100..100)" gives min "-100" and becomes "INT(0..100)". Replace
        /// changes every occurrence of that text, not only the first.
        /// </summary>
        private void ReplaceMinValue(ref string type)
        {
            int maxIndex = type.IndexOf("..");
            int minIndex = type.IndexOf("(-");
            minIndex++;
            // A minIndex of 0 means "(-" was absent, since a found "(-" always yields at least 1;
            // without ".." the type also stays unchanged.
            if ((minIndex > 0) && (maxIndex != -1))
            {
                string min = type.Substring(minIndex, maxIndex - minIndex);
                type = type.Replace(min, "0");
            }
        }

        /// <summary>
        /// Returns the set's parameters in display order. Ids the set does not contain are skipped,
        /// and parameters of the set that are not in the display order are left out. Keys are read
        /// from 0 to Count - 1, so a gap in the keys would throw KeyNotFoundException.
        /// </summary>
        public List<IParameter> FilterParameters(IParameterSet parameterSet)
        {
            List<IParameter> parameters = new List<IParameter>();

            // Builds the order on the first call; later calls find it filled and reuse it.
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
        /// Adjusts the type string shown for a channel's min and max: when that channel's type is
        /// "1", the negative lower bound becomes 0 through ReplaceMinValue, matching the 0 floor in
        /// CheckMin. Every other id or type returns type unchanged; fieldName is not read.
        /// </summary>
        public string FilterTypeString(long parameterId, string fieldName, string type)
        {
            switch (parameterId)
            {
                case TM5SAInHConstants.MinValue00Id:
                case TM5SAInHConstants.MaxValue00Id:
                    {
                        // Reads the current type on each call, so the shown range follows the
                        // latest saved channel type.
                        var tm = _connectorEditorFrame.GetConnector(_connectorId, false);
                        var p = tm.HostParameterSet.GetParameter(TM5SAInHConstants.ChannelType00Id);
                        if (p.Value == "1")
                        {
                            ReplaceMinValue(ref type);
                        }
                    }
                    break;
                case TM5SAInHConstants.MinValue01Id:
                case TM5SAInHConstants.MaxValue01Id:
                    {
                        var tm = _connectorEditorFrame.GetConnector(_connectorId, false);
                        var p = tm.HostParameterSet.GetParameter(TM5SAInHConstants.ChannelType01Id);
                        if (p.Value == "1")
                        {
                            ReplaceMinValue(ref type);
                        }
                    }
                    break;
                case TM5SAInHConstants.MinValue02Id:
                case TM5SAInHConstants.MaxValue02Id:
                    {
                        var tm = _connectorEditorFrame.GetConnector(_connectorId, false);
                        var p = tm.HostParameterSet.GetParameter(TM5SAInHConstants.ChannelType02Id);
                        if (p.Value == "1")
                        {
                            ReplaceMinValue(ref type);
                        }
                    }
                    break;
                case TM5SAInHConstants.MinValue03Id:
                case TM5SAInHConstants.MaxValue03Id:
                    {
                        var tm = _connectorEditorFrame.GetConnector(_connectorId, false);
                        var p = tm.HostParameterSet.GetParameter(TM5SAInHConstants.ChannelType03Id);
                        if (p.Value == "1")
                        {
                            ReplaceMinValue(ref type);
                        }
                    }
                    break;
            }

            // The ref call edited the local parameter, so the caller sees the change only through
            // this return value.
            return type;
        }
        #endregion
    }
}
