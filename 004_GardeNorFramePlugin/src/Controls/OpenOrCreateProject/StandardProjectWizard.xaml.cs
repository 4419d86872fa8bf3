/*
 * Code-behind for a wizard page whose Create button hands control to the CreateStandardProject
 * view model set as its DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Resources;
using GardeNor.Frame.Plugin.ViewModel.OpenOrCreateProject;

namespace GardeNor.Frame.Plugin.Controls.OpenOrCreateProject
{
    /// <summary>
    /// Interaction logic for StandardProjectWizard.xaml
    /// </summary>
    public partial class StandardProjectWizard : UserControl
    {
        public StandardProjectWizard()
        {
            this.InitializeComponent();
        }

        private void CreateProject_Click(object sender, RoutedEventArgs e)
        {
            // A click does nothing unless the DataContext is a CreateStandardProject.
            if (this.DataContext is CreateStandardProject)
            {
                (this.DataContext as CreateStandardProject).HandleProjectSelected(null);
            }
        }
    }
}
