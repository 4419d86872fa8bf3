/*
 * Hosts the general, description and custom information expanders of the properties screen and
 * reports which section is open. Each Expanded handler first sets the help topic from the expanded
 * expander and then asks the selection workflow to show the matching section. General is expanded
 * only once the control has loaded, which shows the general section at start. SelectedView falls
 * back to General whenever neither of the other two expanders is open.
 */
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Domain.Help;
using GardeNor.Frame.Plugin.Workflow.Properties;
using GardeNor.Frame.Plugin.Controls.Common;

namespace GardeNor.Frame.Plugin.Controls.Properties
{
    /// <summary>
    /// Interaction logic for MachinePropertiesSelectionControl.xaml
    /// </summary>
    public partial class MachinePropertiesSelectionControl : UserControl, IMachinePropertiesSelection
    {
        /// <summary>
        /// Contains this instance of selection control
        /// </summary>
        private readonly IProjectPropertiesSelection selection;

        public MachinePropertiesSelectionControl(IProjectPropertiesSelection selection)
        {
            this.selection = selection;
            this.InitializeComponent();

            // Setting IsExpanded in the constructor instead would raise General_Expanded before
            // the control is loaded.
            this.Loaded += new RoutedEventHandler(MachinePropertiesSelectionControl_Loaded);
        }

        /// <summary>
        /// Expand expander now after everything is initialized
        /// </summary>
        private void MachinePropertiesSelectionControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.GeneralExpander.IsExpanded = true;
        }

        /// <summary>
        /// Get's the selected view
        /// </summary>
        /// <returns></returns>        
        public MachinePropertiesSelected SelectedView()
        {
            // Description is tested before custom information, so it wins if both are open. The
            // general expander is never tested; it is only the default.
            if (DescriptionExpander.IsExpanded)
                return MachinePropertiesSelected.Description;
            else if (CustomInformationExpander.IsExpanded)
                return MachinePropertiesSelected.CustomInformation;

            return MachinePropertiesSelected.General;
        }

        /// <summary>
        /// General area was selected
        /// </summary>
        private void General_Expanded(object sender, RoutedEventArgs e)
        {
            // The help topic is set before the section changes, so help already points at the
            // section that was just opened.
            OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            selection.ShowGeneral();
        }

        /// <summary>
        /// Description area was selected
        /// </summary>
        private void Description_Expanded(object sender, RoutedEventArgs e)
        {
            OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            selection.ShowDescription();
        }

        /// <summary>
        /// Custom information area was selected
        /// </summary>
        private void CustomInformation_Expanded(object sender, RoutedEventArgs e)
        {
            OnlineHelpProvider.SetTopParentHelpTopic(sender as DependencyObject);
            selection.ShowCustomInformation();
        }
    }
}
