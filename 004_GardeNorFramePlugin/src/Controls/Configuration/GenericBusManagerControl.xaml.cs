/*
 * Shows a bus manager device and lets the user add slave devices to it, assign network addresses,
 * remove it or run its consistency checks. Each action climbs the visual tree to the hosting
 * MachineConfigurationControl and hands the work to it or to its MachineModel. Adding a device
 * opens that control's add-device dialog with a callback; when the callback receives a device, it
 * is joined to this bus and the configuration, checks rerun and all connections are rerouted when
 * idle. Size changes of the template's panel are written back into the device model so its
 * position can be corrected.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.Localisation;
using _3S.CoDeSys.Core;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.Controls.Configuration
{
    /// <summary>
    /// Interaction logic for GenericBusManagerControl.xaml
    /// </summary>
    public partial class GenericBusManagerControl : UserControl
    {
        #region Fields

        /// <summary>
        /// Registered without metadata, so no callback runs on change; the DataContext of MainGrid
        /// is set only by the CLR setter below.
        /// </summary>
        public static readonly DependencyProperty BusMangerDeviceModelProperty = DependencyProperty.Register("BusMangerDeviceModel", typeof(GenericBusMangerDeviceModel), typeof(GenericBusManagerControl));

        #endregion

        #region Constructor

        public GenericBusManagerControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        public GenericBusMangerDeviceModel BusMangerDeviceModel
        {
            get { return (GenericBusMangerDeviceModel)GetValue(BusMangerDeviceModelProperty); }
            set
            {
                // Bindings and direct SetValue calls bypass this setter, so only assignments
                // through the property give MainGrid, and the template panel inheriting from it,
                // the model as DataContext.
                this.MainGrid.DataContext = value;
                SetValue(BusMangerDeviceModelProperty, value);
            }
        }


        #endregion

        /// <summary>
        /// Returns the MachineConfigurationControl
        /// </summary>
        /// <param name="element">Given Element</param>
        /// <returns>The MachineConfigurationControl</returns>
        public MachineConfigurationControl GetMachineConfigurationControl(DependencyObject element)
        {
            // Returns null when no MachineConfigurationControl is found among the ancestors.
            while (element != null && !(element is MachineConfigurationControl))
            {
                element = System.Windows.Media.VisualTreeHelper.GetParent(element);
            }

            return element as MachineConfigurationControl;
        }

        private void OpenAddDeviceDialog()
        {
            MachineConfigurationControl control = this.GetMachineConfigurationControl(this);
            // Without a hosting configuration control no dialog opens.
            if (control != null)
            {
                // The callback runs when the dialog reports a device, and it is what joins that
                // device to this bus.
                MachineConfigurationControl.deviceAddedDelegate addedDelegate = addObjectDialog_DeviceAddedEvent;
                control.OpenAddDeviceDialog(this.BusMangerDeviceModel.ObjectGuid, addedDelegate, NewGUIAddObjectDialog.ObjectType.BusSlaveDevice);
            }
        }

        void addObjectDialog_DeviceAddedEvent(IDeviceModel addedDevice)
        {
            if (addedDevice != null)
            {
                MachineConfigurationControl control = this.GetMachineConfigurationControl(this);

                // For a Modbus manager, existing bus connection models are removed and the model's
                // pre-add action runs before the new device is added.
                if (this.BusMangerDeviceModel.DeviceType == Domain.EnumerationsAndConstants.DeviceTypes.Modbus_Manager)
                {
                    control.MachineModel.RemoveAllBusConnectionModels(this.BusMangerDeviceModel);
                    this.BusMangerDeviceModel.PerformActionBeforeADeviceWasDirectlyAdded();
                }

                // The device is passed by its ObjectGuid and added both to this bus and to the
                // configuration.
                control.MachineModel.AddExistingDeviceModelToNetworkBusAndConfiguration(this.BusMangerDeviceModel, addedDevice.ObjectGuid, false);

                // Checks run after the addition so they include the new device.
                control.MachineModel.DoAllConsistencyChecks();

                //Reroute all connection models when the added device was introduced to the configuration
                MachineConfigurationControl.TriggerSupressRoutingAndRerouteAllWhenIdle();
            }
        }

        /// <summary>
        /// Trigger DeviceModel.Position Changed Event to reroute Connection Models when a device was added.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">EventArgs.</param>
        private void VirtualConnectorControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (this.BusMangerDeviceModel != null)
            {
                // Need to trigger the DeviceModel.Position property when the control is loaded
                //to reroute all ConnectionModels (e.g. after Project-Save And Re-Open Project).
                this.BusMangerDeviceModel.Position = this.BusMangerDeviceModel.Position;
            }
        }

        /// <summary>
        /// Remove Bus from Project Preperation
        /// </summary>
        /// <param name="sender">MenuItem</param>
        /// <param name="e">ClickEvent</param>
        private void RemoveMenuItem_Click(object sender, RoutedEventArgs e)
        {
            Loc localisationTest = new Localisation.Loc("Configuration:Remove_Bus_Warning");
            // Only an OK answer removes the bus; any other result leaves the project unchanged.
            PromptResult userResult = UserMessage.PromptWithCancel(localisationTest.Text);

            if (userResult == PromptResult.OK)
            {
                this.GetMachineConfigurationControl(this).RemoveDeviceModelFromProject(this.BusMangerDeviceModel);
            }
        }

        /// <summary>
        /// Clicking on Assign Adresses Menu
        /// </summary>
        /// <param name="sender">MenuItem</param>
        /// <param name="e">ClickEvent</param>
        private void AssignAdressesMenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.GetMachineConfigurationControl(this).AssignNetworkAddresses(this.BusMangerDeviceModel);
        }

        /// <summary>
        /// Sizechange of the GenericBusManager
        /// </summary>
        /// <param name="sender">GenericBusMasterStype</param>
        /// <param name="e">SizeChangedEvent</param>
        void GenericBusManagerStyleStackpanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The sender is the template's StackPanel, whose DataContext is inherited from
            // MainGrid; a context that is not an IDeviceModel is ignored.
            FrameworkElement Slaveobj = (FrameworkElement)sender;
            object context = Slaveobj.DataContext;

            if (context != null)
            {
                IDeviceModel model = context as IDeviceModel;

                if (model != null)
                {
                    // The rendered size is stored in the model first so the position check uses
                    // the current dimensions; a panel grown to 180 by 40, for example, is checked
                    // with those values.
                    model.Width = Slaveobj.ActualWidth;
                    model.Height = Slaveobj.ActualHeight;

                    this.GetMachineConfigurationControl(this).MachineModel.CheckAndCorrectDeviceModelPosition(model);
                }
            }
        }


        /// <summary>
        /// Adding Device to the Project
        /// </summary>
        /// <param name="sender">Parent Freeport Connector</param>
        /// <param name="e">Addevent</param>
        private void FreePortConnector_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            VirtualConnectorControl downControl = (VirtualConnectorControl)sender;

            // Only the free port, identified by FREE_PORT_NAME, starts adding a device; clicks on
            // other connectors just mark the event handled.
            if (downControl.VirtualConnector.Name.Equals(GenericBusMangerDeviceModel.FREE_PORT_NAME))
            {
                if (this.BusMangerDeviceModel.IsRemoveEnabled)
                {
                    String addDeviceMessageKey = this.BusMangerDeviceModel.AddDeviceMessage();
                    // result starts as Cancel and becomes OK only when the bus allows direct
                    // adding; otherwise the user sees an info message naming the bus and no dialog
                    // opens.
                    PromptResult result = PromptResult.Cancel;
                    if (!this.BusMangerDeviceModel.AllowToDirectlyAddDevices)
                    {
                        UserMessage.PromptInfo(string.Format(new Localisation.Loc(addDeviceMessageKey).Text, this.BusMangerDeviceModel.CustomName));
                    }
                    else
                    {
                        result = PromptResult.OK;
                    }
                    if (result == PromptResult.OK)
                    {
                        OpenAddDeviceDialog();
                    }
                }
            }
            // Marking the event handled in every case keeps the click from bubbling on to parent
            // elements.
            e.Handled = true;
        }

        private void DisableBusConsistencyChecksMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Both the bus and the connection menu items use this handler: bus checks run first,
            // then the connection models of this bus are checked.
            this.GetMachineConfigurationControl(this).MachineModel.DoAllNetworkBusConsistencyChecks(this.BusMangerDeviceModel);
			this.GetMachineConfigurationControl(this).MachineModel.ConsistencyCheckAllNetworkBusConnectionModels(this.BusMangerDeviceModel);
		}

    }
}
