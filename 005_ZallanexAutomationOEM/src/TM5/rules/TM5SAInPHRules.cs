/*
 * Provides parameter rules for a TM5SAInPH module's connector in the device editor. Initialize
 * must run first, because every other method reads the stored frame and connector id. CheckRules
 * and IsEnabled defer to TM5Helper and allow anything it does not handle, and SaveValue lets
 * TM5Helper try first before handling this module's own settings. The cycle counter setting adds
 * or removes its I/O mapping entry. The filter and sensor-type choices are encoded into fields of
 * configuration output parameters, each channel's temperature mapping entry is adjusted, and
 * parameterModified is raised for the rewritten configuration parameter.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;

using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;

using System;

namespace Zallanex.Automation.OEM.TM5.rules
{
  /// <summary>
  /// TM5SAInPH rules.
  /// </summary>
  [TypeGuid("{CC952076-66FE-46eb-AC74-FC48F6380000}")]
  internal class TM5SAInPHRules : IExpansionParameterRules, IBaseDeviceParameterRules
  {
    #region IParameterRules implementation

    /// <summary>
    /// Raised with a configuration parameter after its value is rewritten, and also passed to
    /// TM5Helper.SaveValue.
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
      if (TM5Helper.CheckRules(_connectorEditorFrame, _connectorId, id, value, out result))
        return result;
      // Ids that TM5Helper does not validate are always accepted.
      return true;
    }

    public bool IsEnabled(long parameterId, string fieldName)
    {
      bool result;
      if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out result))
        return result;
      // Parameters without a helper rule stay enabled.
      return true;
    }

    public void SaveValue(long parameterId, string fieldName, object value)
    {
      // When TM5Helper handled the id, the value is already saved, so the module-specific handling
      // below is skipped.
      if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
        return;
      IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);
      switch (parameter.Id)
      {
          case TM5SAInPHConstants.IoCycleCounterId: // Filtering
              {
                  IFixedChoiceData choiseData = value as IFixedChoiceData;
                  if (choiseData != null)
                  {
                      parameter.Value = choiseData.Value;

                      // Any choice other than "0" enables the counter and adds its mapping entry,
                      // and "0" removes it. A value that is not IFixedChoiceData is ignored.
                      if (parameter.Value != "0")
                      {
                          Zallanex.Automation.OEM.M258Common.Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SAInPHConstants.MappingIOCycleCounterId);
                      }
                      else
                      {
                          Zallanex.Automation.OEM.M258Common.Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SAInPHConstants.MappingIOCycleCounterId);
                      }
                  }
              }
              break;
          case TM5SAInPHConstants.InputFilterId: // Input filter
          case TM5SAInPHConstants.SensorType00Id: // Sensor Type Channel0
          case TM5SAInPHConstants.SensorType01Id: // Sensor Type Channel1
          case TM5SAInPHConstants.SensorType02Id: // Sensor Type Channel2
          case TM5SAInPHConstants.SensorType03Id: // Sensor Type Channel3
              {
                  IFixedChoiceData choiseData = value as IFixedChoiceData;
                  if (choiseData != null)
                  {
                      // The parameter takes the new choice before encoding. A choice that
                      // GetInfosToWrite rejects therefore throws after the parameter has changed
                      // but before the configuration parameter is written.
                      parameter.Value = choiseData.Value;
                      long configId;
                      ushort byteStart, byteEnd, valueToWrite;

                      // For example, SensorType02Id with choice "1" yields ConfigOutput01Id,
                      // positions 8 to 11 and ConfSensorTypePT1000.
                      GetInfosToWrite(parameter.Id, choiseData.Value, out configId, out byteStart, out byteEnd, out valueToWrite);
                      IParameter configParameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(configId);
                      Zallanex.Automation.OEM.M258Common.Tools.WriteConfigurationOutputValue(configParameter, byteStart, byteEnd, valueToWrite);

                      parameterModified(configParameter, string.Empty);
                  }
              }
              break;
      }
    }
    #endregion

    #region Private Methods

    /// <summary>
    /// Maps the sensor-type choice strings "0" to "4" to their configuration codes. Any other
    /// string throws.
    /// </summary>
    private ushort GetSensorTypeValue(string sensorTypeEnum)
    {
        switch (sensorTypeEnum)
        {
            case "0":
                return TM5SAInPHConstants.ConfSensorTypePT100;
            case "1":
                return TM5SAInPHConstants.ConfSensorTypePT1000;
            case "2":
                return TM5SAInPHConstants.ConfSensorType4500;
            case "3":
                return TM5SAInPHConstants.ConfSensorType2250;
            case "4":
                return TM5SAInPHConstants.ConfSensorTypeOff;
            default:
                throw new Exception(string.Format("Wrong value {0} found in Sensor Type Parameter.", sensorTypeEnum));
        }
    }

    /// <summary>
    /// Maps the input filter choice strings "0" to "7" to their configuration codes. Any other
    /// string throws.
    /// </summary>
    private ushort GetInputFilterValue(string inputFilterEnum)
    {
        switch (inputFilterEnum)
        {
            case "0":
                return TM5SAInPHConstants.ConfInputFilter66ms;
            case "1":
                return TM5SAInPHConstants.ConfInputFilter40ms;
            case "2":
                return TM5SAInPHConstants.ConfInputFilter33ms;
            case "3":
                return TM5SAInPHConstants.ConfInputFilter20ms;
            case "4":
                return TM5SAInPHConstants.ConfInputFilter16ms;
            case "5":
                return TM5SAInPHConstants.ConfInputFilter10ms;
            case "6":
                return TM5SAInPHConstants.ConfInputFilter02ms;
            case "7":
                return TM5SAInPHConstants.ConfInputFilter01ms;
            default:
                throw new Exception(string.Format("Wrong value {0} found in Input Filter Parameter.", inputFilterEnum));
        }
    }

    /// <summary>
    /// Chooses the configuration parameter, field bounds and encoded value for a filter or
    /// sensor-type edit, and for sensor types also updates the channel's temperature mapping entry.
    /// The filter uses positions 0 to 3 of ConfigOutput00Id, and sensor channel n uses positions 4n
    /// to 4n+3 of ConfigOutput01Id. Any other id throws.
    /// </summary>
    private void GetInfosToWrite(long parameterID, string value, out long configID, out ushort byteBegin, out ushort byteEnd, out ushort valueWrite)
    {
        long typeParamID = 0;
        switch (parameterID)
        {
            case TM5SAInPHConstants.InputFilterId: // Input filter
                configID = TM5SAInPHConstants.ConfigOutput00Id;
                byteBegin = 0;
                byteEnd = 3;
                valueWrite = GetInputFilterValue(value);
                break;

            case TM5SAInPHConstants.SensorType00Id: // Sensor Type Channel0
                configID = TM5SAInPHConstants.ConfigOutput01Id;
                byteBegin = 0;
                byteEnd = 3;
                valueWrite = GetSensorTypeValue(value);
                typeParamID = TM5SAInPHConstants.Temperature00Id;
                break;

            case TM5SAInPHConstants.SensorType01Id: // Sensor Type Channel1
                configID = TM5SAInPHConstants.ConfigOutput01Id;
                byteBegin = 4;
                byteEnd = 7;
                valueWrite = GetSensorTypeValue(value);
                typeParamID = TM5SAInPHConstants.Temperature01Id;
                break;

            case TM5SAInPHConstants.SensorType02Id: // Sensor Type Channel2
                configID = TM5SAInPHConstants.ConfigOutput01Id;
                byteBegin = 8;
                byteEnd = 11;
                valueWrite = GetSensorTypeValue(value);
                typeParamID = TM5SAInPHConstants.Temperature02Id;
                break;

            case TM5SAInPHConstants.SensorType03Id: // Sensor Type Channel3
                configID = TM5SAInPHConstants.ConfigOutput01Id;
                byteBegin = 12;
                byteEnd = 15;
                valueWrite = GetSensorTypeValue(value);
                typeParamID = TM5SAInPHConstants.Temperature03Id;
                break;

            default:
                throw new Exception(string.Format("ParameterId {0} not found.", parameterID));
        }
        // typeParamID stays 0 for the input filter, so only sensor-type edits touch the mapping.
        if (typeParamID != 0)
        {
            // Choice "4" is the one GetSensorTypeValue maps to ConfSensorTypeOff, and it removes
            // the channel's temperature entry.
            if (value == "4")
            {
                Zallanex.Automation.OEM.M258Common.Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, typeParamID);
            }
            else
            {
                // For analogic inputs the type is added depending of the sensortype
                if (valueWrite == 2 || valueWrite == 3)
                {
                    Zallanex.Automation.OEM.M258Common.Tools.ReplaceIOMappingParameter(_connectorEditorFrame, _connectorId, typeParamID, "std:INT");
                }
                if (valueWrite == 5 || valueWrite == 6)
                {
                    Zallanex.Automation.OEM.M258Common.Tools.ReplaceIOMappingParameter(_connectorEditorFrame, _connectorId, typeParamID, "std:UINT");
                }
            }
        }
    }
    #endregion
    #region Private Variables

    /// <summary>
    /// Stays -1 until Initialize sets it.
    /// </summary>
    int _connectorId = -1;
    private IConnectorEditorFrame _connectorEditorFrame;

    #endregion
  }
}
