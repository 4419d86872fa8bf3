/*
 * Edits the station address and baud rate of the Profibus devices on one network bus. The window
 * is constructed with the project and machine models, and setting ProfibusBusModel then fills the
 * device list and binds the editors. The editors bind to this window, whose per-item properties
 * are recomputed from the list's current selection, and SelectionChanged raises PropertyChanged
 * for all of them. Each setter writes the parameter into the device through the CoDeSys service
 * and then re-runs the address and baud-rate consistency checks. The station-address text is
 * range-checked and normalised when it loses focus.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs;
using static GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.NetworkBusInformationModel;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Localisation;

namespace GardeNor.Frame.Plugin.Controls.MachineConfiguration.Dialogs
{
    /// <summary>
    /// Interaction logic for ProfibusBusAddressSettingsDialogWindow.xaml
    /// </summary>
    public partial class ProfibusBusAddressSettingsDialogWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Source of the CoDeSys service and of the consistency checks and conflict fixes for the
        /// bus.
        /// </summary>
        private readonly IMachineConfigurationModel machineModel;
        private readonly IProjectModel projectModel;
        /// <summary>
        /// Null until ProfibusBusModel is set. The per-item getters only use it after an item is
        /// selected, and the list only holds items once it is set.
        /// </summary>
        private ProfibusBusAddressSettingsViewModel profibusBusModel;

        public ProfibusBusAddressSettingsDialogWindow(IProjectModel projectModel, IMachineConfigurationModel machineModel)
        {
            this.projectModel = projectModel;
            this.machineModel = machineModel;

            // Loads the XAML. The named controls used by the properties below exist only after
            // this call.
            InitializeComponent();
        }

        public ProfibusBusAddressSettingsViewModel ProfibusBusModel
        {
            get { return this.profibusBusModel; }
            set
            {
                this.profibusBusModel = value;
                // The list shows the bus view model's items, while the editors bind to this
                // window, so their paths resolve to the per-item properties below.
                this.ProfibusDevicesListBox.DataContext = value;
                this.RemoteDevicePropertiesGrid.DataContext = this;
                this.ProfibusDeviceNameTextBox.DataContext = this;
                this.StationAddressTextBox.DataContext = this;
                this.BaudRateComboBox.DataContext = this;

                // Selecting the first entry, when the list has one, raises SelectionChanged, which
                // refreshes every editor for that device.
                this.ProfibusDevicesListBox.SelectedIndex = 0;
                this.ProfibusDevicesListBox.Focus();
            }
        }

        public IProjectModel ProjectModel
        {
            get { return this.projectModel; }
        }

        public IBusDeviceModel CurrentSelectedRemoteDevice
        {
            get
            {
                // Null when nothing is selected or the selected entry is not a BusObjectViewModel.
                if(this.ProfibusDevicesListBox.SelectedItem != null && this.ProfibusDevicesListBox.SelectedItem is BusObjectViewModel)
                {
                    return (this.ProfibusDevicesListBox.SelectedItem as BusObjectViewModel).DeviceModel;    
                }

                return null;

            }
        }

        public bool ConsistencyCheckOfSelectedBusDeviceDisabled
        {
            get
            {
                // Without a bus-device selection this reports the check as enabled (false).
                if (this.ProfibusDevicesListBox.SelectedItem != null && this.ProfibusDevicesListBox.SelectedItem is BusObjectViewModel)
                {
                    return profibusBusModel.ConsistencyCheckOfBusDeviceDisabled((this.ProfibusDevicesListBox.SelectedItem as BusObjectViewModel).DeviceModel);
                }

                return false;
            }
        }
        
        /// <summary>
        /// The binding writes on LostFocus, and the LostFocus handler may rewrite the text
        /// afterwards. A rewritten value is then pushed back through the binding and stored again.
        /// </summary>
        public string StationAddressValueOfSelectedItem
        {
            get
            {
                // Reads the Value string of the selected device's station-address parameter.
                // Without a selection it returns an empty string, so the text box clears.
                if (this.ProfibusDevicesListBox.SelectedItem != null && this.ProfibusDevicesListBox.SelectedItem is BusObjectViewModel)
                {
                    return profibusBusModel.GetStationAddressParameter((this.ProfibusDevicesListBox.SelectedItem as BusObjectViewModel).DeviceModel).Value;
                }

                return string.Empty;
            }
            set
            {
                // With no bus-device selection the entered value is dropped silently.
                if (this.ProfibusDevicesListBox.SelectedItem != null && this.ProfibusDevicesListBox.SelectedItem is BusObjectViewModel)
                {
                    try
                    {
                        // The parameter object comes from StationAddressParameterOfSelectedItem,
                        // so the write and the read use the same lookup.
                        machineModel.GetProjectModel.CoDeSysService.SetParameterValueObjectInDevice((this.ProfibusDevicesListBox.SelectedItem as BusObjectViewModel).DeviceModel, StationAddressParameterOfSelectedItem, value);
                        //update gui number conflict
                        machineModel.ConsistencyCheckBusAddressConfiguration(this.ProfibusBusModel.NetworkBus, this.ProfibusBusModel.ConnectedBusObjects);
                        // Both checks are re-run across all connected bus objects, because one
                        // changed address can create or clear conflicts with other devices.
                        machineModel.ConsistencyCheckBaudRateConfiguration(this.ProfibusBusModel.NetworkBus, this.ProfibusBusModel.ConnectedBusObjects, false);
                    }
                    catch(System.Exception e)
                    {
                        // Any failure, from the write or from the checks, is only shown as an
                        // error message. The text box keeps the rejected value.
                        UserMessage.PromptError(e.Message);
                    }
                }
            }
        }

        public string BaudRateValueOfSelectedItem
        {
            get
            {
                if (this.ProfibusDevicesListBox.SelectedItem != null && this.ProfibusDevicesListBox.SelectedItem is BusObjectViewModel)
                {
                    // Returns the display form of the baud rate, which the combo box matches
                    // against PossibleBaudRateValuesOfSelectedItem.
                    return profibusBusModel.GetSelectedBaudRateValue((this.ProfibusDevicesListBox.SelectedItem as BusObjectViewModel).DeviceModel);
                }

                return string.Empty;
            }
            set
            {
                if (this.ProfibusDevicesListBox.SelectedItem != null && this.ProfibusDevicesListBox.SelectedItem is BusObjectViewModel)
                {
                    //this avoid exeption when setting a value (thought this.PossibleBaudRateValuesOfSelectedItem) and dynamically changing the possible value content
                    try
                    {
                        IBusDeviceModel busDeviceModel = (this.ProfibusDevicesListBox.SelectedItem as BusObjectViewModel).DeviceModel;
                        // The combo box works with display values, but the device parameter stores
                        // the enum value, so the value is converted before writing.
                        string baudRateEnumValue = profibusBusModel.BaudRateValueToBaudRateEnumValue(busDeviceModel, value);
                        machineModel.GetProjectModel.CoDeSysService.SetParameterValueObjectInDevice(busDeviceModel, BaudRateParameterOfSelectedItem,baudRateEnumValue);
                        //update gui number conflict
                        machineModel.ConsistencyCheckBusAddressConfiguration(this.ProfibusBusModel.NetworkBus, this.ProfibusBusModel.ConnectedBusObjects);
                        machineModel.ConsistencyCheckBaudRateConfiguration(this.ProfibusBusModel.NetworkBus, this.ProfibusBusModel.ConnectedBusObjects, false);
                    }
                    catch (System.Exception e)
                    {
                        UserMessage.PromptError(e.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Null without a bus-device selection, as are the baud-rate parameter and the value list
        /// below.
        /// </summary>
        public IParameterValueObject StationAddressParameterOfSelectedItem
        {
            get
            {
                if (this.ProfibusDevicesListBox.SelectedItem != null && this.ProfibusDevicesListBox.SelectedItem is BusObjectViewModel)
                {
                    return profibusBusModel.GetStationAddressParameter((this.ProfibusDevicesListBox.SelectedItem as BusObjectViewModel).DeviceModel);
                }

                return null;
            }
        }

        public IParameterValueObject BaudRateParameterOfSelectedItem
        {
            get
            {
                if (this.ProfibusDevicesListBox.SelectedItem != null && this.ProfibusDevicesListBox.SelectedItem is BusObjectViewModel)
                {
                    return profibusBusModel.GetBaudRateParameter((this.ProfibusDevicesListBox.SelectedItem as BusObjectViewModel).DeviceModel);
                }

                return null;
            }
        }

        public IEnumerable<string> PossibleBaudRateValuesOfSelectedItem
        {
            get
            {
                if (this.ProfibusDevicesListBox.SelectedItem != null && this.ProfibusDevicesListBox.SelectedItem is BusObjectViewModel)
                {
                    // When this is null, a bound combo box simply shows no items.
                    return profibusBusModel.GetPossibleBaudRates((this.ProfibusDevicesListBox.SelectedItem as BusObjectViewModel).DeviceModel);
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
            // Null when no binding has subscribed yet, for example before the DataContexts are
            // set.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Every per-item property is derived from SelectedItem, and WPF cannot see that
        /// dependency. Each one is therefore announced here, and a new selection-based property
        /// needs its own line.
        /// </summary>
        private void ProfibusDevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.NotifyPropertyChanged("StationAddressValueOfSelectedItem");
            this.NotifyPropertyChanged("StationAddressParameterOfSelectedItem");
            this.NotifyPropertyChanged("BaudRateValueOfSelectedItem");
            this.NotifyPropertyChanged("BaudRateParameterOfSelectedItem");
            this.NotifyPropertyChanged("CurrentSelectedRemoteDevice");            
            this.NotifyPropertyChanged("ConsistencyCheckOfSelectedBusDeviceDisabled");
            this.NotifyPropertyChanged("PossibleBaudRateValuesOfSelectedItem");
        }

        private void StationAddressTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox stationAddressTextBox = sender as TextBox;
            // With no bus device selected there is no parameter to check or write.
            if (this.CurrentSelectedRemoteDevice == null || stationAddressTextBox == null)
                return;
            // Kept to decide later whether the text changed and needs writing again.
            string enteredText = stationAddressTextBox.Text;
            CheckProfibusStationAddressParameter(stationAddressTextBox);

            int result;
            // If the text is still not an integer, the range check did not apply (the parameter
            // identifier is not 100), and the text is left as typed.
            bool isValid = int.TryParse(stationAddressTextBox.Text, out result);

            if (!isValid)
                return;

            // Normalises the number. For example, "007" parses to 7 and becomes "7".
            stationAddressTextBox.Text = result.ToString();

            System.Windows.Data.BindingExpression binding = stationAddressTextBox.GetBindingExpression(TextBox.TextProperty);
            // Writes back only when the clamp or the normalising changed the text. For example,
            // "200" with maximum 127 becomes "127" and is stored. An unchanged "5" causes no
            // second write or consistency check.
            if (binding != null && stationAddressTextBox.Text != enteredText)
                binding.UpdateSource();
        }

        private void CheckProfibusStationAddressParameter(TextBox sender)
        {
            TextBox textBox = sender;
            if ((this.ProfibusDevicesListBox != null) && (this.ProfibusDevicesListBox.SelectedItem != null) && (this.ProfibusDevicesListBox.SelectedItem is BusObjectViewModel))
            {
                IParameterValueObject stationAddressParameter = this.ProfibusBusModel.GetStationAddressParameter((this.ProfibusDevicesListBox.SelectedItem as BusObjectViewModel).DeviceModel);
                if (stationAddressParameter == null) return;
                int identifier;
                // Range checking applies only when the parameter's Identifier parses to 100. Any
                // other station-address parameter is left unchecked.
                if (int.TryParse(stationAddressParameter.Identifier, out identifier) && identifier == 0x64)
                {
                    int enteredValue;
                    bool isNumber = int.TryParse(textBox.Text, out enteredValue);
                    int maxValue = 0x7f;
                    int minValue = 1;
                    // A failed TryParse sets its out value to 0, which overwrites the defaults
                    // given above, so the fallbacks 1 and 127 are assigned again here.
                    if (!int.TryParse(stationAddressParameter.MinValue, out minValue))
                    {
                        minValue = 1;
                    }
                    // For example, MinValue "1" with an unparsable MaxValue gives the range 1 to
                    // 127.
                    if (!int.TryParse(stationAddressParameter.MaxValue, out maxValue))
                    {
                        maxValue = 0x7f;
                    }
                    if (isNumber)
                    {
                        // Out-of-range numbers are clamped to the nearest bound after a warning:
                        // with range 1 to 127, "0" becomes "1" and "300" becomes "127".
                        if (enteredValue < minValue)
                        {
                            UserMessage.PromptWarning(string.Format(new Loc("Configuration:Parameter_Value_Out_Of_Range").Text, minValue, maxValue));
                            textBox.Text = minValue.ToString();
                        }
                        else if (enteredValue > maxValue)
                        {
                            UserMessage.PromptWarning(string.Format(new Loc("Configuration:Parameter_Value_Out_Of_Range").Text, minValue, maxValue));
                            textBox.Text = maxValue.ToString();
                        }
                    }
                    else
                    {
                        // Text that is not a number is replaced by the minimum, so the following
                        // parse in the LostFocus handler always succeeds.
                        UserMessage.PromptWarning(new Loc("Configuration:Parameter_Value_Must_Be_Number").Text);
                        textBox.Text = minValue.ToString();
                    }
                }
            }
        }
        /// <summary>
        /// Fixes the whole bus in place: baud rates first, then addresses.
        /// </summary>
        private void FixConflictsButton_Click(object sender, RoutedEventArgs e)
        {
            this.machineModel.TryToFixNetworkBaudRateSettings(this.ProfibusBusModel.NetworkBus, this.ProfibusBusModel.ConnectedBusObjects);
            // The result of the baud-rate fix is not checked. Only the address fix decides which
            // message the user sees.
            bool fixWasSuccessful = this.machineModel.TryToFixNetworkBusAddressSettings(this.ProfibusBusModel.NetworkBus, this.ProfibusBusModel.ConnectedBusObjects);

            if (!fixWasSuccessful)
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
