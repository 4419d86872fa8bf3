/*
 * Gives one connector of the module the shared TM5 parameter rules, with no module-specific
 * additions. Checks and enabled states come from TM5Helper or default to accepted and enabled, and
 * saving is left entirely to TM5Helper. Initialize must run before the other methods.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.Controls.Controls;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{4CCE0D30-1D0C-4f5a-A286-9E0EA8539A4B}")]
    class TM5SDOnSRules : IExpansionParameterRules, IBaseDeviceParameterRules
    {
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
        /// A true return from the helper means its out value decides; otherwise the value passes.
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

        public bool IsEnabled(long parameterId, string fieldName)
        {
            bool ret;
            if (TM5Helper.IsEnabled(this._connectorEditorFrame, this._connectorId, parameterId, out ret))
            {
                return ret;
            }

            return true;
        }

        /// <summary>
        /// The helper's result is discarded, so a parameter it does not handle is not stored by
        /// this class.
        /// </summary>
        public void SaveValue(long parameterId, string fieldName, object value)
        {
            TM5Helper.SaveValue(this._connectorEditorFrame, this._connectorId, parameterId, value, this.parameterModified);
        }
        #endregion
    }
}
