using System.Windows.Controls;

namespace GardeNor.Frame.Plugin.Controls.OpenOrCreateProject
{
    /// <summary>
    /// Left-hand panel for creating a machine from an application: one choice per application
    /// folder; picking one shows its machines. Its DataContext is a CreateMachineModel.
    /// </summary>
    public partial class CreateMachineFromApplicationControl : UserControl
    {
        public CreateMachineFromApplicationControl()
        {
            InitializeComponent();
        }
    }
}
