/*
 * Asks the user which online applications to use during commissioning, by showing a
 * ConnectApplicationsSelectionDialog and passing on its answer.
 */
using System;
using System.Collections.Generic;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Localisation;
using System.Windows;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;
using GardeNor.Frame.Plugin.Controls.Commissioning;
using GardeNor.Frame.Plugin.CoDeSys.Commissioning;
using _3S.CoDeSys.Core.Objects;
using _3S.CoDeSys.DeviceObject;
using HWND = System.UInt32;
using IEC_RESULT = System.Int32;

namespace GardeNor.Frame.Plugin.ViewModel.Commissioning {
  public class ApplicationSelector: IApplicationSelector {

    public bool AskUserForApplications(ICommissioningModel model, List<OnlineApplicationSelection> applications) {
      ConnectApplicationsSelectionDialog dialog = new ConnectApplicationsSelectionDialog();
      // A new dialog is built on each call and receives both the model and the list. The result is
      // true only when the dialog's own call returns true, and false otherwise.
      if (dialog.AskUserForApplications(model, applications))
      {
        return true;
      }
      return false;
    }
  }
}
