/*
 * Hosts the project information panel and, when its editor closes, pushes text still pending in
 * the keyboard-focused text box into that box's binding source. CloseEditor is the entry point and
 * hands off to ForceDataValidation, which acts on whatever element holds keyboard focus, not only
 * this control's fields.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;

namespace GardeNor.Frame.Plugin.Controls.Properties
{
    /// <summary>
    /// Interaction logic for ProjectInfoControl.xaml
    /// </summary>
    public partial class ProjectInfoControl : System.Windows.Controls.UserControl
    {
        public ProjectInfoControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Ensures that any pending data validations are performed.
        /// </summary>
        /// <remarks>
        /// This method forces any pending data validations on a bound field to complete 
        /// so the corresponding data-change events are raised. It prevents problems where the
        /// focus is in a bound field when the editor is closed. It is ok to close the editor 
        /// if this is done.
        /// </remarks>
        private static void ForceDataValidation()
        {
            // The as cast yields null when nothing has focus or focus is on a non-TextBox, so
            // nothing is written then.
            TextBox focusedTextBox = Keyboard.FocusedElement as TextBox;
            
            if(focusedTextBox != null)
            {
              BindingExpression be = focusedTextBox.GetBindingExpression(TextBox.TextProperty);

              // Unbound, read-only or disabled boxes are skipped.
              if(be != null && !focusedTextBox.IsReadOnly && focusedTextBox.IsEnabled == true )
              {
                    // This causes the binding source to be updated.
                    be.UpdateSource();
              }
            }
        }
        /// <summary>
        /// Performs no closing itself, only the write-back.
        /// </summary>
        public void CloseEditor()
        {
            ForceDataValidation();
        }
  }
}
