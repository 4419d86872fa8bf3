/*
 * Forwards clicks from the home button, the help button and its menu items to a
 * WorkflowNavigationView. The model must be set through the write-only Model property before any
 * click, since every handler except the help button's calls it. Setting it also makes it the data
 * context of the tab control. Each help menu item passes its own fixed label to OpenHelpLink.
 */
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Domain.Help;
using Button = System.Windows.Controls.Button;

namespace GardeNor.Frame.Plugin.Classic
{
    /// <summary>
    /// Interaction logic for WorkflowNavigationControl.xaml
    /// </summary>
    public partial class WorkflowNavigationControl
    {
        WorkflowNavigationView model;

        public WorkflowNavigationControl()
        {
            InitializeComponent();
        }

        public WorkflowNavigationView Model
        {
            set
            {
                model = value;
                tabControl.DataContext = model;
            }
        }

        private void Home_Click(object sender, RoutedEventArgs e)
        {
            // Before going home, the help topic is set from the element that was actually clicked,
            // which may be a child of the button.
            if(e.OriginalSource is DependencyObject)
            {
                OnlineHelpProvider.SetTopParentHelpTopic(e.OriginalSource as DependencyObject);
            }
            model.GoHome();
        }

        private void HelpButton_Clicked(object sender, RoutedEventArgs e)
        {
            // A WPF context menu opens on right-click by default, so a left click opens it here.
            if(sender is Button)
            {
                ((Button)sender).ContextMenu.IsOpen = true;
            }
        }

        private void Help_Clicked(object sender, RoutedEventArgs e)
        {
            model.ShowHelp();
        }

        private void Help_QuickOverview_Clicked(object sender, RoutedEventArgs e)
        {
            model.OpenHelpLink("Quick Overview");
        }

        private void Help_TrainingManual_Clicked(object sender, RoutedEventArgs e)
        {
            model.OpenHelpLink("Training Manual");
        }

        private void Help_ELearning_Clicked(object sender, RoutedEventArgs e)
        {
            model.OpenHelpLink("E-Learning");
        }

        private void Help_Examples_Clicked(object sender, RoutedEventArgs e)
        {
            model.OpenHelpLink("Examples");
        }

        private void Help_Documentation_Clicked(object sender, RoutedEventArgs e)
        {
            model.OpenHelpLink("Documentation");
        }
    }
}
