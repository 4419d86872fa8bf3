/*
 * Supplies the parameter-editor rules for one expansion module: it checks, enables and saves
 * values, and sets the order in which parameters are shown. Each public rule call first offers the
 * request to TM5Helper and uses the helper's answer when the helper reports the request handled.
 * Only requests the helper does not handle reach the module-specific switch statements. Initialize
 * must run first, because every rule reads the stored editor frame and connector id. Saving either
 * of the two status-info choices adds or removes a matching dynamic I/O mapping parameter, and
 * FilterParameters returns parameters in a fixed order that is built once per instance.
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

namespace Zallanex.Automation.OEM.Modules.CompactIO.TM5C12D8T
{
   /// <summary>
   /// TM5C12D8T Top Rules.
   /// This class implements rules TM5C12D8T Module top.
   /// </summary>
   [TypeGuid("{AC35C906-A384-49ec-B1BA-FACD67506DB6}")]
   class Rules : IExpansionParameterRules, IDeviceParameterSetSorting
   {
      #region Variables
      /// <summary>
      /// Editor frame and connector id stored by Initialize; until Initialize runs, the frame is
      /// null and the id is -1.
      /// </summary>
      IConnectorEditorFrame _connectorEditorFrame;
      private int _connectorId = -1;
      /// <summary>
      /// Maps display position (0, 1, 2, ...) to parameter id; InitializeDictionary fills it once
      /// and FilterParameters reads it in key order.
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
          // A true return means the helper took the request and its out result is the answer;
          // false falls through to the filter checks below.
          if (TM5.rules.TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out result))
          {
             return result;
          }

          IConnector connector = _connectorEditorFrame.GetConnector(_connectorId, false);
          IParameterSet ps = connector.HostParameterSet;
          IParameter currentParameter = ps.GetParameter(id);

          // Only the three filter parameters are range checked; any other id is accepted.
          switch (currentParameter.Id)
          {
             case Constants.FilterOne.FilterId:
             case Constants.FilterTwo.FilterId:
             case Constants.FilterThree.FilterId:
                Range32CellTreeTableViewCellData val = value as Range32CellTreeTableViewCellData;
                // A value that is not a range cell is rejected rather than checked.
                if (val == null) return false;
                // The limits come from the parameter's own MinValue and MaxValue text and must
                // parse as integers, as must the cell text. Both bounds are inclusive: with min
                // "0" and max "250", a cell of "300" gives false and "250" gives true.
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

          // Ids outside these cases are ignored and the parameter is left unchanged.
          switch (currentParameter.Id)
          {
             case Constants.FilterOne.FilterId:
             case Constants.FilterTwo.FilterId:
             case Constants.FilterThree.FilterId:
                Range32CellTreeTableViewCellData valueUPulseWidth = value as Range32CellTreeTableViewCellData;
                currentParameter.Value = valueUPulseWidth.Value;
                break;

             case Constants.StatusInfoOne.StatusInfoId:
             case Constants.StatusInfoTwo.StatusInfoId:
                IFixedChoiceData valueChaXStatusInfoSel = value as IFixedChoiceData;
                currentParameter.Value = valueChaXStatusInfoSel.Value;

                // Each status-info parameter drives its own dynamic parameter, so the stored
                // choice is passed on right after it is written.
                if (currentParameter.Id == Constants.StatusInfoOne.StatusInfoId) // Channel B
                {
                   UpdateTypeDynamicParameter(Constants.StatusInfoOne.DynamicParameterId, currentParameter.Value);
                }
                else // Channel C 0x8000007E
                {
                   UpdateTypeDynamicParameter(Constants.StatusInfoTwo.DynamicParameterId, currentParameter.Value);
                }
                break;
          }
      }

      /// <summary>
      /// Choice "1" adds the given I/O mapping parameter; any other choice, including "0", removes
      /// it.
      /// </summary>
      private void UpdateTypeDynamicParameter(long parameterId, string statusInfoValue)
      {
         if (statusInfoValue == "1")   // PWM/NLD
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
          // Because Dictionary.Add throws on a duplicate key, this guard stops the entries from
          // being added a second time on later calls.
          if (parameterDisplayOrder.Count > 0)
              return;
          // Keys run from 0 to 16 with no gaps, which the index loop in FilterParameters depends
          // on; to add an entry, insert a line where it belongs, since i++ numbers them in line
          // order.
          int i = 0;
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.FunctionModelId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.NodeNumberId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockId);
          parameterDisplayOrder.Add(i++, Constants.FilterOne.FilterId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.SensorActuatorConsumptionSlot0Id);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot1Id);
          parameterDisplayOrder.Add(i++, Constants.FilterTwo.FilterId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.SensorActuatorConsumptionSlot1Id);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot2Id);
          parameterDisplayOrder.Add(i++, Constants.FilterThree.FilterId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.SensorActuatorConsumptionSlot2Id);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot3Id);
          parameterDisplayOrder.Add(i++, Constants.StatusInfoOne.StatusInfoId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.SensorActuatorConsumptionSlot3Id);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.TerminalBlockSlot4Id);
          parameterDisplayOrder.Add(i++, Constants.StatusInfoTwo.StatusInfoId);
          parameterDisplayOrder.Add(i++, TM5.rules.Constants.SensorActuatorConsumptionSlot4Id);
      }

      public List<IParameter> FilterParameters(IParameterSet parameterSet)
      {
          List<IParameter> retList = new List<IParameter>();

          InitializeDictionary();

          // Parameters missing from the given set are skipped, so the result holds only existing
          // ones in the order listed; any parameter not listed here is never returned.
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
