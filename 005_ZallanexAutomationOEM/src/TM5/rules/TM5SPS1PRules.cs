/*
 * Provides parameter rules for a TM5SPS1P module's connector in the device editor. Initialize must
 * be called first to store the frame and connector id that every method uses. Validation and
 * enabling defer to TM5Helper and otherwise allow the value. Saving also tries TM5Helper first;
 * otherwise only the status information setting is handled here, adding or removing the status
 * input entry of the I/O mapping as the setting turns on or off.
 */
using _3S.CoDeSys.Core.Components;
using _3S.CoDeSys.Controls.Controls;
using _3S.CoDeSys.DeviceEditor;
using _3S.CoDeSys.DeviceObject;

using Zallanex.Automation.OEM.IXMETORDeviceEditorInterfaces;


namespace Zallanex.Automation.OEM.TM5.rules
{
  /// <summary>
  /// TM5SPS1P rules.
  /// </summary>
  [TypeGuid("{8DB3976A-E091-48fd-AAE2-19EA77C351A9}")]
  internal class TM5SPS1PRules : IExpansionParameterRules, IBaseDeviceParameterRules
  {
    #region IParameterRules implementation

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
      return true;
    }

    public bool IsEnabled(long parameterId, string fieldName)
    {
      bool result;
      if (TM5Helper.IsEnabled(_connectorEditorFrame, _connectorId, parameterId, out result))
        return result;
      return true;
    }

    public void SaveValue(long parameterId, string fieldName, object value)
    {
      // A true return means TM5Helper saved the value, so nothing else is done.
      if (TM5Helper.SaveValue(_connectorEditorFrame, _connectorId, parameterId, value, parameterModified))
        return;
      IParameter parameter = _connectorEditorFrame.GetConnector(_connectorId, true).HostParameterSet.GetParameter(parameterId);
      switch (parameter.Id)
      {
          case TM5SPS1PConstants.StatusInformationId:
              IFixedChoiceData choiseData = value as IFixedChoiceData;
              if (choiseData != null)
              {
                  parameter.Value = choiseData.Value;

                  // The entry is removed only when the value equals EnumOff, and any other choice
                  // adds it back. A value that is not IFixedChoiceData is ignored.
                  if (parameter.Value == TM5SPS1PConstants.EnumOff)
                  {
                      Zallanex.Automation.OEM.M258Common.Tools.RemoveIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SPS1PConstants.StatusInputId);
                  }
                  else
                  {
                      Zallanex.Automation.OEM.M258Common.Tools.AddIOMappingParameter(_connectorEditorFrame, _connectorId, TM5SPS1PConstants.StatusInputId);
                  }
              }
              break;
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
