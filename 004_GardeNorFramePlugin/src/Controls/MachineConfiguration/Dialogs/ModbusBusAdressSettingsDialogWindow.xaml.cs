/*
 * Code-behind for a WPF dialog that lists the devices connected to one Modbus network bus, shows
 * the parameters of the selected device and marks address conflicts. Assigning ModbusAdressModel
 * makes the window its own data context, subscribes to the model's changes and runs a first
 * conflict check. The check runs again on every ParameterValue change and after each fix attempt.
 * Properties that depend on the selected device read BusDevicesListBox.SelectedItem on every get,
 * so the selection handler only has to raise change notifications for them. The model must be
 * assigned before a device is selected, because those getters dereference it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs;


namespace GardeNor.Frame.Plugin.Controls.MachineConfiguration.Dialogs
{
	
	/// <summary>
	/// Interaction logic for ModbusBusAdressSettingsDialogWindow.xaml
	/// </summary>
	public partial class ModbusBusAdressSettingsDialogWindow : Window, INotifyPropertyChanged
	{

	    private readonly IMachineConfigurationModel machineModel;
	    private readonly IProjectModel projectModel;
	    private ModbusAdressSettingsModel modbusAdressModel;
	    /// <summary>
	    /// Parameter whose value text box last received focus; it is not reset when another device
	    /// is selected.
	    /// </summary>
	    private IParameterValueObject selectedParameterDataElement;

        public ModbusBusAdressSettingsDialogWindow(IProjectModel projectModel, IMachineConfigurationModel machineModel)
	    {
	        this.projectModel = projectModel;
	        this.machineModel = machineModel;
	        
	        InitializeComponent();
	    }

	    public ModbusAdressSettingsModel ModbusAdressModel
	    {
	        get { return modbusAdressModel; }
	        set
	        {
	            modbusAdressModel = value;
	            
	            // With the window as data context, bindings reach the model only through
	            // properties of this window such as ModbusAdressModel.
	            DataContext = this;
	            DeviceNameTextBox.DataContext = this;
	            
                // Keeps conflict flags current while the user edits; the handler below reacts only
                // to ParameterValue.
                modbusAdressModel.PropertyChanged += modbusAdressModel_PropertyChanged;
	            // Runs once immediately so conflicts that already exist are marked as soon as the
	            // model is assigned.
	            DoConsistencyCheck();
	        }
	    }

	    void modbusAdressModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
	        if(e.PropertyName.Equals("ParameterValue"))
	        {
	            DoConsistencyCheck();
	        }

	    }

	    /// <summary>
	    /// True when the model reports that the consistency check is off for the selected device,
	    /// and false when nothing is selected. Bindings re-read it only when the selection handler
	    /// raises its name.
	    /// </summary>
	    public bool ConsistencyCheckOfSelectedBusDeviceDisabled
	    {
	        get
	        {
	            if (BusDevicesListBox.SelectedItem != null)
	            {
	                return modbusAdressModel.ConsistencyCheckOfBusDeviceDisabled(BusDevicesListBox.SelectedItem as IBusDeviceModel);
	            }
	            
	            return false;
	        }
	    }

	    /// <summary>
	    /// Asks the machine model for a conflict check of the bus, then copies each returned
	    /// device's HasAddressConflict onto the device in ConnectedBusObjects with the same
	    /// ObjectGuid. The dictionary values are not used here. Returned devices with no match are
	    /// skipped, so only the objects the dialog shows are updated.
	    /// </summary>
	    private void DoConsistencyCheck()
	    {
	        Dictionary<IBusDeviceModel, IParameterValueObject> consistencyCheckResult =
	            machineModel.ConsistencyCheckBusAddressConfiguration(ModbusAdressModel.NetworkBus);
	        
	        // update all bus device models
	        ICollection<IBusDeviceModel> connectedBusObjectsOfNetworkBus = ModbusAdressModel.ConnectedBusObjects;
	        
	        foreach (var busDeviceModel in consistencyCheckResult.Keys)
	        {
	            IBusDeviceModel viewModel = connectedBusObjectsOfNetworkBus.ToList()
	                .Find(device => device.ObjectGuid == busDeviceModel.ObjectGuid);
	            
                if (viewModel != null)
	            {
	               viewModel.HasAddressConflict = busDeviceModel.HasAddressConflict;
	            }
	        }
	    }

	    public IProjectModel ProjectModel
	    {
	        get { return projectModel; }
	    }

	    public IBusDeviceModel CurrentSelectedBusDevice
	    {
	        get
	        {
	            if (BusDevicesListBox.SelectedItem != null)
	            {
	                return BusDevicesListBox.SelectedItem as IBusDeviceModel;
	            }
	            
	            return null;
	        }
	    }
	    
	    /// <summary>
	    /// Builds a fresh list on every get; with no selection it returns an empty list, so the
	    /// parameter view clears.
	    /// </summary>
	    public ICollection<IParameterValueObject> ParameterDataElementsOfCurrentSelectedBusDevice
	    {
	        get
	        {
	            if (BusDevicesListBox.SelectedItem != null)
	            {
	                // Note: It's important to order this collection of parameters by name as the display
	                // name is not guaranteed to be displayed at first and then the data value. This only works for the
	                // Modbus Slave device.

	                return modbusAdressModel.ParameterDataElementsOfBusDevice(BusDevicesListBox.SelectedItem as IBusDeviceModel)
	                                        .OrderBy(parameterData => parameterData.Name).ToList();
	            }
	            
	            return new List<IParameterValueObject>();
	        }
	    }
	    
		#region INotifyPropertyChanged implementation

		public event PropertyChangedEventHandler PropertyChanged;
		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		#endregion

		#region further private methods

		/// <summary>
		/// Raises PropertyChanged for the given name, and does nothing while no handler is
		/// attached.
		/// </summary>
		protected void NotifyPropertyChanged(String info)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(info));
			}
		}

		/// <summary>
		/// The notifications come first so that bindings re-read the selection-based getters. The
		/// master flag is then reset and recomputed, so it never carries over from the previous
		/// device.
		/// </summary>
		private void BusDevicesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			NotifyPropertyChanged("ParameterDataElementsOfCurrentSelectedBusDevice");
			NotifyPropertyChanged("CurrentSelectedBusDevice");

            //Reset this for new selected device
            IsModbusMasterSelected = false;
            NotifyPropertyChanged("IsModbusMasterSelected");

            NotifyPropertyChanged("ConsistencyCheckOfSelectedBusDeviceDisabled");

            if (BusDevicesListBox.SelectedItem != null)
            {
                // Set the Flag when the selected node is the master
                IBusDeviceModel deviceModel = BusDevicesListBox.SelectedItem as IBusDeviceModel;
                if(deviceModel != null)
                {
                    // A device counts as master either by its device type or when its address
                    // parameter holds "0". For example, a slave-type device whose address reads
                    // "0" still sets the flag.
                    if(deviceModel.DeviceType == Domain.EnumerationsAndConstants.DeviceTypes.Modbus_Master || (deviceModel.AddressParameter != null && deviceModel.AddressParameter.Value == "0"))
                    {
                        IsModbusMasterSelected = true;
                        NotifyPropertyChanged("IsModbusMasterSelected");
                    }
                }     
            }

            
		}

        bool isModbusMasterSelected = false;
        /// <summary>
        /// Plain property with no notification of its own, which is why every assignment in the
        /// selection handler is followed by an explicit NotifyPropertyChanged call.
        /// </summary>
        public bool IsModbusMasterSelected
        {
            get { return isModbusMasterSelected; }
            set { isModbusMasterSelected = value; }
        }
		#endregion

        
        /// <summary>
        /// Only integer text is handled; any other text is left as typed and not checked. Writing
        /// back val.ToString() normalises the entry, e.g. "007" becomes "7" and "+12" becomes "12",
        /// before the address rules run.
        /// </summary>
        private void NodeIDTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if(BusDevicesListBox.SelectedItem == null || textBox == null)
            {
                return;
            }

            int val;
            bool isNumber = int.TryParse(textBox.Text, out val);
            if (!isNumber)
            {
                return;
            }

            textBox.Text = val.ToString();

            CheckModbusMasterParamert(textBox);                           
        }

        /// <summary>
        /// Checks apply only when the text box is bound to a parameter object whose value is not
        /// "0". Typing "0" shows an error and restores the old value, and any number outside 1 to
        /// 247 does the same. Example: with the value "5", typing "300" reverts to "5". Typing "0"
        /// also reverts to "5", which then passes the range check without a second message.
        /// </summary>
        private static void CheckModbusMasterParamert(TextBox textBox)
        {
            object obj = textBox.DataContext;
            if (obj != null && obj is IParameterValueObject)
            {
                IParameterValueObject pVauleObj = (IParameterValueObject)obj;
                if(!pVauleObj.Value.Equals("0"))
                {
                    if (textBox.Text.Equals("0"))
                    {
                        UserMessage.PromptError(new Loc("Configuration:Modbus_AddressSettingsDialog_ChangeToMasterNotAllowed_msg").Text);
                        textBox.Text = pVauleObj.Value;
                    }

                    int val;
                    bool isNumber = int.TryParse(textBox.Text, out val);
                    if (isNumber)
                    {
                        if (val < 1 || val > 247)
                        {
                            UserMessage.PromptError(string.Format(new Loc("Configuration:Parameter_Value_Out_Of_Range").Text, "1", "247"));
                            textBox.Text = pVauleObj.Value;
                        }
                    }
                }
            }
        }

	    private void FixConflictsButton_Click(object sender, RoutedEventArgs e)
	    {
            
	        // The machine model reports whether it could resolve the bus address settings; the
	        // result only decides which message is shown.
	        bool fixResult = machineModel.TryToFixNetworkBusAddressSettings(modbusAdressModel.NetworkBus);
            if (!fixResult)
	        {
	            UserMessage.PromptError(new Loc("Configuration:AddressConfigurationCannotBeFixed_Msg").Text);
	        }
            else
            {
                UserMessage.PromptInfo(new Loc("Configuration:AddressConfigurationFixed_Msg").Text);
            }

	        // Runs whatever the result, so the conflict flags reflect any addresses the fix
	        // attempt changed.
	        DoConsistencyCheck();
	    }

	    public IParameterValueObject CurrentSelectedParameterValueObject
	    {
	        get
	        {
	            return selectedParameterDataElement;
	        }
	    }

        /// <summary>
        /// Remembers which parameter is being edited, so that bindings to
        /// CurrentSelectedParameterValueObject follow the focused field.
        /// </summary>
        private void ParameterDataValueTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox)
            {
				var textBox = (TextBox)sender;

				if (textBox.DataContext != null && textBox.DataContext is IParameterValueObject)
                {
					selectedParameterDataElement = (IParameterValueObject)textBox.DataContext;
                    NotifyPropertyChanged("CurrentSelectedParameterValueObject");
                }
            }    
        }

	    /// <summary>
	    /// Any exception from the copy is logged and shown with its message. The success message
	    /// appears only when the copy completed.
	    /// </summary>
	    private void CopyModbusParameterButton_Click(object sender, RoutedEventArgs e)
	    {
	        try
	        {
	            modbusAdressModel.CopyAllParametersButAddressToConnectedObjects();
	        }
	        catch(Exception ex)
	        {
	            Log.Error(ex);
	            UserMessage.PromptError(string.Format(new Loc("MachineConfiguration:Modbus_AddressSettingsDialog_CopyModbusMasterParameterFailed_msg").Text, ex.Message));
	            return;
	        }
	        
	        UserMessage.PromptInfo(new Loc("MachineConfiguration:Modbus_AddressSettingsDialog_CopyModbusMasterParameterSuccessful_msg").Text);
	    }
	}
}
