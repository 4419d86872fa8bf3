/*
 * Code-behind for a help-file browser bound to a HelpModel. List selection changes are forwarded
 * to HelpFileSelected subscribers, while a double-click or Enter opens the selected help file
 * through the model. Opening a file and moving up a folder both refresh the model's up-button
 * state afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GardeNor.Frame.Plugin.ViewModel.Help;

namespace GardeNor.Frame.Plugin.Controls.Help
{
    public partial class HelpSelectionControl : UserControl
    {
        public event HelpFileSelectedDelegate HelpFileSelected;

        private readonly HelpModel helpModel;

        public HelpSelectionControl(HelpModel model)
		{
			InitializeComponent();
			helpModel = model;
			// The model becomes the DataContext so the XAML bindings resolve against it.
			DataContext = helpModel;
        }

        private void Double_Click(object sender, MouseButtonEventArgs e)
        {
            OpenSelectedItem();
            // Marking the double-click handled stops it from bubbling on to parent elements.
            e.Handled = true;
        }

		/// <summary>
		/// Opening happens only while a help file is selected; the up button
		/// state is refreshed in either case.
		/// </summary>
		private void OpenSelectedItem()
		{
			IHelpFile selected = helpFileListBox.SelectedItem as IHelpFile;
			if(selected != null)
			{
			    helpModel.ShowDocument(selected);
			}
			helpModel.UpdateUpButton();
		}

        private void helpFileListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = sender as ListBox;
            if(lb == null)
            {
                return;
            }
            // Subscribers receive null when the selection is cleared or when the selected item is
            // not an IHelpFile.
            IHelpFile selected = lb.SelectedItem as IHelpFile;
            if(HelpFileSelected != null)
            {
                HelpFileSelected(selected);
            }
        }

	    private void HelpfileListBox_KeyDown(object sender, KeyEventArgs e)
	    {
            if(e.Key == Key.Enter)
	        {
		        OpenSelectedItem();
	        }
	    }

	    /// <summary>
	    /// Moving to the parent folder changes what can still be navigated, so the up button is
	    /// refreshed straight after.
	    /// </summary>
	    private void UpFolderButton_Click(object sender, RoutedEventArgs e)
		{
		    helpModel.OpenParentDirectory();
            helpModel.UpdateUpButton();
		}
	}
}
