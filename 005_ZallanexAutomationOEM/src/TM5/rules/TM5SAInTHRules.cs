/*
 * Applies the editor rules for a temperature input module. Checks and enables go only to
 * TM5Helper, and everything accepted by default when the helper does not handle them. Saving a
 * value does two things: it stores the user's choice on the parameter, and it writes the value
 * that choice stands for into part of one of three configuration-output parameters.
 * GetInfosToWrite chooses which configuration output to use, the positions to write and the value,
 * using three lookup methods. It also adds or removes per-channel I/O mapping parameters. Other
 * choices switch mappings for the cycle counter and the external compensation temperature.
 */
using System;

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
   /// TM5SAInTH Rules.
   /// This class implements rules for TM5SAInTH.
   /// </summary>
   [TypeGuid("{5BC858FD-46CA-4f31-9F71-27D2015EDB3A}")]
   class TM5SAInTHRules : IExpansionParameterRules
   {
      #region Variables
      /// <summary>
      /// Stored by Initialize, which must be called before any rule; the connector id stays -1
      /// until then.
      /// </summary>
      IConnectorEditorFrame _connectorEditorFrame;

      private int _connectorId = -1;
      #endregion

      #region Methods

      /// <summary>
      /// Passed to TM5Helper.SaveValue and also invoked directly after a configuration output is
      /// written.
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
         // A true return means the helper answered and its out result is used; otherwise every
         // value is accepted.
         if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out result))
         {
            return result;
         }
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
         // The parameter is fetched before the helper call so it is at hand both in the
         // helper-handled branch and in the switch below.
         IConnector connector = _connectorEditorFrame.GetConnector(_connectorId, true);
         IParameterSet ps = connector.HostParameterSet;
         IParameter currentParameter = ps.GetParameter(parameterId);

         // Even when the helper saves the value, a FunctionModelId change still has to toggle the
         // external compensation temperature mapping, which is done here before returning.
         if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
         {
            if (currentParameter.Id == TM5SAInTHConstants.FunctionModelId)
            {
               // The value is read as it stands after the helper's save: "0" removes the mapping,
               // and any other value adds it.
               if (currentParameter.Value != "0")  // Disable
               {
                  Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SAInTHConstants.ExternalCompensationTemperatureId);
               }
               else
               {
                  Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SAInTHConstants.ExternalCompensationTemperatureId);
               }
            }
            return;
         }

         switch (currentParameter.Id)
         {
            // The cycle counter choice only stores the value and switches its mapping; a non-"0"
            // choice adds MappingIOCycleCounterId, and "0" removes it.
            case TM5SAInTHConstants.IoCycleCounterId:
               IFixedChoiceData valueUChannelConfiguration = value as IFixedChoiceData;
               if (valueUChannelConfiguration != null)
               {
                  currentParameter.Value = valueUChannelConfiguration.Value;
                  if (currentParameter.Value != "0")  // Disable
                  {
                     Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SAInTHConstants.MappingIOCycleCounterId);
                  }
                  else
                  {
                     Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SAInTHConstants.MappingIOCycleCounterId);
                  }
               }
               break;
            // Every id listed here has a matching case in GetInfosToWrite, so that method's
            // default throw is not reached from this path.
            case TM5SAInTHConstants.InputFilterId:
            case TM5SAInTHConstants.SensorTypeId:
            case TM5SAInTHConstants.EnableChannel00Id:
            case TM5SAInTHConstants.EnableChannel01Id:
            case TM5SAInTHConstants.EnableChannel02Id:
            case TM5SAInTHConstants.EnableChannel03Id:
            case TM5SAInTHConstants.EnableChannel04Id:
            case TM5SAInTHConstants.EnableChannel05Id:
            case TM5SAInTHConstants.InputEnvironmentId:
               IFixedChoiceData valueDInputFilterEn = value as IFixedChoiceData;
               if (valueDInputFilterEn != null)
               {
                  currentParameter.Value = valueDInputFilterEn.Value;
                  long configId;
                  ushort byteBegin, byteEnd, val;
                  // The output arguments name the configuration-output parameter and the span and
                  // value to write; for enable channels the call also switches the channel's
                  // mapping.
                  GetInfosToWrite(currentParameter.Id, valueDInputFilterEn.Value, out configId, out byteBegin, out byteEnd, out val);
                  // The configuration parameter is looked up afresh by the id GetInfosToWrite
                  // returned, separately from currentParameter.
                  var tmpParam = _connectorEditorFrame.GetConnector(_connectorId, true)
                     .HostParameterSet.GetParameter(configId);
                  Tools.WriteConfigurationOutputValue(tmpParam, byteBegin, byteEnd, val);

                  // Listeners are told about the configuration parameter, not the edited one,
                  // because that is the parameter whose content this save changed.
                  parameterModified(tmpParam, string.Empty);
               }
               break;
         }
      }

      /// <summary>
      /// Turns the stored enum text "0" to "7" into the constant for the matching filter setting;
      /// any other text throws.
      /// </summary>
      ushort GetInputFilterValue(string inputFilterEnum)
      {
         switch (inputFilterEnum)
         {
            case "0":
               return TM5SAInTHConstants.ConfInputFilter66ms;
            case "1":
               return TM5SAInTHConstants.ConfInputFilter40ms;
            case "2":
               return TM5SAInTHConstants.ConfInputFilter33ms;
            case "3":
               return TM5SAInTHConstants.ConfInputFilter20ms;
            case "4":
               return TM5SAInTHConstants.ConfInputFilter16ms;
            case "5":
               return TM5SAInTHConstants.ConfInputFilter10ms;
            case "6":
               return TM5SAInTHConstants.ConfInputFilter02ms;
            case "7":
               return TM5SAInTHConstants.ConfInputFilter01ms;
         }
         throw new Exception(string.Format("Wrong value {0} found in Input Filter Parameter.", inputFilterEnum));
      }

      /// <summary>
      /// Turns the enum text "0" to "5" into the channel configuration constant; any other text,
      /// including an empty one, throws.
      /// </summary>
      ushort GetChannelConfigValue(string channelConfigEnum)
      {
         switch (channelConfigEnum)
         {
            case "0":
               return TM5SAInTHConstants.ConfChannelConfigJ;
            case "1":
               return TM5SAInTHConstants.ConfChannelConfigK;
            case "2":
               return TM5SAInTHConstants.ConfChannelConfigN;
            case "3":
               return TM5SAInTHConstants.ConfChannelConfigS;
            case "4":
               return TM5SAInTHConstants.ConfChannelConfig32k;
            case "5":
               return TM5SAInTHConstants.ConfChannelConfig64k;
         }
         throw new Exception(string.Format("Wrong value {0} found in Channel Configuration Parameter.", channelConfigEnum));
      }

      /// <summary>
      /// Only "0" and "1" are valid; anything else throws with the offending text in the message.
      /// </summary>
      ushort GetOffOnValue(string offOnEnum)
      {
         switch (offOnEnum)
         {
            case "0":   // Off
               return TM5SAInTHConstants.ConfOff;
            case "1":   // On
               return TM5SAInTHConstants.ConfOn;
         }
         throw new Exception(string.Format("Wrong value {0} found in Off / On Parameter.", offOnEnum));
      }

      /// <summary>
      /// Chooses the configuration output, the positions byteBegin to byteEnd and the value for one
      /// parameter. For example, EnableChannel03Id with "1" gives ConfigOutput02Id, positions 3 to
      /// 3 and ConfOn, and it adds the Temperature03Id mapping.
      /// </summary>
      void GetInfosToWrite(long parameterID, string value, out long configID, out ushort byteBegin, out ushort byteEnd, out ushort valueWrite)
      {
         // Stays 0 for ids that have no mapping parameter of their own, so the toggle at the end
         // is skipped for them.
         long paramMapID = 0;

         switch (parameterID)
         {
            case TM5SAInTHConstants.InputFilterId:   // Input Filter
               {
                  // Input filter and input environment share ConfigOutput00Id and use positions 0
                  // to 3 and 4 to 7 of it.
                  configID = TM5SAInTHConstants.ConfigOutput00Id;
                  byteBegin = 0;
                  byteEnd = 3;
                  valueWrite = GetInputFilterValue(value);
                  break;
               }
            case TM5SAInTHConstants.InputEnvironmentId:
               {
                  configID = TM5SAInTHConstants.ConfigOutput00Id;
                  byteBegin = 4;
                  byteEnd = 7;
                  // The environment value is written as the enum text parsed to a number, with no
                  // lookup, so that text must fit in a ushort.
                  valueWrite = ushort.Parse(value);
                  break;
               }
            case TM5SAInTHConstants.SensorTypeId:   // Channel Configuration
               {
                  configID = TM5SAInTHConstants.ConfigOutput01Id;
                  byteBegin = 0;
                  byteEnd = 3;
                  valueWrite = GetChannelConfigValue(value);
                  break;
               }
            case TM5SAInTHConstants.EnableChannel00Id:
               {
                  // The six enable channels share ConfigOutput02Id, and channel n uses position n
                  // alone.
                  configID = TM5SAInTHConstants.ConfigOutput02Id;
                  byteBegin = 0;
                  byteEnd = 0;
                  valueWrite = GetOffOnValue(value);
                  paramMapID = TM5SAInTHConstants.Temperature00Id;
                  break;
               }
            case TM5SAInTHConstants.EnableChannel01Id:
               {
                  configID = TM5SAInTHConstants.ConfigOutput02Id;
                  byteBegin = 1;
                  byteEnd = 1;
                  valueWrite = GetOffOnValue(value);
                  paramMapID = TM5SAInTHConstants.Temperature01Id;
                  break;
               }
            case TM5SAInTHConstants.EnableChannel02Id:
               {
                  configID = TM5SAInTHConstants.ConfigOutput02Id;
                  byteBegin = 2;
                  byteEnd = 2;
                  valueWrite = GetOffOnValue(value);
                  paramMapID = TM5SAInTHConstants.Temperature02Id;
                  break;
               }
            case TM5SAInTHConstants.EnableChannel03Id:
               {
                  configID = TM5SAInTHConstants.ConfigOutput02Id;
                  byteBegin = 3;
                  byteEnd = 3;
                  valueWrite = GetOffOnValue(value);
                  paramMapID = TM5SAInTHConstants.Temperature03Id;
                  break;
               }
            case TM5SAInTHConstants.EnableChannel04Id:
               {
                  configID = TM5SAInTHConstants.ConfigOutput02Id;
                  byteBegin = 4;
                  byteEnd = 4;
                  valueWrite = GetOffOnValue(value);
                  paramMapID = TM5SAInTHConstants.Temperature04Id;
                  break;
               }
            case TM5SAInTHConstants.EnableChannel05Id:
               {
                  configID = TM5SAInTHConstants.ConfigOutput02Id;
                  byteBegin = 5;
                  byteEnd = 5;
                  valueWrite = GetOffOnValue(value);
                  paramMapID = TM5SAInTHConstants.Temperature05Id;
                  break;
               }
            default:
               // An unknown id throws and leaves no out values assigned to the caller.
               throw new Exception(string.Format("ParameterId {0} not found.", parameterID));
         }

         // On a channel enable, the same "0" or "1" text both writes ConfOff or ConfOn and decides
         // whether that channel's temperature mapping is removed or added.
         if(paramMapID != 0)
         {
            if (value != "0")  // Disable
            {
               Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, paramMapID);
            }
            else
            {
               Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, paramMapID);
            }
         }
      }

      #endregion
   }
}
