/*
 * A WPF dialog for viewing and editing the node ID of each remote device on one CAN bus. Assigning
 * CanBusModel binds the device list box to that model, and binds the property grid and name text
 * box to the window itself. The window's computed properties are read from the list box's current
 * selection. Each selection change raises PropertyChanged so those bindings re-read them. Node ID
 * edits are written through the machine model's CoDeSys service and followed by a bus-wide
 * consistency check, and the fix-conflicts button asks the machine model to repair the bus
 * addresses.
 */
namespace GardeNor.Frame.Plugin.Controls.MachineConfiguration.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;
    using ViewModel;
    using ViewModel.MachineConfiguration;
    using System.ComponentModel;
    using ViewModel.MachineConfiguration.Dialogs;
    using Localisation;
    using CoDeSys;

    /// <summary>
    /// Interaction logic for CANBusAdressSettingsDialogWindow.xaml
    /// </summary>
    public partial class CANBusAdressSettingsDialogWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Supplies the CoDeSys service used for writes, and runs the consistency check and the
        /// conflict repair for the bus.
        /// </summary>
        private readonly IMachineConfigurationModel machineModel;
        private readonly IProjectModel projectModel;

        /// <summary>
        /// Set only through CanBusModel, and it must be assigned before a device is selected
        /// because the selection-based properties read it without a null check.
        /// </summary>
        private CANBusAdressSettingsModel canBusModel;

        /// <summary>
        /// Only stores the models; no data context is set here, so the controls stay unbound until
        /// CanBusModel is assigned.
        /// </summary>
        public CANBusAdressSettingsDialogWindow(IProjectModel projectModel, IMachineConfigurationModel machineModel)
        {
            this.projectModel = projectModel;
            this.machineModel = machineModel;

            InitializeComponent();
        }

        public CANBusAdressSettingsModel CanBusModel
        {
            get
            {
                return canBusModel;
            }

            set
            {
                canBusModel = value;
                // The list binds to the bus model, while the grid and name box bind to this window
                // so they can reach the selection-derived properties below.
                RemoteDevicesListBox.DataContext = value;
                RemoteDevicePropertiesGrid.DataContext = this;
                RemoteDeviceNameTextBox.DataContext = this;
            }
        }

        public IProjectModel ProjectModel
        {
            get
            {
                return projectModel;
            }
        }

        /// <summary>
        /// Null when nothing is selected or the selected item is not an IBusDeviceModel.
        /// </summary>
        public IBusDeviceModel CurrentSelectedRemoteDevice
        {
            get
            {
                return RemoteDevicesListBox.SelectedItem as IBusDeviceModel;
            }
        }

        /// <summary>
        /// With no selection this reports false rather than asking the bus model.
        /// </summary>
        public bool ConsistencyCheckOfSelectedBusDeviceDisabled
        {
            get
            {
                if (RemoteDevicesListBox.SelectedItem != null)
                {
                    return canBusModel.ConsistencyCheckOfBusDeviceDisabled(RemoteDevicesListBox.SelectedItem as IBusDeviceModel);
                }

                return false;
            }
        }

        public string NodeIdValueOfSelectedItem
        {
            get
            {
                if (RemoteDevicesListBox.SelectedItem != null)
                {
                    return CanBusModel.GetNodeIDParameter((RemoteDevicesListBox.SelectedItem as IBusDeviceModel)).Value;
                }

                return string.Empty;
            }

            // The raw text is written through the service, and then the whole bus is rechecked.
            // Any exception is shown to the user and swallowed, so the binding never sees the
            // failure, and no PropertyChanged is raised afterwards.
            set
            {
                if (RemoteDevicesListBox.SelectedItem != null)
                {
                    try
                    {
                        machineModel.GetProjectModel.CoDeSysService.SetParameterValueObjectInDevice(RemoteDevicesListBox.SelectedItem as IBusDeviceModel, NodeIdParameterOfSelectedItem, value);
                        machineModel.ConsistencyCheckBusAddressConfiguration(canBusModel.NetworkBus);
                    }
                    catch (System.Exception ex)
                    {
                        UserMessage.PromptError(ex.Message);
                    }
                }
            }
        }

        public IParameterValueObject NodeIdParameterOfSelectedItem
        {
            get
            {
                if (RemoteDevicesListBox.SelectedItem != null)
                {
                    return CanBusModel.GetNodeIDParameter(RemoteDevicesListBox.SelectedItem as IBusDeviceModel);
                }

                return null;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        protected void NotifyPropertyChanged(string info)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// These strings must match the property names exactly, or the bound controls keep showing
        /// the previous device's values.
        /// </summary>
        private void RemoteDevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NotifyPropertyChanged("NodeIdValueOfSelectedItem");
            NotifyPropertyChanged("NodeIdParameterOfSelectedItem");
            NotifyPropertyChanged("CurrentSelectedRemoteDevice");
            NotifyPropertyChanged("ConsistencyCheckOfSelectedBusDeviceDisabled");
        }

        /// <summary>
        /// Range checking runs before normalisation, so a clamped value is also rewritten in
        /// canonical form, for example "007" becomes "7". Text that does not parse is left as
        /// typed, unless the range check replaced it.
        /// </summary>
        private void NodeIDTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textbox = sender as TextBox;
            if (CurrentSelectedRemoteDevice == null || textbox == null)
            {
                return;
            }

            // Checks the value for the CANOpen NodeID parameter
            CheckCANopenManagerNodeIdParameter(textbox);

            int intValue;
            bool parsed = int.TryParse(textbox.Text, out intValue);
            if (!parsed)
            {
                return;
            }

            textbox.Text = intValue.ToString();
        }

        private void CheckCANopenManagerNodeIdParameter(TextBox sender)
        {
            var textbox = sender;

            if (this.RemoteDevicesListBox != null && this.RemoteDevicesListBox.SelectedItem != null)
            {
                IParameterValueObject parameter = this.CanBusModel.GetNodeIDParameter(this.RemoteDevicesListBox.SelectedItem as IBusDeviceModel);

                if (parameter == null)
                {
                    return;
                }

                int intID;
                // Parameters whose identifier is not numeric skip the range check entirely.
                if (int.TryParse(parameter.Identifier, out intID))
                {
                    if (intID == 288) // if CANOpenManagers NodeId Parameter
                    {
                        int value;
                        bool isNumber = int.TryParse(textbox.Text, out value);
                        if (isNumber)
                        {
                            // Only out-of-range numbers are corrected. For example, 0 gives a
                            // warning and the text becomes "1", 200 becomes "127", and 64 is left
                            // untouched.
                            int maxValue = 127;
                            int minValue = 1;

                            if (value < minValue)
                            {
                                UserMessage.PromptWarning(string.Format(new Loc("Configuration:Parameter_Value_Out_Of_Range").Text, minValue, maxValue));
                                textbox.Text = minValue.ToString();
                            }
                            else if (value > maxValue)
                            {
                                UserMessage.PromptWarning(string.Format(new Loc("Configuration:Parameter_Value_Out_Of_Range").Text, minValue, maxValue));
                                textbox.Text = maxValue.ToString();
                            }
                        }
                        else
                        {
                            UserMessage.PromptWarning(new Loc("Configuration:Parameter_Value_Must_Be_Number").Text);
                            // Non-numeric input for this parameter falls back to the minimum.
                            textbox.Text = "1";
                        }
                    }
                }
            }
        }

        private void FixConflictsButton_Click(object sender, RoutedEventArgs e)
        {
            // A false result means the machine model could not resolve the conflicts; either way
            // the user gets a message describing the outcome.
            var result = this.machineModel.TryToFixNetworkBusAddressSettings(canBusModel.NetworkBus);

            if (!result)
            {
                UserMessage.PromptError(new Loc("Configuration:AddressConfigurationCannotBeFixed_Msg").Text);
            }
            else
            {
                UserMessage.PromptInfo(new Loc("Configuration:AddressConfigurationFixed_Msg").Text);
            }
        }
    }
}
