using System.Collections.Generic;
using System.Windows;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.ViewModel.Commissioning;

namespace GardeNor.Frame.Plugin.Controls.Commissioning
{
    /// <summary>
    /// Lets the user tick the online applications to log in to. The ticks are written straight
    /// into the given selections and handed to the model's login/logout on OK; the answer is
    /// whether the user confirmed with OK.
    /// </summary>
    public partial class ConnectApplicationsSelectionDialog : Window
    {
        public ConnectApplicationsSelectionDialog()
        {
            InitializeComponent();
        }

        public bool AskUserForApplications(ICommissioningModel model, List<OnlineApplicationSelection> applications)
        {
            ApplicationsListBox.ItemsSource = applications;
            WindowOwnerHelper.SetMainFormAsWindowOwner(this);
            if (ShowDialog() != true)
            {
                return false;
            }
            // The ticks are applied on OK: ticked applications are logged in, the others out.
            model.ApplicationLoginLogout(applications);
            return true;
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
