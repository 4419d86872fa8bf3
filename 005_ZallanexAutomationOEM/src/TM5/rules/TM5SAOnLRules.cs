/*
 * Applies editing rules to the parameters of one connector of the module: checking a new value,
 * deciding whether a field can be edited, and storing a value. Initialize must run first, because
 * every other method reaches the connector through the stored frame and id. The public rule
 * methods ask TM5Helper first. When the helper returns true, its out result or its save is final;
 * otherwise the class falls back to its own logic. Saving one of the four channel type choices
 * also writes a code into one byte of a shared configuration output parameter and raises
 * parameterModified for that parameter.
 */
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Controls.Controls;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{DBBDE66A-8D37-4554-B96A-E5EB81AB3CB0}")]
    class TM5SAOnLRules : IExpansionParameterRules, IBaseDeviceParameterRules
    {
        /// <summary>
        /// Both values are set by Initialize; before that call, any method that touches the
        /// connector would use a null frame.
        /// </summary>
        private IConnectorEditorFrame _connectorEditorFrame = null;
        private int _connectorId = -1;
        public event ParameterModified parameterModified;

        #region IExpansionParameterRules Members
        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            this._connectorEditorFrame = connectorEditorFrame;
            this._connectorId = connectorId;
        }

        /// <summary>
        /// With no verdict from TM5Helper, every value is accepted.
        /// </summary>
        public bool CheckRules(long id, string fieldName, object value)
        {
            bool ret;
            if (TM5Helper.CheckRules(this._connectorEditorFrame, this._connectorId, id, value, out ret))
            {
                return ret;
            }

            return true;
        }

        /// <summary>
        /// An enumeration with at most one choice is reported disabled before TM5Helper is asked,
        /// since there is nothing to pick; the default otherwise is enabled.
        /// </summary>
        public bool IsEnabled(long parameterId, string fieldName)
        {
            IParameter parameter = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(parameterId);
            if (parameter.IsEnumeration)
            {
                IParameterSet parameterSet = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet;

                //Force to convert into IEnumerationDataElement to get EnumerationValues
                IEnumerationDataElement dataElement = parameterSet[parameterId.ToString()] as IEnumerationDataElement;
                int nbVal = dataElement.EnumerationValues.Length;

                // Example: a single allowed value gives nbVal 1 and returns false; two or more
                // values fall through to the helper.
                if (1 >= nbVal)
                {
                    return false;
                }
            }

            bool ret;
            if (TM5Helper.IsEnabled(this._connectorEditorFrame, this._connectorId, parameterId, out ret))
            {
                return ret;
            }

            return true;
        }

        public void SaveValue(long parameterId, string fieldName, object value)
        {
            // A true return means TM5Helper stored the value itself, so no channel handling
            // follows.
            if (TM5Helper.SaveValue(this._connectorEditorFrame, this._connectorId, parameterId, value, this.parameterModified))
            {
                return;
            }

            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);
            switch (parameter.Id)
            {
                case TM5SAOnLConstants.Channel00TypeId:
                case TM5SAOnLConstants.Channel01TypeId:
                case TM5SAOnLConstants.Channel02TypeId:
                case TM5SAOnLConstants.Channel03TypeId:
                    // Values that are not a fixed choice are ignored, and the parameter keeps its
                    // old value.
                    if (!(value is IFixedChoiceData fixedChoiceData_))
                        return;

                    parameter.Value = fixedChoiceData_.Value;

                    // Example: Channel02TypeId with the 20 mA choice yields ConfigOutput00Id, a
                    // byte range of 2 to 2, and ConfChannelType20mA.
                    this.GetInfosToWrite(parameter.Id, fixedChoiceData_.Value, out long configID, out ushort byteBegin, out ushort byteEnd, out ushort valueWrite);
                    var param = this._connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(configID);
                    Tools.WriteConfigurationOutputValue(param, byteBegin, byteEnd, valueWrite);
                    // The event is raised for the configuration parameter, not for the channel
                    // parameter just set, and this call expects a subscriber to be attached.
                    this.parameterModified(param, string.Empty);

                    break;
            }
        }

        /// <summary>
        /// Maps the stored channel type choice to its configuration code. Any choice other than the
        /// 10 V or 20 mA entries throws, so a new enumeration entry also needs a case here.
        /// </summary>
        private ushort GetChannelTypeValue(string channelTypeEnum)
        {
            switch (channelTypeEnum)
            {
                case TM5SAOnLConstants.EnumChannelType10V:
                    return TM5SAOnLConstants.ConfChannelType10V;

                case TM5SAOnLConstants.EnumChannelType20mA:
                    return TM5SAOnLConstants.ConfChannelType20mA;

                default:
                    throw new Exception($"Wrong value {channelTypeEnum} found in Channel Type Parameter.");

            }
        }

        /// <summary>
        /// All four channels share ConfigOutput00Id, and each owns the single byte matching its
        /// number: channel 00 uses byte 0, up to channel 03 using byte 3. An id other than these
        /// four throws.
        /// </summary>
        private void GetInfosToWrite(long parameterID, string value, out long configID, out ushort byteBegin, out ushort byteEnd, out ushort valueWrite)
        {
            switch (parameterID)
            {
                case TM5SAOnLConstants.Channel00TypeId:
                    configID = TM5SAOnLConstants.ConfigOutput00Id;
                    byteBegin = 0;
                    byteEnd = 0;
                    valueWrite = GetChannelTypeValue(value);
                    break;

                case TM5SAOnLConstants.Channel01TypeId:
                    configID = TM5SAOnLConstants.ConfigOutput00Id;
                    byteBegin = 1;
                    byteEnd = 1;
                    valueWrite = GetChannelTypeValue(value);
                    break;

                case TM5SAOnLConstants.Channel02TypeId:
                    configID = TM5SAOnLConstants.ConfigOutput00Id;
                    byteBegin = 2;
                    byteEnd = 2;
                    valueWrite = GetChannelTypeValue(value);
                    break;

                case TM5SAOnLConstants.Channel03TypeId:
                    configID = TM5SAOnLConstants.ConfigOutput00Id;
                    byteBegin = 3;
                    byteEnd = 3;
                    valueWrite = GetChannelTypeValue(value);
                    break;

                default:
                    throw new Exception($"ParameterId {parameterID} not found.");
            }
        }
        #endregion
    }
}
