/*
 * Applies editor rules to a connector's parameters for this counter module. Checks and enabling
 * are left to TM5Helper, and ids it does not handle are accepted and enabled. Saving goes to
 * TM5Helper first. Otherwise the edge counter setting is stored and the I/O mapping is adjusted to
 * match: after each such save, the Counter00 entry is mapped unless edge counting is switched off.
 * Initialize sets the frame and connector id that each method passes on.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;

using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;


namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuidAttribute("{A65F5395-9723-4673-98AD-430320D710EC}")]
    class TM5SPDGnDnFRules : IExpansionParameterRules, IBaseDeviceParameterRules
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
            // Once TM5Helper reports the save as handled, nothing further is done.
            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
                return;

            // Compatibilité TMx
            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);
            // Only the edge counter setting has local handling; other ids are left unchanged.
            switch (parameter.Id)
            {
                case TM5SPDGnDnFConstants.EdgeCounterId:
                    IFixedChoiceData enableEnableSwitchParam = value as IFixedChoiceData;
                    // Values of any other type are ignored, leaving both the parameter and the I/O
                    // mapping unchanged.
                    if (enableEnableSwitchParam != null)
                    {
                        parameter.Value = enableEnableSwitchParam.Value;
                        // The test reads the text just stored. The off choice removes the
                        // Counter00 mapping entry, and any other choice adds it back.
                        if (parameter.Value == TM5SPDGnDnFConstants.EnumActivateEdgeCountOff)
                            Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SPDGnDnFConstants.Counter00Id);
                        else
                            Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SPDGnDnFConstants.Counter00Id);
                    }
                    break;
            }
        }

        #endregion
    }
}
