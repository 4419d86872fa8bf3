/*
 * Supplies the parameter-editor rules for one expansion module: it checks, enables and saves
 * values, and sets the order in which parameters are shown. Every public rule call first goes to
 * TM5Helper, and the code here runs only when the helper does not report the request handled.
 * Initialize must run before any rule, because each rule reads the stored frame and connector id.
 * Two filter parameters are range checked and saved. Three status-info choices each add or remove
 * their own dynamic I/O mapping parameter. FilterParameters lists parameters in a fixed order that
 * is built on first use.
 */
using System.Collections.Generic;

using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Controls;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

namespace Zallanex.Automation.OEM.Modules.CompactIO.TM5C24D18T
{
   /// <summary>
   /// TM5C24D18T Top Rules.
   /// This class implements rules TM5C24D18T Module top.
   /// </summary>
   [TypeGuid("{FC4FCF86-1DD5-44d9-9CE1-87195EE7ABD5}")]
   class Rules : IExpansionParameterRules, IDeviceParameterSetSorting
   {
      #region Variables
      /// <summary>
      /// Set by Initialize; until then the frame is null and the connector id is -1.
      /// </summary>
      IConnectorEditorFrame _connectorEditorFrame;
      private int _connectorId = -1;
      /// <summary>
      /// Maps display position (0 to 14) to parameter id; it is filled once and read by index in
      /// FilterParameters.
      /// </summary>
      private Dictionary<int, long> parameterDisplayOrder = new Dictionary<int, long>(); 
      #endregion

      #region Methods

      /// <summary>
      /// Handed to TM5Helper.SaveValue so the helper can report the parameters it changes.
      /// </summary>
      public event ParameterModified parameterModified;

      public void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId)
      {
          _connectorEditorFrame = connectorEditorFrame;
          _connectorId = connectorId;
      }


      public bool CheckRules(long id, string fieldName, object value)
      {
          bool result;
          // When the helper reports the request handled, its out result is returned as is;
          // otherwise only the filter cases below are checked.
          if (TM5.rules.TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out result))
          {
             return result;
          }

          IConnector connector = _connectorEditorFrame.GetConnector(_connectorId, false);
          IParameterSet ps = connector.HostParameterSet;
          IParameter currentParameter = ps.GetParameter(id);

          switch (currentParameter.Id)
          {
             case Constants.Slot0.FilterId:
             case Constants.Slot1.FilterId:
                Range32CellTreeTableViewCellData val = value as Range32CellTreeTableViewCellData;
                // A value that is not a range cell fails the check.
                if (val == null) return false;
                // The limits and the cell text must all parse as integers. Both bounds are
                // inclusive: with min "1" and max "100", the cells "1" and "100" pass and "101"
                // fails.
                long min = long.Parse(currentParameter.MinValue);
                long max = long.Parse(currentParameter.MaxValue);
                long value_ = long.Parse(val.Value);
                return (value_ >= min) && (value_ <= max);
          }

         return true;
      }


      public bool IsEnabled(long parameterId, string fieldName)
      {
         bool result;
         if (TM5.rules.TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out result))
         {
            return result;
         }
         return true;
      }

      public void SaveValue(long parameterId, string fieldName, object value)
      {
          // When the helper has saved the value itself, nothing more is done here.
          if (TM5.rules.TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
          {
             return;
          }

         IConnector connector = _connectorEditorFrame.GetConnector(_connectorId, true);
         IParameterSet ps = connector.HostParameterSet;
         IParameter currentParameter = ps.GetParameter(parameterId);

          // Ids not listed here are ignored.
          switch (currentParameter.Id)
          {
             case Constants.Slot0.FilterId:
             case Constants.Slot1.FilterId:
                Range32CellTreeTableViewCellData valueUPulseWidth = value as Range32CellTreeTableViewCellData;
                currentParameter.Value = valueUPulseWidth.Value;
                break;

             case Constants.Slot2.StatusInfoId:
             case Constants.Slot3.StatusInfoId:
             case Constants.Slot4.StatusInfoId:
                IFixedChoiceData valueChaXStatusInfoSel = value as IFixedChoiceData;
                currentParameter.Value = valueChaXStatusInfoSel.Value;

                // Each of the three status-info slots is tied to its own dynamic parameter; the
                // final else covers Slot4.
                if (currentParameter.Id == Constants.Slot2.StatusInfoId) // Channel A
                {
                   UpdateTypeDynamicParameter(Constants.Slot2.DynamicParameterId, currentParameter.Value);
                }
                else if (currentParameter.Id == Constants.Slot3.StatusInfoId) // Channel B
                {
                   UpdateTypeDynamicParameter(Constants.Slot3.DynamicParameterId, currentParameter.Value);
                }
                else // Channel C 0x8000007E
                {
                   UpdateTypeDynamicParameter(Constants.Slot4.DynamicParameterId, currentParameter.Value);
                }
                break;
          }
      }

      private void UpdateTypeDynamicParameter(long parameterId, string statusInfoValue)
      {
         // Any choice other than Constants.Off adds the mapping parameter; Constants.Off removes
         // it.
         if (statusInfoValue != Constants.Off)   // Disable
         {
            Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, parameterId);
         }
         else
         {
            Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, parameterId);
         }
      }

      private void InitializeDictionary()
      {
          // This guard makes the method run its body only once per instance, which also avoids the
          // exception Dictionary.Add throws on a key that is already present.
          if (parameterDisplayOrder.Count > 0)
              return;
          // Keys are numbered 0 to 14 in line order by i++; FilterParameters walks them by index,
          // so the keys must stay gapless.
          int i = 0;
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.FunctionModelId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.NodeNumberId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockId);
          parameterDisplayOrder.Add(i++, Constants.Slot0.FilterId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot1Id);
          parameterDisplayOrder.Add(i++, Constants.Slot1.FilterId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot2Id);
          parameterDisplayOrder.Add(i++, Constants.Slot2.StatusInfoId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.SensorActuatorConsumptionSlot2Id);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot3Id);
          parameterDisplayOrder.Add(i++, Constants.Slot3.StatusInfoId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.SensorActuatorConsumptionSlot3Id);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot4Id);
          parameterDisplayOrder.Add(i++, Constants.Slot4.StatusInfoId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.SensorActuatorConsumptionSlot4Id);
      }

      public List<IParameter> FilterParameters(IParameterSet parameterSet)
      {
          List<IParameter> retList = new List<IParameter>();

          InitializeDictionary();

          // Ids the given set does not contain are skipped, so the list keeps the order above but
          // may be shorter than it.
          for (int i = 0; i < parameterDisplayOrder.Count; i++)
          {
              IParameter param = parameterSet.GetParameter(parameterDisplayOrder[i]);
              if (param != null)
                  retList.Add(param);
          }

          return retList;
      }
      #endregion
   }
}
