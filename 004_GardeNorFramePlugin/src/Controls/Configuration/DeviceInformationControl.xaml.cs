/*
 * Keeps one content control's DataContext pointed at whichever information model a selection
 * source last reported, so the data templates in the XAML decide what is drawn. Each constructor
 * wires a different set of sources: the machine configuration control and its machine model, a
 * device selection list, one provider, or a provider set later through the
 * ProvidingDeviceInformation property. The "..." button of a network bus model passes its model
 * back to the stored machine configuration control for address assignment. One constructor also
 * lets an online information control fill a collapsed grid and then shows that grid.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using GardeNor.Frame.Plugin.Controls.Commissioning;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration
{
    /// <summary>
    ///     Control that displays configuration and metadata of the device.
    /// </summary>
    public partial class DeviceInformationControl
    {

        #region Dependency Properties

        /// <summary>
        /// Defaults to null, and its change callback subscribes the control to each new provider,
        /// whether set in code or by a binding.
        /// </summary>
        public static readonly DependencyProperty ProvidingDeviceInformationProperty =
            DependencyProperty.Register("ProvidingDeviceInformation", typeof(IProvidingDeviceInformation), typeof(DeviceInformationControl),
                new UIPropertyMetadata(null, OnControlProvidingDeviceInformationPropertyChanged));

        #endregion Dependency Properties


        /// <summary>
        /// Set only by the constructors that take a MachineConfigurationControl, and used by the
        /// bus address button handler.
        /// </summary>
        private readonly MachineConfigurationControl machineConfigurationControl;

        /// <summary>
        ///     Subscribes to the selection changes of the new information provider.
        /// </summary>
        private static void OnControlProvidingDeviceInformationPropertyChanged(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var oldProvider = e.OldValue as IProvidingDeviceInformation;
            var owner = d as DeviceInformationControl;
            if (oldProvider != null && owner != null)
            {
                oldProvider.DeviceInformationSelectionChanged -= owner.InformationModelSelectionChanged;
            }

            // Clearing the property to null returns early once the previous provider is released.
            if (e.NewValue == null)
            {
                return;
            }


            if (e.NewValue is IProvidingDeviceInformation)
            {
                var control = d as DeviceInformationControl;
                // The property is registered on this control type, so the as-cast only guards
                // against an unexpected owner.
                if (control != null)
                {
                    ((IProvidingDeviceInformation)e.NewValue).DeviceInformationSelectionChanged += control.InformationModelSelectionChanged;
                }
            }


        }

        /// <summary>
        /// Reacts on changing of selection in the treeview, when a MachineConfigurationControl exists.
        /// </summary>
        public DeviceInformationControl(MachineConfigurationControl machineConfigurationControl, DeviceSelectionControl deviceSelectionControl)
        {
            InitializeComponent();
            this.machineConfigurationControl = machineConfigurationControl;
            // Both the treeview control and its MachineModel raise selection events, so a
            // selection from either one updates the panel.
            RegisterEventHandler(machineConfigurationControl);
            // Selections from the device list go to the same handler, so whichever source fires
            // last decides what is shown.
            deviceSelectionControl.InformationModelSelectionChanged += InformationModelSelectionChanged;
        }

        private void RegisterEventHandler(MachineConfigurationControl machineConfigControl)
        {
            // Register ContentControl with the control handling the treeview
            machineConfigControl.DeviceInformationSelectionChanged += InformationModelSelectionChanged;

            // Register ContentControl with the machine model
            machineConfigControl.MachineModel.DeviceInformationSelectionChanged += InformationModelSelectionChanged;
        }

        public DeviceInformationControl(IProvidingDeviceInformation providingDeviceInformation)
        {
            InitializeComponent();
            providingDeviceInformation.DeviceInformationSelectionChanged += InformationModelSelectionChanged;
        }

        public DeviceInformationControl()
        {
            InitializeComponent();
        }

        public IProvidingDeviceInformation ProvidingDeviceInformation
        {
            get { return (IProvidingDeviceInformation) GetValue(ProvidingDeviceInformationProperty); }
            set { SetValue(ProvidingDeviceInformationProperty, value); }
        }

        /// <summary>
        /// Reacts on changing of selection in the treeview, when connected to a device.
        /// </summary>
        public DeviceInformationControl (MachineConfigurationControl machineConfiguration,
            OnlineDeviceInformationControl onlineDeviceInformationControl)
        {
            InitializeComponent();
            machineConfigurationControl = machineConfiguration;

            RegisterEventHandler(machineConfiguration);

            // The online control fills the grid that the XAML declares as collapsed. It shares a
            // cell with mainControl, so it is drawn over mainControl once visible.
            onlineDeviceInformationControl.ShowOnlineDeviceInformation(onlineDeviceInformation);

            onlineDeviceInformation.Visibility = Visibility.Visible;
        }

        /// <summary>
        ///     Changes the view model of the displayed information content control.
        /// </summary>
        private void InformationModelSelectionChanged(object sender, InformationEventArgs e)
        {
            // mainControl's Content is bound to its DataContext, so assigning a model here picks
            // the implicit DataTemplate for that model's type. For example, a
            // NetworkBusInformationModel renders the "..." button.
            mainControl.DataContext = e.InformationModel;
        }

        /// <summary>
        ///     Sets the view model of the displayed information content control to null.
        /// </summary>
        public void CleanUpInformation()
        {
            // Only the display is cleared. The subscriptions stay, so the next selection event
            // fills it again.
            mainControl.DataContext = null;
        }


        #region Event Handlers

        /// <summary>
        ///     Shows dialog for local bus address assignment.
        /// </summary>
        private void ModifyBusAddressConfigurationButton_Click(object sender, RoutedEventArgs e)
        {
            // The template binds Tag to the model. Checking IsSetupEnabled again matches the
            // button's IsEnabled binding.
            var networkBusInformationModel = ((Button)sender).Tag as NetworkBusInformationModel;
            if (networkBusInformationModel != null && networkBusInformationModel.IsSetupEnabled)
            {
                INetworkBus networkBus = networkBusInformationModel.NetworkBus;
                machineConfigurationControl.AssignNetworkAddresses(networkBus);
            }
        }


        private void Url_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Process.Start with a URL string opens it with the shell's default handler,
                // usually the browser.
                Process.Start(((Hyperlink)sender).NavigateUri.ToString())?.Dispose();
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, and the click otherwise has no effect.
                Log.Error(ex.Message);
            }
        }

        #endregion Event Handlers
    }
}
