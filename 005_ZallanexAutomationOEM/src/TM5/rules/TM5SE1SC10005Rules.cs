/*
 * Enforces parameter rules for one connector of a module with SSI settings and keeps one
 * configuration output value in step with those settings. Initialize must run first, because every
 * method reaches the connector through the stored frame and id. Validation ties the total and the
 * valid SSI bit lengths together so that the valid length may not exceed the total. Saving the
 * clock rate, the data format, the monoflop check or either bit length makes
 * CalculateConfigAdvanced rebuild one number from all five current settings, which WriteConfig
 * stores in ConfigOutput00Id.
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
    [TypeGuid("{BDE1BD5B-8D7C-456c-A969-7C7E222A0D6F}")]
    class TM5SE1SC10005Rules : IExpansionParameterRules, IBaseDeviceParameterRules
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
        /// The helper takes priority; only the two bit lengths get extra checks here, and
        /// everything else passes.
        /// </summary>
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
                case TM5SE1SC10005Constants.TotalSsiBitLengthId:
                    {
                        // Text that does not parse leaves current at 0, which then goes through
                        // the same range check as any number.
                        Int64.TryParse(value.ToString(), out long current);
                        if (!TM5SE1SC10005Constants.SsiBitLength.IsValid(current))
                            return false;

                        IParameter dataLength = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(TM5SE1SC10005Constants.ValidSsiBitLengthId);
                        Int64.TryParse(dataLength.Value, out long dataLengthValue);
                        // Example: a total of 25 with a stored valid length of 13 passes; a total
                        // of 12 fails, because 13 would exceed it.
                        return dataLengthValue <= current;
                    }

                // This is the mirror of the check above, with the new value on the smaller side of
                // the comparison.
                case TM5SE1SC10005Constants.ValidSsiBitLengthId:
                    {
                        Int64.TryParse(value.ToString(), out long current);
                        if (!TM5SE1SC10005Constants.SsiBitLength.IsValid(current))
                            return false;

                        IParameter bitLength = _connectorEditorFrame.GetConnector(_connectorId, false).HostParameterSet.GetParameter(TM5SE1SC10005Constants.TotalSsiBitLengthId);
                        Int64.TryParse(bitLength.Value, out long bitLengthValue);
                        return current <= bitLengthValue;
                    }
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
            // When the helper has stored the value, the configuration output is not rebuilt here.
            if (TM5Helper.SaveValue(this._connectorEditorFrame, this._connectorId, parameterId, value, this.parameterModified))
            {
                return;
            }

            IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);
            switch (parameter.Id)
            {
                case TM5SE1SC10005Constants.ClockRateId:
                case TM5SE1SC10005Constants.DataFormatId:
                case TM5SE1SC10005Constants.MonoflopCheckId:
                    if (!(value is IFixedChoiceData fixedChoiceData_))
                        return;

                    // The value is stored before the rebuild because CalculateConfigAdvanced reads
                    // every setting back from the parameter set, including this one.
                    parameter.Value = fixedChoiceData_.Value;
                    WriteConfig(TM5SE1SC10005Constants.ConfigOutput00Id, this.CalculateConfigAdvanced().ToString());
                    break;

                case TM5SE1SC10005Constants.TotalSsiBitLengthId:
                case TM5SE1SC10005Constants.ValidSsiBitLengthId:
                    // Bit lengths arrive as range cell data; any other value type is ignored.
                    if (!(value is Range32CellTreeTableViewCellData rangeData))
                        return;

                    parameter.Value = rangeData.Value;
                    WriteConfig(TM5SE1SC10005Constants.ConfigOutput00Id, this.CalculateConfigAdvanced().ToString());
                    break;
            }
        }

        /// <summary>
        /// A parameter that is not found is skipped silently; otherwise the value is stored and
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
        /// Adds the lookup codes for the clock rate, data format and monoflop check to the total
        /// bit length shifted left by 8 and to the valid bit length. Example: a total of 25 and a
        /// valid length of 13 contribute 25 &lt;&lt; 8 = 6400 plus 13, that is 6413, on top of the
        /// three codes.
        /// </summary>
        private long CalculateConfigAdvanced()
        {
            long ret = 0;

            IParameter param = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(TM5SE1SC10005Constants.ClockRateId);
            ret += TM5SE1SC10005Constants.Data.Baudrate[param.Value];

            param = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(TM5SE1SC10005Constants.DataFormatId);
            ret += TM5SE1SC10005Constants.Data.DataFormat[param.Value];

            param = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(TM5SE1SC10005Constants.MonoflopCheckId);
            ret += TM5SE1SC10005Constants.Data.MonoflopSSI[param.Value];

            param = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(TM5SE1SC10005Constants.TotalSsiBitLengthId);
            // Int64.Parse throws if the stored text is not a number, unlike the TryParse calls in
            // CheckRules.
            ret += Int64.Parse(param.Value) << 8;

            param = this._connectorEditorFrame.GetConnector(this._connectorId, true).HostParameterSet.GetParameter(TM5SE1SC10005Constants.ValidSsiBitLengthId);
            ret += Int64.Parse(param.Value);

            return ret;
        }
        #endregion
    }
}
