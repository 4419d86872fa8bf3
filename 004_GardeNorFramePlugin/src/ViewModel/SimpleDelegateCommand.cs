using System;
using System.Windows.Input;

namespace GardeNor.Frame.Plugin.ViewModel
{
    /// <summary>
    /// <para>
    /// SimpleDelegateCommand implements the ICommand interface, which executes the
    /// callback function that has been passed to it as constructor argument. When
    /// the command has been executed, the callback function is called. No other
    /// arguments are passed to the function.
    /// </para>
    /// <para>
    /// It always returns true when CanExecute is called.
    /// </para>
    /// </summary>
    public class SimpleDelegateCommand : ICommand
    {
        private readonly EventHandler callback;

        /// <summary>
        /// The constructor takes a delegate assuming the signature specified at
        /// <see cref="EventHandler"/>.
        /// </summary>
        /// <param name="callback">
        /// A <see cref="EventHandler"/>-signature-conform function.
        /// </param>
        public SimpleDelegateCommand(EventHandler callback)
        {
            this.callback = callback;
        }

        /// <summary>
        /// This method is only provided for the <see cref="ICommand"/> interface,
        /// it does nothing really.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Invokes the callback which has been passed to this command when created.
        /// </summary>
        /// <param name="parameter">This argument is ignored.
        /// The <see cref="ICommand"/> interface requires to keep this parameter, thus
        /// it is not removed. <seealso cref="ICommand.Execute"/></param>
        public void Execute(object parameter)
        {
            callback(this, new EventArgs());
        }

        /// <summary>
        /// <para>CanExecute checks if the command can be currently executed.</para>
        /// <para>Caution: This class implementation always returns true. No additional
        /// functionality has been implemented.</para>
        /// </summary>
        /// <param name="parameter">This argument is ignored.
        /// The <see cref="ICommand"/> requires to keep this parameter, thus it is not
        /// removed. <seealso cref="ICommand.Execute"/></param>
        /// <returns>True, in any case.</returns>
        public bool CanExecute(object parameter)
        {
            return true;
        }
    }
}
