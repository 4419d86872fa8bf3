/*
 * ICommand that unpacks an object[] of an int and a bool and passes them to the
 * SetAttachedDocumentSelected delegate; it is always executable and never raises
 * CanExecuteChanged.
 */
using System;
using System.Windows.Input;
namespace GardeNor.Frame.Plugin.ViewModel
{
    public class AttachedDocumentSelectedCommand : ICommand
    {
        public AttachedDocumentSelectedDelegate SetAttachedDocumentSelected;
        #region ICommand Member

        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        public void Execute(object parameter)
        {
            object[] parameters = parameter as object[];

            // A parameter that is not an object array is ignored; otherwise element 0 must be an
            // int, element 1 a bool, and the delegate must be set.
            if (parameters == null) return;

            SetAttachedDocumentSelected.Invoke((int) parameters[0], (bool) parameters[1]);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        #endregion
    }
}
