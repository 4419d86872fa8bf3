/*
 * Applies editor rules to a connector's parameters for this module and keeps its I/O mapping in
 * step with two settings. Checks and enabling go to TM5Helper alone. Saving goes to TM5Helper
 * first; otherwise reference pulse 0 decides whether the status inputs entry is mapped, and
 * reference enable switch 0 decides whether the supply voltage entry is mapped. TM5SPSIoMapper
 * makes the same removals when it sets a module's initial state, so the two places must change
 * together.
 */
using System;

using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;

using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;


namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuidAttribute("{F012F5A1-5CF8-4a22-9226-C89D4FA5AFD6}")]
    class TM5SPSRules : IExpansionParameterRules, IBaseDeviceParameterRules
    {
        #region IExpansionParameterRules Members

        private IConnectorEditorFrame _connectorEditorFrame;
        private int _connectorId = -1;

        public event ParameterModified parameterModified;

        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }

        #endregion

        #region IParameterRules Members

        public bool CheckRules(long id, string fieldName, object value)
        {
            bool enabled;
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out enabled))
                return enabled;
            return true;
        }

        public bool IsEnabled(long parameterId, string fieldName)
        {
            bool enabled;
            if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out enabled))
                return enabled;
            return true;
        }

        /// <summary>
        /// Saves the value of the parameter
        /// </summary>
        /// <param name="parameterId">The analog output filter parameter id</param>
        /// <param name="fieldName">The name of the field where the
        ///        view will store the name of its pointer</param>
        /// <param name="value">The value to save</param>
        public void SaveValue(long parameterId, string fieldName, object value)
        {
            // When TM5Helper handles the save, no mapping change happens here.
            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
                return;

            // Compatibilité TMx
            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);
            // Each case stores the chosen value first, then adds or removes a mapping entry based
            // on it. A value that is not a fixed choice leaves both untouched, and no
            // parameterModified event is raised.
            switch (parameter.Id)
            {
                case TM5SEnIC0nConstants.ReferencePulse0Id:
                    IFixedChoiceData refPulsEdge0 = value as IFixedChoiceData;
                    if (refPulsEdge0 == null)
                        break;
                    parameter.Value = refPulsEdge0.Value;
                    // A negative edge removes the status inputs entry; a positive edge, or any
                    // other text, adds it.
                    if (parameter.Value == TM5SEnIC0nConstants.RefPulsEdge.Neg)
                        Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SPSConstants.StatusInputsId);
                    else
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SPSConstants.StatusInputsId);
                    break;
                case TM5SEnIC0nConstants.ReferenceEnableSwitch0Id:
                    IFixedChoiceData referenceEnableSwitch0 = value as IFixedChoiceData;
                    if (referenceEnableSwitch0 == null)
                        break;
                    parameter.Value = referenceEnableSwitch0.Value;
                    // Off removes the supply voltage entry; Low, High or any other text adds it.
                    if (parameter.Value == TM5SEnIC0nConstants.ReferenceEnableSwitch.Off)
                        Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SPSConstants.SupplyVoltageId);
                    else
                        Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SPSConstants.SupplyVoltageId);
                    break;
            }
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Turns an off/on choice into its config value: Off gives ConfOff and Low gives ConfOn.
        /// High and any other text throw an exception that names the value.
        /// </summary>
        private ushort GetOffOnValue(string offOnEnum)
        {
            switch (offOnEnum)
            {
                case TM5SEnIC0nConstants.ReferenceEnableSwitch.Off:
                    return TM5SPSConstants.ConfOff;
                case TM5SEnIC0nConstants.ReferenceEnableSwitch.Low:
                    return TM5SPSConstants.ConfOn;
                default:
                    throw new Exception(string.Format("Wrong value {0} found in Off / On Parameter.", offOnEnum));
            }
        }

        #endregion
    }
}
