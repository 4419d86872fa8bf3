/*
 * Lets the user pick a configuration section of the device held by a PLCParameterControl and opens
 * that section's editor. Setting PLCParameterControl builds a ConfigurationDeviceModel, binds it
 * to MainGrid so the expanders inside inherit it, subscribes to the owner's update events and
 * opens the top expander. Each expander template sends two gestures to a model command: expanding
 * a collapsed item, and clicking an item that is already expanded. Around a device rebuild the
 * owner raises DeviceModelWillBeUpdated and then DeviceModelHasBeenUpdated; the first saves the
 * selection from the old model and the second applies it to a newly built one. Double-clicking the
 * image or pressing the button collapses the top expander and hands control back to the owner's
 * machine view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace GardeNor.Frame.Plugin.Controls.Configuration
{
	/// <summary>
	/// Interaction logic for DeviceParameterSelectionControl.xaml
	/// </summary>
	public partial class DeviceParameterSelectionControl
	{
        #region Variables

        /// <summary>
        /// Owner that supplies the device to configure, closes editors, switches views and raises
        /// the rebuild events; it must be assigned before any handler here that dereferences it can
        /// run.
        /// </summary>
        private PLCParameterControl plcParameterControl;
        private bool deviceModelHasBeenUpdated;
        /// <summary>
        /// View model bound to MainGrid; a new instance replaces it each time the owner is assigned
        /// and each time the device is rebuilt.
        /// </summary>
        private EditDeviceParameterModels.ConfigurationDeviceModel model;
        /// <summary>
        /// Opaque snapshot returned by GetSelectionState on the old model and only ever passed back
        /// to ApplySelection on the next one; it stays null until the first rebuild starts.
        /// </summary>
        private object latestSelectionState;

		#endregion Variables

		#region Constructor

		public DeviceParameterSelectionControl()
		{
			InitializeComponent();
		}

        #endregion Constructor

        #region Properties

        /// <summary>
        /// The value must not be null, because DeviceModelToConfigure is read from it at once. The
        /// model is built before UpdateExpanderContents binds it, so the grid never receives a
        /// model that belongs to a different owner.
        /// </summary>
        public PLCParameterControl PLCParameterControl
        {
            get { return plcParameterControl; }
            set
            {
                if (plcParameterControl != null)
                {
                    plcParameterControl.DeviceModelWillBeUpdated -= PlcParameterControl_DeviceModelWillBeUpdated;
                    plcParameterControl.DeviceModelHasBeenUpdated -= PlcParameterControl_DeviceModelHasBeenUpdated;
                }
                plcParameterControl = value;
                model = new EditDeviceParameterModels.ConfigurationDeviceModel(plcParameterControl.DeviceModelToConfigure, plcParameterControl);
                // The image sits inside MainGrid, so this local DataContext keeps it bound to the
                // owner instead of inheriting the device model that MainGrid carries.
                MachineConfigurationImage.DataContext = plcParameterControl;
                plcParameterControl.DeviceModelWillBeUpdated += PlcParameterControl_DeviceModelWillBeUpdated;
                plcParameterControl.DeviceModelHasBeenUpdated += PlcParameterControl_DeviceModelHasBeenUpdated;
                // Runs last, once the model field holds the model for this owner, so the binding
                // and the expansion it triggers both see the new model.
                UpdateExpanderContents();
            }
        }

        #endregion Properties

        #region Event handlers        

        /// <summary>
        /// Second half of a rebuild. It builds a model from the owner's current device and restores
        /// the saved selection before binding it, so the expanders appear with the earlier item
        /// already selected. It relies on DeviceModelWillBeUpdated having run first; otherwise
        /// latestSelectionState is still null or holds the state saved before an older rebuild.
        /// </summary>
        private void PlcParameterControl_DeviceModelHasBeenUpdated(IDeviceModel deviceModelThatHasBeenUpdated)
        {
            deviceModelHasBeenUpdated = true;
            model = new EditDeviceParameterModels.ConfigurationDeviceModel(plcParameterControl.DeviceModelToConfigure, plcParameterControl);
            model.ApplySelection(latestSelectionState);
            // Rebinding leaves ParametersExpander.IsExpanded unchanged, so a rebuild does not
            // raise Expanded on it again.
            MainGrid.DataContext = model;
        }

        /// <summary>
        /// First half of a rebuild: the selection must be read from the model that is still bound,
        /// before the handler above replaces it.
        /// </summary>
        private void PlcParameterControl_DeviceModelWillBeUpdated(IDeviceModel deviceModelThatWillBeUpdated)
        {
            //remember which device and parameters were selected
            latestSelectionState = model.GetSelectionState();
        }

        #endregion Event handlers

        #region Methods        

        /// <summary>
        /// Binds the current model and opens the top expander. The false-to-true change of
        /// IsExpanded raises Expanded, which lets ParametersExpander_Expanded run its command. When
        /// the expander is already open nothing is raised, so this path does not run the command a
        /// second time.
        /// </summary>
        private void UpdateExpanderContents()
        {
            if (plcParameterControl != null)
            {
                MainGrid.DataContext = model;

                if (!ParametersExpander.IsExpanded)
                {
                    ParametersExpander.IsExpanded = true;
                }
            }
        }

        #endregion Methods

        #region TreeExpanderEventHandler

        /// <summary>
        /// Attached only to ParametersExpander, so sender is always that expander and its
        /// DataContext is the object inherited from MainGrid. The command runs only when that
        /// object is a ParametersModel; any other type makes the expansion do nothing here.
        /// </summary>
        private void ParametersExpander_Expanded(object sender, RoutedEventArgs e)
        {
            var expander = (Expander)sender;
            var paramModel = expander.DataContext as EditDeviceParameterModels.ParametersModel;
            if (paramModel != null)
            {
                //Parameters->expand->show editor
                paramModel.Command.Execute(null);
            }
        }

        /// <summary>
        /// Opens the analog I/O editor through the command of the bound AnalogIOModel, and ignores
        /// items bound to any other type.
        /// </summary>
        private void AnalogIOExpander_Expanded(object sender, RoutedEventArgs e)
        {
            var expander = (Expander)sender;
            var analogModel = expander.DataContext as EditDeviceParameterModels.AnalogIOModel;
            if (analogModel != null)
            {
                //Hardware configuration->Analog I/O-> expand -> show editor
                analogModel.Command.Execute(null);
            }
        }

        /// <summary>
        /// ClickCount counts the clicks within one double-click gesture. The first click reports 1
        /// and is ignored, the second reports 2 and switches back, and a quick third click reports
        /// 3 and is ignored too.
        /// </summary>
        private void MachineConfigurationImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(e.ClickCount == 2)
            {
                SwitchBackToMachineConfiguration();
            }
        }

        /// <summary>
        /// The top expander is collapsed first because UpdateExpanderContents raises Expanded only
        /// when it changes IsExpanded from false to true. If it stayed open, the parameters command
        /// would be skipped the next time an owner is assigned. This method requires
        /// plcParameterControl to be set.
        /// </summary>
        private void SwitchBackToMachineConfiguration()
        {
            if (ParametersExpander.IsExpanded)
            {
                ParametersExpander.IsExpanded = false;
            }
            plcParameterControl.SwitchToMachineConfiguration();
        }

        private void GoBackToConfigurationButton_OnClick(object sender, RoutedEventArgs e)
        {
            SwitchBackToMachineConfiguration();
        }

        /// <summary>
        /// Runs on every expansion of an expert I/O device item. The parameterless command acts on
        /// the ConfigurationDeviceModel that the item is bound to.
        /// </summary>
        private void ExpertIODeviceItemExpander_Expanded(object sender, RoutedEventArgs e)
        {
            var expander = (Expander)sender;
            var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
            if (configurationModel != null && sender == e.OriginalSource)
            {
                //the command notifies the vm (and sets the selected tree item)
                configurationModel.Command.Execute(null);
            }
        }

        /// <summary>
        /// Expanded fires only on the change from collapsed to expanded, so a click on an item that
        /// is already open would not reach its editor. This tunnelling preview runs before the
        /// expander handles the click and runs the command again. It acts only when e.Source is the
        /// expander itself, so clicks that resolve to another element inside it are left to that
        /// element.
        /// </summary>
        private void ExpertIODeviceItemExpander_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var expander = (Expander)sender;
            if (expander != null && expander.IsExpanded)
            {
                if (e.Source == expander)
                {
                    // The unselect step runs before the command, so the selection the command sets
                    // is the one that remains afterwards.
                    var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
                    if (configurationModel != null)
                    {
                        //unselect because it may be already selected
                        configurationModel.UnselectAllChildrenExceptMe(configurationModel);
                        //the command notifies the vm (and sets the selected tree item)
                        configurationModel.Command.Execute(null);
                    }
                }
            }
        }

        private void DeviceParameterSelectionControl_OnLayoutUpdated(object sender, EventArgs e)
        {
            if (deviceModelHasBeenUpdated)
            {
                deviceModelHasBeenUpdated = false;
            }
        }

        /// <summary>
        /// Used by section headers that have no editor of their own. Closing the current editor
        /// stops an editor for the previously chosen item from staying open under the new
        /// selection. The OriginalSource check makes it react only to its own expansion and not to
        /// Expanded events bubbling up from expanders nested inside it.
        /// </summary>
        private void ExpanderWithoutEditor_Expanded(object sender, RoutedEventArgs e)
        {
            if (sender == e.OriginalSource)
            {
                plcParameterControl.CloseCurrentEditor();
            }
        }

        /// <summary>
        /// Expanded is a bubbling routed event, so the OriginalSource check stops a nested
        /// expander's expansion from also running this item's command.
        /// </summary>
        private void ExpanderSlotDevice_Expanded(object sender, RoutedEventArgs e)
        {
            if (sender == e.OriginalSource)
            {
                var expander = (Expander)sender;
                if (expander != null)
                {
                    var slotDeviceModel = expander.DataContext as EditDeviceParameterModels.SlotDeviceModel;
                    if (slotDeviceModel != null)
                    {
                        //the command notifies the vm (and sets the selected tree item)
                        slotDeviceModel.Command.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Click counterpart for slot devices. It runs only on an item that is already open, for
        /// the same reason as the expert I/O device item preview handler.
        /// </summary>
        private void ExpanderSlotDevice_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var expander = (Expander) sender;
            if (expander != null && expander.IsExpanded)
            {
                if (e.Source == expander)
                {
                    var slotDeviceModel = expander.DataContext as EditDeviceParameterModels.SlotDeviceModel;
                    if (slotDeviceModel != null)
                    {
                        //unselect because it may be already selected
                        slotDeviceModel.UnselectAllChildrenExceptMe(slotDeviceModel);
                        //the command notifies the vm (and sets the selected tree item)
                        slotDeviceModel.Command.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Expert I/O section: expansion runs ExpertIOCommand rather than the generic Command of
        /// the bound ConfigurationDeviceModel.
        /// </summary>
        private void ExpanderExpertIO_Expanded(object sender, RoutedEventArgs e)
        {
            if (sender == e.OriginalSource)
            {
                var expander = (Expander)sender;
                var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel ;
                if (configurationModel != null)
                {
                    //the command notifies the vm (and sets the selected tree item)
                    configurationModel.ExpertIOCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Runs ExpertIOCommand again when an open expert I/O item is clicked directly, after
        /// clearing the selection on the model's other children.
        /// </summary>
        private void ExpanderExpertIO_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var expander = (Expander)sender;
            if (expander != null && expander.IsExpanded)
            {
                if (e.Source == expander)
                {
                    var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
                    if (configurationModel != null)
                    {
                        //unselect because it may be already selected
                        configurationModel.UnselectAllChildrenExceptMe(configurationModel);
                        //the command notifies the vm (and sets the selected tree item)
                        configurationModel.ExpertIOCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Embedded I/O section: expansion runs EmbeddedIOCommand of the bound
        /// ConfigurationDeviceModel and ignores expansions bubbling up from nested items.
        /// </summary>
        private void ExpanderEmbeddedIO_Expanded(object sender, RoutedEventArgs e)
        {
            if (sender == e.OriginalSource)
            {
                var expander = (Expander)sender;
                var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
                if (configurationModel != null)
                {
                    //the command notifies the vm (and sets the selected tree item)
                    configurationModel.EmbeddedIOCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Runs EmbeddedIOCommand again when an already open embedded I/O item is clicked directly.
        /// </summary>
        private void ExpanderEmbeddedIO_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var expander = (Expander)sender;
            if (expander != null && expander.IsExpanded)
            {
                if (e.Source == expander)
                {
                    var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
                    if (configurationModel != null)
                    {
                        //unselect because it may be already selected
                        configurationModel.UnselectAllChildrenExceptMe(configurationModel);
                        //the command notifies the vm (and sets the selected tree item)
                        configurationModel.EmbeddedIOCommand.Execute(null);
                    }
                }
            }
        }
        
        /// <summary>
        /// TM5 section: expansion runs Tm5Command of the bound ConfigurationDeviceModel and ignores
        /// expansions from nested expanders.
        /// </summary>
        private void ExpanderTm5_Expanded(object sender, RoutedEventArgs e)
        {
            if (sender == e.OriginalSource)
            {
                var expander = (Expander) sender;
                var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
                if (configurationModel != null)
                {
                    //the command notifies the vm (and sets the selected tree item)
                    configurationModel.Tm5Command.Execute(null);
                }
            }
        }

        /// <summary>
        /// Runs Tm5Command again when an already open TM5 item is clicked directly, after clearing
        /// the selection on the other children.
        /// </summary>
        private void ExpanderTm5_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var expander = (Expander)sender;
            if (expander != null && expander.IsExpanded)
            {
                if (e.Source == expander)
                {
                    var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
                    if (configurationModel != null)
                    {
                        //unselect because it may be already selected
                        configurationModel.UnselectAllChildrenExceptMe(configurationModel);
                        //the command notifies the vm (and sets the selected tree item)
                        configurationModel.Tm5Command.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Embedded functions items are bound to a ConfigurationDeviceModel, and their own
        /// expansion runs its EmbeddedIOCommand.
        /// </summary>
        private void ExpanderEmbeddedFunctions_Expanded(object sender, RoutedEventArgs e)
        {
            if (sender == e.OriginalSource)
            {
                var expander = (Expander)sender;
                var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
                if (configurationModel != null)
                {
                    //the command notifies the vm (and sets the selected tree item)
                    configurationModel.EmbeddedIOCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Runs EmbeddedIOCommand again when an already open embedded functions item is clicked
        /// directly.
        /// </summary>
        private void ExpanderEmbeddedFunctions_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var expander = (Expander)sender;
            if (expander != null && expander.IsExpanded)
            {
                if (e.Source == expander)
                {
                    var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
                    if (configurationModel != null)
                    {
                        //unselect because it may be already selected
                        configurationModel.UnselectAllChildrenExceptMe(configurationModel);
                        //the command notifies the vm (and sets the selected tree item)
                        configurationModel.EmbeddedIOCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Local connector section: expansion runs LocalConnectorsCommand of the bound
        /// ConfigurationDeviceModel.
        /// </summary>
        private void ExpanderLocalConnector_Expanded(object sender, RoutedEventArgs e)
        {
            if (sender == e.OriginalSource)
            {
                var expander = (Expander)sender;
                var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
                if (configurationModel != null)
                {
                    //the command notifies the vm (and sets the selected tree item)
                    configurationModel.LocalConnectorsCommand.Execute(null);
                }
            }
        }

        /// <summary>
        /// Runs LocalConnectorsCommand again when an already open local connector item is clicked
        /// directly, after clearing the other children's selection.
        /// </summary>
        private void ExpanderLocalConnector_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var expander = (Expander)sender;
            if (expander != null && expander.IsExpanded)
            {
                if (e.Source == expander)
                {
                    var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
                    if (configurationModel != null)
                    {
                        //unselect because it may be already selected
                        configurationModel.UnselectAllChildrenExceptMe(configurationModel);
                        //the command notifies the vm (and sets the selected tree item)
                        configurationModel.LocalConnectorsCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Interface bus connector items bind to an InterfaceBusConnectorModel and use its generic
        /// Command; items bound to any other type are ignored.
        /// </summary>
        private void InterfaceBusConnector_Expanded(object sender, RoutedEventArgs e)
        {
            if (sender == e.OriginalSource)
            {
                var expander = (Expander)sender;
                var interfaceBusConnectorModel = expander.DataContext as EditDeviceParameterModels.InterfaceBusConnectorModel;
                if (interfaceBusConnectorModel != null)
                {
                    //the command notifies the vm (and sets the selected tree item)
                    interfaceBusConnectorModel.Command.Execute(null);
                }
            }
        }

        /// <summary>
        /// Runs the connector's Command again when an already open interface bus connector item is
        /// clicked directly.
        /// </summary>
        private void InterfaceBusConnector_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var expander = (Expander)sender;
            if (expander != null && expander.IsExpanded)
            {
                if (e.Source == expander)
                {
                    var interfaceBusConnectorModel = expander.DataContext as EditDeviceParameterModels.InterfaceBusConnectorModel;
                    if (interfaceBusConnectorModel != null)
                    {
                        //unselect because it may be already selected
                        interfaceBusConnectorModel.UnselectAllChildrenExceptMe(interfaceBusConnectorModel);
                        //the command notifies the vm (and sets the selected tree item)
                        interfaceBusConnectorModel.Command.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Soft motion general section: expansion runs SoftMotionGeneralCommand of the bound
        /// ConfigurationDeviceModel, and only for the expander's own expansion.
        /// </summary>
        private void ExpanderSoftMotionGeneral_Expanded(object sender, RoutedEventArgs e)
        {
            if (sender == e.OriginalSource)
            {
                var expander = (Expander)sender;
                if (expander != null)
                {
                    var dataContext = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
                    if (dataContext != null)
                    {
                        //the command notifies the vm (and sets the selected tree item)
                        dataContext.SoftMotionGeneralCommand.Execute(null);
                    }
                }
            }
        }

        /// <summary>
        /// Runs SoftMotionGeneralCommand again when an already open soft motion item is clicked
        /// directly, after clearing the selection on the model's other children.
        /// </summary>
        private void ExpanderSoftMotionGeneral_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var expander = (Expander)sender;
            if (expander != null && expander.IsExpanded)
            {
                if (e.Source == expander)
                {
                    var configurationModel = expander.DataContext as EditDeviceParameterModels.ConfigurationDeviceModel;
                    if (configurationModel != null)
                    {
                        //unselect because it may be already selected
                        configurationModel.UnselectAllChildrenExceptMe(configurationModel);
                        //the command notifies the vm (and sets the selected tree item)
                        configurationModel.SoftMotionGeneralCommand.Execute(null);
                    }
                }
            }
        }

        #endregion TreeExpanderEventHandler
    }
}
