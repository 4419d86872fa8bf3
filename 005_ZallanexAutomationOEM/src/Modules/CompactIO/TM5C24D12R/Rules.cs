/*
 * Applies the editing rules and the display order for one module connector's parameters in the
 * device editor. Initialize must run first, because every other method reads the frame and
 * connector id it stores. CheckRules, IsEnabled and SaveValue each ask TM5Helper first and use
 * their own logic only when the helper does not take the parameter. That local logic covers just
 * the two filter parameters: they are range-checked, then stored as text. FilterParameters returns
 * the set's parameters in a fixed order that is built on first use.
 */
using _3S.CoDeSys.Controls;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.TM5.rules;
using System.Collections.Generic;

namespace Zallanex.Automation.OEM.Modules.CompactIO.TM5C24D12R
{
    [TypeGuid("{CE7BA32C-79CD-4f50-9CE4-606803D5A8B4}")]
    internal class Rules : IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceParameterSetSorting

    {
        #region Class fields

        /// <summary>
        /// Stays -1 until Initialize supplies the connector id used in every connector lookup.
        /// </summary>
        private int _connectorId = -1;
        private IConnectorEditorFrame _connectorEditorFrame;
        #endregion

        #region IConstantParameterRules Members

        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            _connectorEditorFrame = connectorEditorFrame;
            _connectorId = connectorId;
        }

        #endregion

        #region IParameterRules

        /// <summary>
        /// Check if theparameter value is correct
        /// </summary>
        public bool CheckRules(long id, string fieldName, object value)
        {
            bool check;
            // The helper returns true when it owns this parameter, and its out value is then the
            // answer; otherwise the local rules below decide.
            if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out check))
                return check;

            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(id);
            switch (param.Id)
            {
                case Constants.SL0.FilterId:
                case Constants.SL1.FilterId:
                    Range32CellTreeTableViewCellData newValueInt32 = value as Range32CellTreeTableViewCellData;
                    if (newValueInt32 == null)
                        return false;
                    // Both bounds are inclusive: with MinValue "0" and MaxValue "100", the text
                    // "100" is accepted and "101" is rejected.
                    long newValue = long.Parse(newValueInt32.Value);
                    if (newValue < long.Parse(param.MinValue) || newValue > long.Parse(param.MaxValue))
                        return false;
                    break;
            }
            // Parameters without a local rule are accepted.
            return true;
        }

        /// <summary>
        /// Enables or disables a parameter
        /// </summary>
        /// <param name="parameterId">Parameter that is to be enabled/disabled</param>
        /// <returns>True to enable, false to disable</returns>
        public bool IsEnabled(long parameterId, string fieldName)
        {
            bool check;
            if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out check))
                return check;

            // Anything the helper does not decide stays enabled.
            return true;
        }

        /// <summary>
        /// Save parameter value
        /// </summary>
        /// <param name="parameterId">Parameter Id</param>
        /// <param name="value">New value of the parameter</param>
        public void SaveValue(long parameterId, string fieldName, object value)
        {
            // The helper is handed the parameterModified event; when it reports the id as handled,
            // nothing more is done here.
            if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
                return;

            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);

            switch (param.Id)
            {
                case Constants.SL0.FilterId:
                case Constants.SL1.FilterId:
                    Range32CellTreeTableViewCellData newValue = value as Range32CellTreeTableViewCellData;
                    // No bounds test is made here; the range test is in CheckRules.
                    param.Value = newValue.Value;
                    break;
            }
        }
        #region NonUsed code
        private void UpdateTypeDynamicParameter(long parameterId, string statusInfoValue)
        {
            if (statusInfoValue == "1")
                Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, parameterId);
            else
                Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, parameterId);
        }
        #endregion

        /// <summary>
        /// Raised when a parameter has been modified.
        /// </summary>
        public event ParameterModified parameterModified;

        #endregion

        #region IDeviceParameterSetSorting Members
        /// <summary>
        /// Fills the position-to-id map for the display order: position 0 is the function model, 3
        /// the SL0 filter, 5 the SL1 filter and 7 terminal block slot 4.
        /// </summary>
        private void InitializeDictionary()
        {
            // Returns early once the map is filled, because a second run would call Dictionary.Add
            // with keys that already exist, and Add throws on duplicate keys.
            if (parameterDisplayOrder.Count > 0)
                return;

            int index = 0;
            parameterDisplayOrder.Add(index++, TM5.rules.Constants.FunctionModelId);
            parameterDisplayOrder.Add(index++, TM5.rules.Constants.NodeNumberId);
            parameterDisplayOrder.Add(index++, TM5.rules.Constants.TerminalBlockId);
            parameterDisplayOrder.Add(index++, Constants.SL0.FilterId);
            parameterDisplayOrder.Add(index++, TM5.rules.Constants.TerminalBlockSlot1Id);
            parameterDisplayOrder.Add(index++, Constants.SL1.FilterId);
            parameterDisplayOrder.Add(index++, TM5.rules.Constants.TerminalBlockSlot2Id);
            parameterDisplayOrder.Add(index++, TM5.rules.Constants.TerminalBlockSlot4Id);
        }


        /// <summary>
        /// To all sort parameters
        /// </summary>
        public List<IParameter> FilterParameters(IParameterSet parameterSet)
        {
            List<IParameter> sortedList = new List<IParameter>();
            InitializeDictionary();
            // Walks positions 0 to Count-1 in order and skips ids the set lacks (null from
            // GetParameter); parameters missing from the map never appear in the result.
            for (int displayOrder = 0; displayOrder < parameterDisplayOrder.Count; displayOrder++)
            {
                IParameter param = parameterSet.GetParameter(parameterDisplayOrder[displayOrder]);
                if (param != null)
                    sortedList.Add(param);
            }
            return sortedList;
        }


        /// <summary>
        /// The key is the display position and the value is the parameter id; InitializeDictionary
        /// fills it lazily.
        /// </summary>
        private Dictionary<int, long> parameterDisplayOrder = new Dictionary<int, long>();
        #endregion
    }

}
