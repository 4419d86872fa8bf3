/*
 * Editor-side rules for several TM5 expansion modules in the CoDeSys device editor. A mapper trims
 * I/O mapping entries when a module's status options are off, and three rule classes check, enable
 * and save connector parameters. Each rule class is bound to one connector through Initialize,
 * which must run before the other calls because they read the stored frame and connector id.
 * CheckRules, IsEnabled and SaveValue first hand the call to TM5Helper, and the class applies its
 * own logic only when the helper reports it did not handle the parameter. Saving a status or power
 * option adds or removes the matching I/O mapping parameter, and saving an analog output channel
 * type also writes one byte of a configuration parameter.
 */
using System;
using System.Runtime.CompilerServices;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using _3S.CoDeSys.Core.Components;
using Zallanex.Automation.OEM.M258Common;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.DeviceEditor;
using System.Resources;

[assembly: System.Reflection.AssemblyVersionAttribute("2.0.2.5")]

#pragma warning disable 1591

namespace Zallanex.Automation.OEM.TM5.rules
{
    #region SEHSC_IO

    /// <summary>
    /// Brings a module's I/O mapping into line with its status options; it only removes entries and
    /// never adds them, unlike the SaveValue methods below.
    /// </summary>
    [TypeGuid("{C83A10F1-1AF6-4bbd-92E0-88BF50C76F7D}")]
    class TM5SEHSCIoMapper : IDeviceIOMapping
    {
        /// <summary>
        /// Finds the connector by id and, for each status option set to off, removes the mapping
        /// parameters that option would expose. A null module or an id of -1 skips the search and
        /// leaves connector null, so nothing changes; an id matching no connector has the same
        /// effect.
        /// </summary>
        public void SetInitialState(_3S.CoDeSys.DeviceObject.IDeviceObject module, int connectorId)
        {
            IConnector connector = null;
            if (module != null && connectorId != -1)
            {
                // Linear scan where the first connector with the matching id wins.
                foreach (IConnector con in module.Connectors)
                {
                    if (con.ConnectorId == connectorId)
                    {
                        connector = con;
                        break;
                    }
                }
            }

            if (connector != null)
            {
                // A missing parameter (null) is treated like an enabled option, so the mapping
                // entries are kept.
                IParameter param = connector.HostParameterSet.GetParameter(TM5SEHSCConstants.StatusInformationId);
                // Turning status information off removes the four entries below as one group.
                if (param != null && param.Value == TM5SEHSCConstants.EnumOff)
                {
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SEHSCConstants.ABRpositionId);
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SEHSCConstants.TargetABRpositionId);
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SEHSCConstants.ErrorInfoId);
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SEHSCConstants.PowerSupplyId);
                }

                // The digital status option is checked on its own, so it can remove the digital
                // inputs entry even when the first option keeps its entries.
                IParameter param2 = connector.HostParameterSet.GetParameter(TM5SEHSCConstants.DigitalStatusinformationId);
                if (param2 != null && param2.Value == TM5SEHSCConstants.EnumOff)
                {
                    Tools.RemoveIOMappingParameter(module, connectorId, TM5SEHSCConstants.DigitalInputsId);
                }
            }
        }
    };
    #endregion

    #region SDO
    /// <summary>
    /// Rules for the SDO module: beyond the shared TM5Helper handling, the status information
    /// option decides whether the digital output status entry appears in the I/O mapping.
    /// </summary>
    [TypeGuid("{C5D15BBA-020F-42d5-9D0C-DD3BABBCD921}")]
    class TM5SDORules : IExpansionParameterRules,IBaseDeviceParameterRules
    {
        #region IExpansionParameterRules Membres

        /// <summary>
        /// Frame used to fetch the connector on each call; null until Initialize runs.
        /// </summary>
        private IConnectorEditorFrame _connectorEditorFrame = null;
        /// <summary>
        /// Stays -1 until Initialize sets the connector these rules edit.
        /// </summary>
        private int _connectorId = -1;
        /// <summary>
        /// Passed to TM5Helper.SaveValue so it can report changes it makes.
        /// </summary>
        public event ParameterModified parameterModified;

        /// <summary>
        /// Only stores the frame and id; nothing is checked here.
        /// </summary>
        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {

            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }


        /// <summary>
        /// Returns TM5Helper's verdict when it claims the parameter; any parameter it does not
        /// handle is accepted, so this class adds no checks of its own.
        /// </summary>
        public bool CheckRules(long id, string fieldName, object value)
        {

            bool checkResult;
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value,out checkResult))
                return checkResult;
            return true;
        }

        /// <summary>
        /// Same pattern: parameters TM5Helper does not handle stay enabled.
        /// </summary>
        public bool IsEnabled(long parameterId, string fieldName)
        {

            bool enabledResult;
            if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out enabledResult))
                return enabledResult;
            return true;
        }
        #endregion
        #region IParameterRules Membres

        /// <summary>
        /// When TM5Helper handles the save, nothing else runs; otherwise the chosen value is copied
        /// into the parameter, and a value that is not IFixedChoiceData is ignored.
        /// </summary>
        public void SaveValue(long parameterId, string fieldName, object value)
        {

            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
                return;

            // The connector is fetched again on each save rather than cached.
            IConnector connector = _connectorEditorFrame.GetConnector(_connectorId,true);
            IParameter param = connector.HostParameterSet.GetParameter(parameterId);

            switch (param.Id)
            {
                case TM5SDOConstants.StatusInfoId:
                    IFixedChoiceData dic = value as IFixedChoiceData;
                    if (dic != null)
                    {
                        // The value is stored before the comparison, so the mapping follows the
                        // new value: the off choice removes the status entry, and any other choice
                        // adds it back.
                        param.Value = dic.Value;
                        if (param.Value == TM5SDOConstants.OutputStatusesOff)
                            Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDOConstants.StatusDigitalOutputsId);
                        else
                            Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDOConstants.StatusDigitalOutputsId);
                    }
                    break;
                default:
                    // Other parameters just take the chosen value, with no mapping side effects.
                    IFixedChoiceData dic2 = value as IFixedChoiceData;
                    if (dic2 != null)
                    {
                        param.Value = dic2.Value;
                    }
                    break;
            }


        }
        #endregion

    }


    #region Expansion SDO Analog Outputs
    /// <summary>
    /// Rules for the SDO8TA module; same flow as the SDO rules, but two options drive the mapping:
    /// output status information and power supply.
    /// </summary>
    [TypeGuid("{3C6CC0E4-8AA4-4ec4-9D0B-D01FFE7E91F6}")]
    class TM5SDO8TARules : IExpansionParameterRules, IBaseDeviceParameterRules
    {
        #region IExpansionParameterRules Membres

        /// <summary>
        /// Same binding state as in TM5SDORules, set by Initialize.
        /// </summary>
        private IConnectorEditorFrame _connectorEditorFrame = null;
        private int _connectorId = -1;
        public event ParameterModified parameterModified;
        #endregion

        #region IExpansionParameterRules Members

        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }


        public bool CheckRules(long id, string fieldName, object value)
        {

            bool checkResult;
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out checkResult))
                return checkResult;
            return true;
        }

        public bool IsEnabled(long parameterId, string fieldName)
        {

            bool enabledResult;
            if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out enabledResult))
                return enabledResult;
            return true;
        }
        #endregion

        #region IParameterRules Membres

        /// <summary>
        /// Each case casts the value to IFixedChoiceData; a value of another type leaves both the
        /// parameter and the mapping untouched.
        /// </summary>
        public void SaveValue(long parameterId, string fieldName, object value)
        {
            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
                return;

            IFixedChoiceData io_FixedChoiceData = null;
            IConnector connector = _connectorEditorFrame.GetConnector(_connectorId, true);
            IParameter param = connector.HostParameterSet.GetParameter(parameterId);

            switch (param.Id)
            {
                case TM5SDO8TAConstants.OutputStatusInformationParameterId:
                    io_FixedChoiceData = value as IFixedChoiceData;
                    if (io_FixedChoiceData != null)
                    {
                        param.Value = io_FixedChoiceData.Value;
                        if (param.Value == TM5SDO8TAConstants.OutputStatusInformationOff)
                            Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDO8TAConstants.StatusDigitalOutputsId);
                        else
                            Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDO8TAConstants.StatusDigitalOutputsId);
                    }
                    break;
                // Power supply off removes the power supply input entry from the mapping; any
                // other choice adds it.
                case TM5SDO8TAConstants.PowerSupplyParameterId:
                    io_FixedChoiceData = value as IFixedChoiceData;
                    if (io_FixedChoiceData != null)
                    {
                        param.Value = io_FixedChoiceData.Value;
                            if (param.Value == TM5SDO8TAConstants.PowerSupplyOff)
                                Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDO8TAConstants.PowerSupplyInputId);
                            else
                                Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SDO8TAConstants.PowerSupplyInputId);
                    }
                    break;
                // Remaining parameters take the chosen value only.
                default:
                    io_FixedChoiceData = value as IFixedChoiceData;
                    if (io_FixedChoiceData != null)
                    {
                        param.Value = io_FixedChoiceData.Value;
                    }
                    break;
            }

        }
        #endregion
    }
    #endregion

    #endregion

    #region Expansion SAO 4i2h
    /// <summary>
    /// Rules for the SAO analog output module: a channel type choice is saved and also encoded into
    /// one byte of the shared output configuration parameter.
    /// </summary>
    [TypeGuid("{F3129827-627D-4c8b-A1E0-74BD069F8835}")]
    class TM5SAOnHRules : IExpansionParameterRules, IBaseDeviceParameterRules
    {
        #region IExpansionParameterRules Membres

        private IConnectorEditorFrame _connectorEditorFrame = null;
        private int _connectorId = -1;
        public event ParameterModified parameterModified;
        #endregion

        /// <summary>
        /// Maps a channel type parameter to where its code goes: all four channels share
        /// ConfigOutput00Id, one byte each from 8 to 11, and byteEnd equals byteBegin so exactly
        /// one byte is written. For example, Channel02TypeId with the 20 mA choice gives
        /// ConfigOutput00Id, bytes 10 to 10, and ConfChannelType20mA. Any other parameter id
        /// throws.
        /// </summary>
        private void GetInfosToWrite(long parameterID, string value, out long configID, out ushort byteBegin, out ushort byteEnd, out ushort valueWrite)
        {
            switch (parameterID)
            {
                case TM5SAOnHConstants.Channel00TypeId:
                    configID = TM5SAOnHConstants.ConfigOutput00Id;
                    byteBegin = 8;
                    byteEnd = byteBegin;
                    valueWrite = GetChannelTypeValue(value);
                    break;
                case TM5SAOnHConstants.Channel01TypeId:
                    configID = TM5SAOnHConstants.ConfigOutput00Id;
                    byteBegin = 9;
                    byteEnd = byteBegin;
                    valueWrite = GetChannelTypeValue(value);
                    break;
                case TM5SAOnHConstants.Channel02TypeId:
                    configID = TM5SAOnHConstants.ConfigOutput00Id;
                    byteBegin = 10;
                    byteEnd = byteBegin;
                    valueWrite = GetChannelTypeValue(value);
                    break;
                case TM5SAOnHConstants.Channel03TypeId:
                    configID = TM5SAOnHConstants.ConfigOutput00Id;
                    byteBegin = 11;
                    byteEnd = byteBegin;
                    valueWrite = GetChannelTypeValue(value);
                    break;
                default:
                    throw new Exception(string.Format("ParameterId {0} not found.", parameterID));
            }
        }

        /// <summary>
        /// Translates the stored choice string into its configuration code; only the 10 V and 20 mA
        /// choices are known, and any other string throws.
        /// </summary>
        private ushort GetChannelTypeValue(string channelTypeEnum)
        {
            switch (channelTypeEnum)
            {
                case TM5SAOnHConstants.EnumChannelType10V:
                    return TM5SAOnHConstants.ConfChannelType10V;
                case TM5SAOnHConstants.EnumChannelType20mA:
                    return TM5SAOnHConstants.ConfChannelType20mA;
                default:
                    throw new Exception(string.Format("Wrong value {0} found in Channel Type Parameter.", channelTypeEnum));
            }
        }

        #region IExpansionParameterRules Members

        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {

            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }


        public bool CheckRules(long id, string fieldName, object value)
        {

            bool checkResult;
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out checkResult))
                return checkResult;
            return true;
        }

        public bool IsEnabled(long parameterId, string fieldName)
        {

            bool enabledResult;
            if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out enabledResult))
                return enabledResult;
            return true;
        }
        #endregion

        #region IParameterRules Membres

        /// <summary>
        /// Only the four channel type parameters get handling here; other parameters that TM5Helper
        /// does not handle are left unchanged, unlike in the SDO rules, which store them.
        /// </summary>
        public void SaveValue(long parameterId, string fieldName, object value)
        {

            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
                return;

            IConnector connector = _connectorEditorFrame.GetConnector(_connectorId, true);
            IParameter param = connector.HostParameterSet.GetParameter(parameterId);

            switch (param.Id)
            {
                case TM5SAOnHConstants.Channel00TypeId:
                case TM5SAOnHConstants.Channel01TypeId:
                case TM5SAOnHConstants.Channel02TypeId:
                case TM5SAOnHConstants.Channel03TypeId:

                    IFixedChoiceData fixedChoiceData = value as IFixedChoiceData;
                    if (fixedChoiceData != null)
                    {
                        // The choice is stored first, so if GetChannelTypeValue throws on an
                        // unknown choice, the parameter keeps the new value but the configuration
                        // byte is not updated.
                        param.Value = fixedChoiceData.Value;

                        long configParameterId;
                        ushort byteBegin;
                        ushort byteEnd;
                        ushort valueWrite;

                        GetInfosToWrite(param.Id, fixedChoiceData.Value, out configParameterId, out byteBegin, out byteEnd, out valueWrite);

                        // The configuration parameter comes from a fresh connector lookup and is
                        // written in place.
                        IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(configParameterId);
                        Tools.WriteConfigurationOutputValue(parameter, byteBegin, byteEnd, valueWrite);

                        // The change is reported for the configuration parameter, not for the
                        // channel type parameter, with an empty field name.
                        this.parameterModified(parameter, string.Empty);
                    }

                    break;
                default:
                    break;
            }
        }
        #endregion
    }
    #endregion

}
