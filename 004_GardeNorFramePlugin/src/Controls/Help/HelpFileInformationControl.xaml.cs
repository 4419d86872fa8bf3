/*
 * Shows the details of the selected help file by making it the DataContext. When its button is
 * clicked, it asks the shared HelpModel to open that file and then refresh the up button.
 */
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.ViewModel.Help;

namespace GardeNor.Frame.Plugin.Controls.Help
{
    /// <summary>
    /// Interaction logic for HelpFileInformationControl.xaml
    /// </summary>
    public partial class HelpFileInformationControl
    {
        private readonly HelpModel helpModel;

        public HelpFileInformationControl(HelpModel helpModel)
        {
            this.helpModel = helpModel;
            InitializeComponent();
        }


        /// <summary>
        /// Selecting null clears the DataContext, and a later click then does nothing.
        /// </summary>
        public void HelpFileSelected(IHelpFile selected)
        {
            DataContext = selected;
        }

        private void showInfoButton_Clicked(object sender, RoutedEventArgs e)
        {
            IHelpFile helpFile = DataContext as IHelpFile;
            if (helpFile == null)
                return;

            // The document is shown before UpdateUpButton, so the up button reflects the newly
            // opened file.
            helpModel.ShowDocument(helpFile);

            helpModel.UpdateUpButton();
        }

    }
}
