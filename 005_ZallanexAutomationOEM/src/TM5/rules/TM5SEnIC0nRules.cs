/*
 * Handles parameter rules for one connector of a module whose parameters come in pairs for
 * channels 0 and 1. Initialize must run first. The selected function model sets the value range
 * and the type name used for the preset values. It is read lazily into a cached
 * FunctionModelInformation and refreshed when the model is saved. It is then used to validate
 * presets, to retype the two encoder I/O mappings and to build the type string shown for presets.
 * Saving a reference switch or reference pulse choice translates it into several configuration
 * output parameters, raising parameterModified for each one written.
 */
using System;
using System.Linq;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Controls.Controls;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{67FBCECD-4CB5-4a8b-9366-25077605DB56}")]
    class TM5SEnIC0nRules : IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceParameterFilterStrings
    {
        private IConnectorEditorFrame _connectorEditorFrame = null;
        private int _connectorId = -1;
        /// <summary>
        /// Cached information for the selected function model; it stays null until the first read
        /// through FunctionModelInfos.
        /// </summary>
        private TM5SEnIC0nConstants.FunctionModelInformation functionModelInfos = null;
        public event ParameterModified parameterModified;

        private TM5SEnIC0nConstants.FunctionModelInformation FunctionModelInfos
        {
            get
            {
                // The lookup happens only once; after that, a model change reaches the cache only
                // through SaveValue.
                if (this.functionModelInfos == null)
                {
                    IParameter functionModelParam = this._connectorEditorFrame.GetConnector(this._connectorId, false).HostParameterSet.GetParameter(Constants.FunctionModelId);
                    this.functionModelInfos = TM5SEnIC0nConstants.FunctionModel[functionModelParam.Value];
                }

                return this.functionModelInfos;
            }
            set { this.functionModelInfos = value; }
        }
        #region IExpansionParameterRules Members

        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            this._connectorEditorFrame = connectorEditorFrame;
            this._connectorId = connectorId;
        }

        public bool CheckRules(long id, string fieldName, object value)
        {
            bool ret;
            if (TM5Helper.CheckRules(this._connectorEditorFrame, this._connectorId, id, value, out ret))
            {
                return ret;
            }

            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);

            switch (parameter.Id)
            {
                // Presets must lie within the current model's Min and Max, both inclusive.
                case TM5SEnIC0nConstants.PresetValue0Id:
                case TM5SEnIC0nConstants.PresetValue1Id:
                    // Text that does not parse becomes 0 and is checked like any number. Example:
                    // for a model range of 0 to 65535, 70000 is rejected.
                    Int64.TryParse(value.ToString(), out long current);
                    return FunctionModelInfos.Min <= current && current <= FunctionModelInfos.Max;
            }

            return true;
        }

        public bool IsEnabled(long parameterId, string fieldName)
        {
            bool ret;
            if (TM5Helper.IsEnabled(this._connectorEditorFrame, this._connectorId, parameterId, out ret))
            {
                return ret;
            }

            return true;
        }

        public void SaveValue(long parameterId, string fieldName, object value)
        {
            // The parameter is fetched before the helper runs so that its id can be tested
            // afterwards; its Value is read only after the helper has stored the new model.
            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);
            if (TM5Helper.SaveValue(this._connectorEditorFrame, this._connectorId, parameterId, value, this.parameterModified))
            {
                // A model change handled by the helper also refreshes the cache, retypes both
                // encoder mappings to "std:" followed by the model type, and resets both presets
                // to their defaults. This way a preset from the old model's range does not remain.
                if (parameter.Id == Constants.FunctionModelId)
                {
                    this.FunctionModelInfos = TM5SEnIC0nConstants.FunctionModel[parameter.Value];

                    this.AdaptOutput($"std:{this.FunctionModelInfos.Type}", TM5SEnIC0nConstants.Encoder00Id, TM5SEnIC0nConstants.Encoder01Id);
                    this.ResetToDefaultValues(TM5SEnIC0nConstants.PresetValue0Id, TM5SEnIC0nConstants.PresetValue1Id);
                }
                return;
            }

            switch (parameter.Id)
            {
                case TM5SEnIC0nConstants.PresetValue0Id:
                case TM5SEnIC0nConstants.PresetValue1Id:
                    // Presets arrive as range cell data, and their Value is stored directly
                    // without a further range check.
                    Range32CellTreeTableViewCellData rangeData = value as Range32CellTreeTableViewCellData;
                    parameter.Value = rangeData.Value;
                    return;

                case TM5SEnIC0nConstants.ReferenceEnableSwitch0Id:
                case TM5SEnIC0nConstants.ReferenceEnableSwitch1Id:
                    if (!(value is IFixedChoiceData fixedChoiceData))
                        return;

                    parameter.Value = fixedChoiceData.Value;

                    // The configuration ids and the value to write are built from both the switch
                    // id and the device name.
                    IDeviceObject deviceObject = this._connectorEditorFrame.GetConnector(this._connectorId, false).GetDeviceObject();
                    var config = new TM5SEnIC0nConstants.ReferenceEnableSwitch.Config(parameter.Id, deviceObject.DeviceInfo.Name);
                    // Off clears both configuration words; Low writes the value only to the first
                    // and clears the second; High writes it to both. Any other value leaves both
                    // words unchanged.
                    switch (parameter.Value)
                    {
                        case TM5SEnIC0nConstants.ReferenceEnableSwitch.Off:
                            {
                                var config1 = config.Config1;
                                ushort val = 0;
                                this.WriteConfig(config1, val.ToString());
                                long config2 = config.Config2;
                                ushort config2Val = 0;
                                this.WriteConfig(config2, config2Val.ToString());
                            }
                            break;

                        case TM5SEnIC0nConstants.ReferenceEnableSwitch.Low:
                            this.WriteConfig(config.Config1, config.Val.ToString());
                            long config2_1 = config.Config2;
                            ushort config2Val_1 = 0;
                            this.WriteConfig(config2_1, config2Val_1.ToString());
                            break;

                        case TM5SEnIC0nConstants.ReferenceEnableSwitch.High:
                            this.WriteConfig(config.Config1, config.Val.ToString());
                            this.WriteConfig(config.Config2, config.Val.ToString());
                            break;
                    }

                    return;

                // Each save rewrites the shared edge-detect words from both reference pulse
                // parameters, not only from the one that changed.
                case TM5SEnIC0nConstants.ReferencePulse0Id:
                case TM5SEnIC0nConstants.ReferencePulse1Id:
                    if (!(value is IFixedChoiceData fixedChoiceData1))
                        return;

                    parameter.Value = fixedChoiceData1.Value;

                    this.CalculateCfO_EdgeDetect(out string cfoRising, out string cfoFalling, 
                        TM5SEnIC0nConstants.ReferencePulse0Id, TM5SEnIC0nConstants.ReferencePulse1Id);
                    // The falling word goes to ConfigOutput06Id and the rising word to
                    // ConfigOutput07Id.
                    this.WriteConfig(TM5SEnIC0nConstants.ConfigOutput06Id, cfoFalling);
                    this.WriteConfig(TM5SEnIC0nConstants.ConfigOutput07Id, cfoRising);

                    // Besides the shared words, each pulse parameter has its own configuration
                    // output, which gets that channel's Neg or Pos code; any other value writes
                    // nothing to it.
                    var refPulsEdge = TM5SEnIC0nConstants.RefPulsEdge.Data[parameter.Id];
                    switch (parameter.Value)
                    {
                        case TM5SEnIC0nConstants.RefPulsEdge.Neg:
                            this.WriteConfig(refPulsEdge.configOutputId, refPulsEdge.Neg.ToString());
                            break;

                        case TM5SEnIC0nConstants.RefPulsEdge.Pos:
                            this.WriteConfig(refPulsEdge.configOutputId, refPulsEdge.Pos.ToString());
                            break;
                    }
                    return;
            }
        }

        /// <summary>
        /// A parameter that is not found is skipped; otherwise the value is stored and
        /// parameterModified is raised, which expects a subscriber.
        /// </summary>
        private void WriteConfig(long parameterID, string value)
        {
            IParameter param = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(parameterID);
            if (null != param)
            {
                param.Value = value;
                this.parameterModified(param, string.Empty);
            }
        }

        /// <summary>
        /// Sums per-channel codes. A Neg channel adds its CfoNo to the rising word and its Cfo to
        /// the falling word, and a Pos channel does the reverse. A missing parameter or any other
        /// value adds nothing. Example: channel 0 Pos with Cfo 1, and channel 1 Neg with Cfo 2,
        /// both with CfoNo 0, give rising "1" and falling "2".
        /// </summary>
        private void CalculateCfO_EdgeDetect(out string rising, out string falling, params long[] parameterIds)
        {
            ushort risingOutput = 0;
            ushort fallingOutput = 0;
            foreach (long parameterId in parameterIds)
            {
                IParameter parameter = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(parameterId);
                if (null != parameter)
                {
                    var refPulsEdge = TM5SEnIC0nConstants.RefPulsEdge.Data[parameter.Id];
                    switch (parameter.Value)
                    {
                        case TM5SEnIC0nConstants.RefPulsEdge.Neg:
                            risingOutput += refPulsEdge.CfoNo;
                            fallingOutput += refPulsEdge.Cfo;
                            break;

                        case TM5SEnIC0nConstants.RefPulsEdge.Pos:
                            risingOutput += refPulsEdge.Cfo;
                            fallingOutput += refPulsEdge.CfoNo;
                            break;
                    }
                }
            }

            rising = risingOutput.ToString();
            falling = fallingOutput.ToString();
        }

        /// <summary>
        /// Replaces the I/O mapping type of each listed parameter that exists; ids that are not
        /// found are skipped.
        /// </summary>
        private void AdaptOutput(string type, params long[] parameterIds)
        {
            foreach (long parameterId in parameterIds)
            {
                IParameter parameter = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(parameterId);
                if (null != parameter)
                {
                    Tools.ReplaceIOMappingParameter(this._connectorEditorFrame, this._connectorId, parameter.Id, type);
                }
            }
        }

        /// <summary>
        /// Each existing parameter is set back to its default value and announced.
        /// </summary>
        private void ResetToDefaultValues(params long[] parameterIds)
        {

            foreach (long parameterId in parameterIds)
            {
                IParameter parameter = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(parameterId);
                if (null != parameter)
                {
                    parameter.Value = parameter.DefaultValue;
                    // The event is raised only when a subscriber exists, so a reset works even
                    // without one.
                    this.parameterModified?.Invoke(parameter, string.Empty);
                }
            }
        }

        #endregion

        #region IDeviceParameterFilterStrings Members

        /// <summary>
        /// Only the two presets get a custom type string; every other id keeps the incoming type.
        /// </summary>
        public string FilterTypeString(long parameterId, string fieldName, string type)
        {
            string completeWindowsBit;

            switch (parameterId)
            {
                case TM5SEnIC0nConstants.PresetValue0Id:
                case TM5SEnIC0nConstants.PresetValue1Id:
                    // Example: a model of type INT with range -10 to 10 produces "INT(-10...10)".
                    completeWindowsBit = $"{this.FunctionModelInfos.Type}({this.FunctionModelInfos.Min.ToString()}...{this.FunctionModelInfos.Max.ToString()})";
                    return completeWindowsBit;
            }

            return type;
        }

        #endregion
    }
}
