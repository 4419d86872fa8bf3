/*
 * Applies editing rules to one connector of the module, letting TM5Helper check, enable and save
 * parameters first. Initialize must be called before the other methods, because they reach the
 * connector through the stored frame and id. Two off/on choices control which I/O mapping entries
 * exist. Setting a switch to off removes its entries, and any other value adds them.
 */
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{A5DCE1CD-43B9-4594-A58E-572A294B459D}")]
    class TM5SBERules : IExpansionParameterRules, IBaseDeviceParameterRules
    {
        /// <summary>
        /// Choice values exactly as they are stored in the parameter; they are compared as strings.
        /// </summary>
        private const string Off = "0";
        private const string On = "1";

        /// <summary>
        /// Parameter ids of the two off/on switches that SaveValue handles itself.
        /// </summary>
        private const long FirstOffOnParameterId = 2147483674;
        private const long SecondOffOnParameterId = 2147483675;

        /// <summary>
        /// I/O mapping entries tied to the switches: the first switch owns one entry and the second
        /// owns two.
        /// </summary>
        private const long FirstOffOnMappingId = 50462721;
        private const long SecondOffOnMappingId1 = 50462722;
        private const long SecondOffOnMappingId2 = 50462723;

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
        /// A true return from the helper makes its out value the answer; otherwise every value
        /// passes.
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
        /// Parameters the helper does not decide on stay enabled.
        /// </summary>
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
            // When the helper has stored the value, the mapping entries are left as they are.
            if (TM5Helper.SaveValue(this._connectorEditorFrame, this._connectorId, parameterId, value, this.parameterModified))
            {
                return;
            }

            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);
            switch (parameter.Id)
            {
                // Both mapping entries of the second switch are always added or removed together.
                case SecondOffOnParameterId:
                    if (!(value is IFixedChoiceData secondChoiceData))
                        return;

                    parameter.Value = secondChoiceData.Value;
                    // Only exactly "0" counts as off; any other stored value, not only "1", adds
                    // the mapping entries.
                    if (parameter.Value == Off)
                    {
                        Tools.RemoveIOMappingParameter(this._connectorEditorFrame, this._connectorId, SecondOffOnMappingId1);
                        Tools.RemoveIOMappingParameter(this._connectorEditorFrame, this._connectorId, SecondOffOnMappingId2);
                    }
                    else
                    {
                        Tools.AddIOMappingParameter(this._connectorEditorFrame, this._connectorId, SecondOffOnMappingId1);
                        Tools.AddIOMappingParameter(this._connectorEditorFrame, this._connectorId, SecondOffOnMappingId2);
                    }
                    break;

                case FirstOffOnParameterId:
                    // Non-choice values are ignored without changing the parameter or its mapping.
                    if (!(value is IFixedChoiceData firstChoiceData))
                        return;

                    parameter.Value = firstChoiceData.Value;
                    if (parameter.Value == Off)
                    {
                        Tools.RemoveIOMappingParameter(this._connectorEditorFrame, this._connectorId, FirstOffOnMappingId);
                    }
                    else
                    {
                        Tools.AddIOMappingParameter(this._connectorEditorFrame, this._connectorId, FirstOffOnMappingId);
                    }
                    break;
            }
        }

        /// <summary>
        /// Translates "0" or "1" into the TM5SBEConstants configuration codes and throws on
        /// anything else.
        /// </summary>
        private ushort GetOffOnValue(string offOnEnum)
        {
            switch (offOnEnum)
            {
                case Off:
                    return TM5SBEConstants.ConfOff;

                case On:
                    return TM5SBEConstants.ConfOn;

                default:
                    throw new Exception($"Wrong value {offOnEnum} found in Off / On Parameter.");
            }
        }
        #endregion
    }
}
