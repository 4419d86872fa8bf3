/*
 * Supplies editor rules for a Profibus connector's host parameters. Initialize stores the editor
 * frame and connector ID, and IsEnabled and SaveValue look up the connector's parameters through
 * that frame, so Initialize must run before either of them. Every value passes CheckRules, the
 * watchdog time field is disabled while the watchdog is off, and the baud rate is stored from a
 * fixed-choice selection. The custom device button is hidden and has empty text.
 */
using System;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace Zallanex.Automation.OEM.ProfibusDP
{
    [_3S.CoDeSys.Core.Components.TypeGuid("{B903047F-E1CF-4d96-8BB7-FCD37F7D0A94}")]
    public class ProfibusDP : IExpansionParameterRules, IBaseDeviceParameterRules, IDeviceCustomButton
    {
        /// <summary>
        /// These stay -1 and null until Initialize runs, and IsEnabled or SaveValue would throw on
        /// the null frame before that.
        /// </summary>
        private int _connectorId = -1;
        private IConnectorEditorFrame _connectorEditorFrame = null;

        #region IExpansionParameterRules Members

        public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
        {
            this._connectorEditorFrame = connectorEditorFrame;
            this._connectorId = connectorId;
        }

        public bool CheckRules(long parameterId, string fieldName, object value)
        {
            return true;
        }

        public bool IsEnabled(long parameterId, string fieldName)
        {
            IParameter param = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(parameterId);

            switch (param.Id)
            {
                case Constants.ParameterWdgTime:
                    IParameter wdgEnabled = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(Constants.ParameterWdgEnabled);
                    // The comparison is upper-cased, so "false", "False" and "FALSE" all disable
                    // the watchdog time, while any other text, including an empty value, leaves it
                    // enabled.
                    if (wdgEnabled.Value.ToUpper() == System.Boolean.FalseString.ToUpper())
                        return false;
                    break;
            }
            return true;
        }

        public void SaveValue(long parameterId, string fieldName, object value)
        {
            IConnector connector = _connectorEditorFrame.GetConnector(_connectorId, true);

            IParameter param = connector.HostParameterSet.GetParameter(parameterId);

            // A baud rate value that is not IFixedChoiceData is dropped and the parameter keeps
            // its old value; other parameters take the value's string form.
            if(parameterId == Constants.ParameterBaudRate)
            {
                IFixedChoiceData fixedChoice = value as IFixedChoiceData;
                if(fixedChoice != null)
                {
                    param.Value = fixedChoice.Value;
                    return;
                }
            }
            else
            {
                param.Value = value.ToString();
            }
        }

        public event ParameterModified parameterModified;

        #endregion

        #region IDeviceCustomButton Members

        public void OnClick()
        {
        }

        public string Text()
        {
            return string.Empty;
        }

        public bool Visible()
        {
            return false;
        }

        #endregion
    }
}
