/*
 * A WPF user control whose other partial half is generated from its paired markup file.
 */
namespace GardeNor.Frame.Plugin.Controls.MachineWorkflows
{
    public partial class UpdateFirmwareTitleControl : System.Windows.Controls.UserControl
    {
        public UpdateFirmwareTitleControl()
        {
            // Builds the elements declared in the markup and attaches them to this instance.
            InitializeComponent();
        }
    }
}
