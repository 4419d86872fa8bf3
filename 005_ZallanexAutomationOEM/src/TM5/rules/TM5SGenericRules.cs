/*
 * Passes an editor's parameter-rule queries for one connector on to TM5Helper. Initialize stores
 * the editor frame and connector id, and each later call hands them on with the parameter id. When
 * the helper returns false, its out value is ignored, and the checks and enable queries answer
 * true.
 */
using System;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.TM5.rules
{
    [TypeGuid("{C070CE14-256D-4cde-9326-CE8E084A25E0}")]
    internal class TM5SGenericRules:IExpansionParameterRules, IBaseDeviceParameterRules
    {
        /// <summary>
        /// These stay null and -1 until Initialize runs; every other member passes them to
        /// TM5Helper as they are.
        /// </summary>
        private IConnectorEditorFrame _connectorEditorFrame = null;
        private int _connectorId = -1;
        public event ParameterModified parameterModified;

        #region -- IExpansionParameterRules --

        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }

        public bool CheckRules(Int64 id, string fieldName, object value)
        {
            bool ret;
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out ret))
                return ret;
            return true;
        }

        public bool IsEnabled(Int64 parameterId, string fieldName)
        {
            bool ret;
            if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out ret))
                return ret;
            return true;
        }

        public void SaveValue(Int64 parameterId, string fieldName,object value)
        {
            // The event delegate is handed to the helper with the value; it is null while no
            // handler is subscribed.
            TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified);
        }

        #endregion -- IExpansionParameterRules --
    }
}
