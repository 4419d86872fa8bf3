/*
 * A user control that wraps a single embedded MachineSelectionControl. It keeps no model of its
 * own: the Model setter forwards a LastUsedProjectsModel to that control.
 */
namespace GardeNor.Frame.Plugin.Controls.OpenOrCreateProject
{
    using System.Windows.Controls;

    using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

    /// <summary>
    /// Interaction logic for LastUsedProjectsControl.xaml
    /// </summary>
    public partial class LastUsedProjectsControl : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LastUsedProjectsControl"/> class.
        /// </summary>
        public LastUsedProjectsControl()
        {
            // This must run first because it creates machineSelectionControl from the XAML, and
            // the Model setter needs that field to exist.
            this.InitializeComponent();
        }

        /// <summary>
        /// Sets the model.
        /// </summary>
        public LastUsedProjectsModel Model
        {
            // Write-only, so callers cannot read the model back through this control.
            set
            {
                this.machineSelectionControl.Model = value;
            }
        }
    }
}
