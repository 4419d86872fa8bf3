/*
 * Applies the editor rules for a counter module. Each call first goes to TM5Helper, and the local
 * cases run only when the helper does not report the request handled. CheckRules range-checks the
 * cycle time against the parameter's own limits. SaveValue stores the cycle time or one of two
 * status choices, and each status choice adds or removes a group of I/O mapping parameters.
 * Initialize must be called first, since every method reads the stored frame and connector id.
 */
using _3S.CoDeSys.DeviceObject;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.Controls;
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys;
using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;
using Zallanex.Automation.OEM.M258Common;

namespace Zallanex.Automation.OEM.TM5.rules
{
   /// <summary>
   /// TM5 Module Top Rules.
   /// This class implements rules TM5 Module top.
   /// </summary>
   [TypeGuid("{1BDD5C4B-1D41-49ac-8DDB-CF8EB7B19DE1}")]
   class TM5SEHSC1Rules : IExpansionParameterRules
   {
      #region Variables
      /// <summary>
      /// Set by Initialize; until then the frame is null and the connector id is -1.
      /// </summary>
      IConnectorEditorFrame _connectorEditorFrame;

      private int _connectorId = -1;
      #endregion

      #region Methods

      /// <summary>
      /// Forwarded to TM5Helper.SaveValue; no other code in this class raises it.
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
         // When the helper reports the request handled, its out result is returned and the local
         // check is skipped.
         if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out result))
         {
            return result;
         }

         IConnector connector = _connectorEditorFrame.GetConnector(_connectorId, false);
         IParameterSet ps = connector.HostParameterSet;
         IParameter currentParameter = ps.GetParameter(id);

         switch (currentParameter.Id)
         {
            case TM5SEHSCConstants.CycleTimeId:
               long minValue, maxValue, currentValue;
               // TryParse leaves 0 on failure and its return is ignored, so unreadable limits or
               // value text count as 0. With min "1" and max "1000", a value of "abc" becomes 0
               // and fails; with a min of "0", it would pass.
               long.TryParse(currentParameter.MinValue, out minValue);
               long.TryParse(currentParameter.MaxValue, out maxValue);
               // The check uses the value's ToString text, while SaveValue reads the same value as
               // a range cell.
               long.TryParse(value.ToString(), out currentValue);
               return ((minValue <= currentValue) && (currentValue <= maxValue));
         }
         // Ids other than the cycle time are accepted without a check.
         return true;
      }

      public bool IsEnabled(long parameterId, string fieldName)
      {
         bool result;
         if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out result))
         {
            return result;
         }
         return true;
      }

      public void SaveValue(long parameterId, string fieldName, object value)
      {
         // When the helper has saved the value itself, this method stops here.
         if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
         {
            return;
         }

         IConnector connector = _connectorEditorFrame.GetConnector(_connectorId, true);
         IParameterSet ps = connector.HostParameterSet;
         IParameter currentParameter = ps.GetParameter(parameterId);

         switch (currentParameter.Id)
         {
            // A value that is not a range cell is ignored, leaving the stored cycle time
            // unchanged.
            case TM5SEHSCConstants.CycleTimeId:
               Range32CellTreeTableViewCellData valueCyclicDisableSc = value as Range32CellTreeTableViewCellData;
               if (valueCyclicDisableSc != null)
               {
                  currentParameter.Value = valueCyclicDisableSc.Value;
               }
               break;
            case TM5SEHSCConstants.StatusInformationId:
               IFixedChoiceData valueCoudHigRate = value as IFixedChoiceData;
               if (valueCoudHigRate != null)
               {
                  currentParameter.Value = valueCoudHigRate.Value;
                  // Choosing EnumOff removes all four status mapping parameters together; any
                  // other choice adds the same four, so they are always switched as a set.
                  if (currentParameter.Value == TM5SEHSCConstants.EnumOff)  // Disable
                  {
                     Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SEHSCConstants.ABRpositionId);
                     Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SEHSCConstants.TargetABRpositionId);
                     Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SEHSCConstants.ErrorInfoId);
                     Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SEHSCConstants.PowerSupplyId);
                  }
                  else
                  {
                     Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SEHSCConstants.ABRpositionId);
                     Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SEHSCConstants.TargetABRpositionId);
                     Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SEHSCConstants.ErrorInfoId);
                     Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SEHSCConstants.PowerSupplyId);
                  }
               }
               break;
            case TM5SEHSCConstants.DigitalStatusinformationId:
               IFixedChoiceData valueRotRefRevSigHigRat = value as IFixedChoiceData;
               if (valueRotRefRevSigHigRat != null)
               {
                  currentParameter.Value = valueRotRefRevSigHigRat.Value;
                  // EnumOff removes the digital inputs mapping and any other choice adds it; a
                  // value that is not a fixed choice changes nothing.
                  if (currentParameter.Value == TM5SEHSCConstants.EnumOff)  // Disable
                  {
                     Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SEHSCConstants.DigitalInputsId);
                  }
                  else
                  {
                     Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SEHSCConstants.DigitalInputsId);
                  }
               }
               break;
         }
      }

      #endregion
   }
}
