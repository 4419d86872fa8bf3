/*
 * Joins a read-only description box and a button, both created in InitializeComponent, into one
 * panel. The host writes text and button visibility through write-only properties and listens to
 * CustomButtonClick, which passes on the button's Click. Refresh redraws only the description box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace Zallanex.Automation.OEM.IXMETORDeviceEditor
{
    /// <summary>
    /// A custom text and button in one panel.
    /// </summary>
    internal partial class CustomButtonPanel : UserControl
    {
        /// <summary>
        /// Event handler for the custom button click event.
        /// </summary>
        public event EventHandler<EventArgs> CustomButtonClick;

        /// <summary>
        /// Constructor for the custom button and text panel.
        /// </summary>
        public CustomButtonPanel()
        {
            // The property setters use the controls created here, and those controls are null
            // until this call runs.
            this.InitializeComponent();
        }

        /// <summary>
        /// Sets whether the custom button should be visible.
        /// </summary>
        public Boolean CustomButtonVisible
        {
            set
            {
                this._customButton.Visible = value;
            }
        }

        /// <summary>
        /// Sets the text displayed on the custom button.
        /// </summary>
        public String CustomButtonText
        {
            set
            {
                this._customButton.Text = value;
            }
        }

        /// <summary>
        /// Sets the description text displayed on the panel.
        /// </summary>
        public String Description
        {
            set
            {
                this._lblDescription.Text = value;
            }
        }

        /// <summary>
        /// Refreshes the text box.
        /// </summary>
        public override void Refresh()
        {
            // Only the description box is redrawn; base.Refresh is not called, so the panel and
            // the button are not repainted here.
            this._lblDescription.Refresh();
        }

        /// <summary>
        /// Handles the custom button click event.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void _customButton_Click( object sender, System.EventArgs e )
        {
            // The event is null while nobody has subscribed, so this check skips the call instead
            // of throwing.
            if (this.CustomButtonClick != null)
            {
                // The sender passed on is the inner button, not the panel.
                this.CustomButtonClick( sender, e );
            }
        }

        /// <summary>
        /// Loads the panel.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments.</param>
        private void CustomButtonPanel_Load(object sender, EventArgs e)
        {
        }
    }
}
