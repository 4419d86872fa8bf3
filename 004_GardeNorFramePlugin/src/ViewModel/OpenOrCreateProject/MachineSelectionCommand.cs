using System;
using System.Windows.Input;

namespace GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject
{
    /// <summary>
    /// Command implementation to handle a click on the table row.
    /// </summary>
    public class MachineSelectionCommand : ICommand
    {
        /// <summary>
        /// The event handler to manage the click on the row.
        /// </summary>
        private EventHandler handler;
        
        /// <summary>
        /// The current machine for this command.
        /// </summary>
        private HasMachines hasMachines;
        
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="handler">The event handler for clicking on the row.</param>
        public MachineSelectionCommand(EventHandler handler)
        {
            this.handler = handler;
        }

        public HasMachines HasMachines { get => hasMachines; set => hasMachines = value; }

        /// <summary>
        /// Never raises CanExecuteChanged, which matches CanExecute always returning true.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Command implementation, simply handles the click event.
        /// </summary>
        /// <param name="parameter">Needed for interface implementation, not used.</param>
        public void Execute(object parameter)
        {
            // A null handler throws here; the handler is not checked in the constructor.
            this.handler(this.HasMachines, EventArgs.Empty);
        }

        /// <summary>
        /// Command implementation, indicates that the command can always be executed.
        /// </summary>
        /// <param name="parameter">Needed for interface implementation, not used.</param>
        /// <returns>Always true, command is always executable.</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
