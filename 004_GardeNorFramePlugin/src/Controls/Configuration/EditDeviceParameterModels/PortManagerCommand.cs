/*
 * ICommand that hands its parameter, expected to be a Func<IPortManager>, to the wrapped action.
 * It is always executable and never raises CanExecuteChanged.
 */
using System;
using System.Windows.Input;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    class PortManagerCommand : ICommand
    {
        private readonly Action<Func<IPortManager>> action;

        public PortManagerCommand(Action<Func<IPortManager>> action)
        {
            this.action = action;
        }

        #region ICommand Members

        public void Execute(object parameter)
        {
            // A parameter of any other type throws InvalidCastException; null passes through as a
            // null delegate.
            action((Func<IPortManager>)parameter);
        }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Empty accessors discard subscribers, which is consistent with CanExecute never changing.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        #endregion
    }
}
