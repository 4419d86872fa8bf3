/*
 * Lets the user pick a firmware loader from a list and start its update: each selection change
 * enables or disables the update button and raises DeviceInformationSelectionChanged with an
 * information model for the pick, while the click hands the selected loader to the injected
 * UpdateFirmwareSelectionModel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.Controls.Configuration;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.MachineWorkflows;
using GardeNor.Frame.Plugin.ViewModel.MachineWorkflows;

namespace GardeNor.Frame.Plugin.Controls.MachineWorkflows
{
    /// <summary>
    /// Lists the firmware loaders; the selected one is shown in the information panel and its
    /// firmware update is started with the button.
    /// </summary>
    public partial class UpdateFirmwareControl : UserControl, IProvidingDeviceInformation
    {
        private readonly UpdateFirmwareSelectionModel model;

        public event EventHandler<InformationEventArgs> DeviceInformationSelectionChanged;

        public UpdateFirmwareControl(UpdateFirmwareSelectionModel model)
        {
            InitializeComponent();
            this.model = model;
            DataContext = model;
        }

        /// <summary>
        /// Null both when nothing is selected and when the item is no
        /// IFirmwareLoaderIdentification, because of the as cast.
        /// </summary>
        private IFirmwareLoaderIdentification SelectedLoader
        {
            get { return FirmwareLoadersListBox.SelectedItem as IFirmwareLoaderIdentification; }
        }

        private void FirmwareLoadersListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            IFirmwareLoaderIdentification selected = SelectedLoader;
            UpdateFirmwareButton.IsEnabled = selected != null;
            // Copying the event to a local keeps a listener removed between the check and the call
            // from causing a null reference.
            var handler = DeviceInformationSelectionChanged;
            if (handler != null)
            {
                // A cleared selection is reported too, with a null InformationModel.
                handler(this, new InformationEventArgs { InformationModel = selected == null ? null : new FirmwareDeviceInformationModel(selected) });
            }
        }

        private void UpdateFirmwareButton_Click(object sender, RoutedEventArgs e)
        {
            // Checked again here rather than trusting the button state alone.
            if (SelectedLoader != null)
            {
                model.UpdateFirmware(SelectedLoader);
            }
        }
    }
}
