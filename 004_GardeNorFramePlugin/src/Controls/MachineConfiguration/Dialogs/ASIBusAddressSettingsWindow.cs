/*
 * Runs a dialog for checking and repairing ASI bus slave addresses. Assigning Model binds the
 * slave list to it, gives it the machine model and runs a consistency check on it. The selected
 * list item drives three read-only properties, and the selection handler raises change
 * notifications so their bindings refresh. The fix button asks the machine model to repair the bus
 * addresses and shows a localized message saying whether that worked.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.CoDeSys;

namespace GardeNor.Frame.Plugin.Controls.MachineConfiguration.Dialogs
{
	/// <summary>
	/// Interaction logic for ASIBusAddressSettingsWindow.xaml
	/// </summary>
	public partial class ASIBusAddressSettingsWindow : Window, INotifyPropertyChanged
	{
		private readonly IMachineConfigurationModel machineModel;
        private readonly IProjectModel projectModel;
        private ASIBusAdressSettingsModel aSIBusAdressSettingsModel = null;

		#region CTOR
		public ASIBusAddressSettingsWindow(IMachineConfigurationModel machineModel,  IProjectModel projectModel)
		{
			this.machineModel = machineModel;
            this.projectModel = projectModel;
			InitializeComponent();            
		}
        #endregion

        #region Properties
        public ASIBusAdressSettingsModel Model
        {
            get
            {
                return aSIBusAdressSettingsModel;
            }

            set
            {
                aSIBusAdressSettingsModel = value;
                // The list binds to the model, but the properties grid and the name box bind to
                // the window itself, so their bindings read the selection-based properties below.
                ASISlaveDevicesListBox.DataContext = value;
                ASISlaveDevicePropertiesGrid.DataContext = this;
                ASISlaveDeviceNameTextBox.DataContext = this;
                // The model gets the machine model just before DoConsistencyCheck runs. The value
                // must be non-null, because this line dereferences it.
                Model.MachineModel = machineModel;
                Model.DoConsistencyCheck();
            }
        }

        public IProjectModel ProjectModel
        {
            get
            {
                return projectModel;
            }
        }

        public bool ConsistencyCheckOfSelectedBusDeviceDisabled
        {
            get
            {
                // With nothing selected this returns false. Otherwise the model decides for the
                // selected device.
                if (this.ASISlaveDevicesListBox.SelectedItem != null)
                {
                    // If the selected item is not an IBusDeviceModel, `as` yields null and that
                    // null is passed to the model.
                    return Model.ConsistencyCheckOfBusDeviceDisabled(this.ASISlaveDevicesListBox.SelectedItem as IBusDeviceModel);
                }
                return false;
            }
        }

        public IParameterValueObject2 AddressParameterOfSelectedItem
        {
            get
            {
                // Returns null until a model is assigned or while nothing is selected.
                if (Model != null)
                    if (this.ASISlaveDevicesListBox.SelectedItem != null)
                        return Model.GetAddressParameter(this.ASISlaveDevicesListBox.SelectedItem as IBusDeviceModel);
                return null;
            }
        }

        public IBusDeviceModel SelectedASISlaveDevicesListBoxItem
        {
            get
            {
                if (this.ASISlaveDevicesListBox.SelectedItem != null)
                {
                    return this.ASISlaveDevicesListBox.SelectedItem as IBusDeviceModel;
                }
                return null;
            }
        }
        #endregion Properties

		#region Events
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// These properties are computed and have no setters, so bound controls only re-read them
        /// when this handler raises PropertyChanged. The strings must match the property names
        /// exactly.
        /// </summary>
        void ASISlaveDevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NotifyPropertyChanged("AddressParameterOfSelectedItem");
            NotifyPropertyChanged("ConsistencyCheckOfSelectedBusDeviceDisabled");
            NotifyPropertyChanged("SelectedASISlaveDevicesListBoxItem");
        }

        protected void NotifyPropertyChanged(string info)
        {
            // With no subscribers the event field is null, so raising does nothing.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        void AddressTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        private void FixConflictsButton_Click(object sender, RoutedEventArgs e)
        {
            // The repair works on the bus of the current Model, so Model must be set before this
            // button is used. The dialog itself only reports the boolean result.
            bool addressConfigurationFixed = this.machineModel.TryToFixNetworkBusAddressSettings(this.Model.NetworkBus);
            if (!addressConfigurationFixed)
            {
                UserMessage.PromptError(new Loc("Configuration:AddressConfigurationCannotBeFixed_Msg").Text);
            }
            else
            {
                UserMessage.PromptInfo(new Loc("Configuration:AddressConfigurationFixed_Msg").Text);
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
		#endregion
    }
}
