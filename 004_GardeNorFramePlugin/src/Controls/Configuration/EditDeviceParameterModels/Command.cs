using System;
using System.Windows.Input;

namespace GardeNor.Frame.Plugin.Controls.Configuration.EditDeviceParameterModels
{
    /// <summary>
    /// Command for Button on Widget
    /// </summary>
    internal class Command : ICommand
    {
        /// <summary>
        /// The do edit
        /// </summary>
        private readonly Action doEdit;
        /// <summary>
        /// Wraps a parameterless edit action so a widget button can bind to it; the command
        /// parameter is ignored.
        /// </summary>
        public Command(Action doEdit)
        {
            this.doEdit = doEdit;
        }

        /// <summary>
        /// Executes command
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public void Execute(object parameter)
        {
            this.doEdit();
        }

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance can execute the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public bool CanExecute(object parameter)
        {
            return true; //always possible to click on button
        }

        /// <summary>
        /// Since CanExecute is constant, handlers are dropped instead of stored, so subscribers are
        /// never held or notified.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged { add { } remove { } } //event not needed
    }
}
