/*
 * The address settings of an Ethernet bus: its devices in a list, the address and Ethernet
 * parameters of the selected one to edit, and the bus parameters copied to all of them, as
 * EthernetBusAddressSettingsViewModel offers them.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs;

namespace GardeNor.Frame.Plugin.Controls.MachineConfiguration.Dialogs
{
    public partial class EthernetBusAddressSettingsWindow : Window, INotifyPropertyChanged
    {
        private EthernetBusAddressSettingsViewModel ethernetBusModel;

        public EthernetBusAddressSettingsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list binds to the model; the parameters and the note bind to this window, which
        /// reads them for the selected device.
        /// </summary>
        public EthernetBusAddressSettingsViewModel EthernetBusModel
        {
            get { return ethernetBusModel; }
            set
            {
                ethernetBusModel = value;
                BusDevicesListBox.DataContext = value;
                BusDevicePropertiesPanel.DataContext = this;
            }
        }

        public ICollection<ParameterElementViewModel> ParametersOfSelectedItem
        {
            get
            {
                var busDevice = BusDevicesListBox.SelectedItem as IBusDeviceModel;
                return busDevice == null ? null : ethernetBusModel.ParameterElementsOfBusDevice(busDevice);
            }
        }

        public bool ConsistencyCheckOfSelectedBusDeviceDisabled
        {
            get
            {
                var busDevice = BusDevicesListBox.SelectedItem as IBusDeviceModel;
                return busDevice != null && ethernetBusModel.ConsistencyCheckOfBusDeviceDisabled(busDevice);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void BusDevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ParametersOfSelectedItem"));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ConsistencyCheckOfSelectedBusDeviceDisabled"));
        }

        private void CopyParametersButton_Click(object sender, RoutedEventArgs e)
        {
            ethernetBusModel.CopyAllParametersButAddressToConnectedObjects();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ParametersOfSelectedItem"));
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
