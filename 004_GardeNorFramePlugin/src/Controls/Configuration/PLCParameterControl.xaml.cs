/*
 * Hosts the Windows Forms device editors of the primary project inside a WPF panel and drives the
 * buttons around them. Each Show method gets an editor control from the devices service for a
 * project handle and object guid, then places it in DeviceEditorHost. Once RegisterEventHandler
 * has run, every change of the hosted child runs DeviceEditorHost_ChildChanged. That handler hides
 * the extra buttons and saves, unregisters and disposes the previous editor, so the Show methods
 * turn their buttons on only after placing the child. Button handlers read the guid or device
 * model stored in their DataContext or Tag and call the project or devices service.
 * ReinitializeThisControl then rebuilds the device model, raising DeviceModelWillBeUpdated before
 * the rebuild and DeviceModelHasBeenUpdated after it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.ComponentModel;
using System.Resources;
using _3S.CoDeSys.Core;
using _3S.CoDeSys.Core.Objects;
using System.Runtime.InteropServices;
using System.Windows.Input;
using GardeNor.Frame.Plugin.CoDeSys;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.Help;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Logging;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration
{
    public partial class PLCParameterControl : UserControl, INotifyPropertyChanged, IDisposable, IPLCParameterControl
    {
        private readonly IDevicesService devicesService;
        private readonly IProjectService projectService;
        private readonly Action switchToMachineConfigurationAction;
        private readonly ISystemEngine systemEngine;
        /// <summary>
        /// Set only through SetDeviceModelToEdit. While it is null, ReinitializeThisControl does
        /// nothing and ShowParametersMainDialog cannot resolve an editor.
        /// </summary>
        private IDeviceModel deviceModelToConfigure;
        /// <summary>
        /// Backing field for IsSlotDeviceDialogActive. Its setter also forwards the value to the
        /// devices service.
        /// </summary>
        private bool isSlotDeviceDialogActive;
        private Image machineConfigurationImage;
        private bool addDeviceButtonIsVisible;
        private bool removeDeviceButtonIsVisible;

        public PLCParameterControl(IDevicesService devicesService, IProjectService projectService,
                                    Action switchToMachineConfigurationAction, ISystemEngine systemEngine)
        {
            InitializeComponent();
            this.devicesService = devicesService;
            this.projectService = projectService;
            this.switchToMachineConfigurationAction = switchToMachineConfigurationAction;
            this.systemEngine = systemEngine;
            // The button grid binds to this control, so AddDeviceButtonIsVisible and the other
            // notifying properties drive the button visibility.
            ButtonsGrid.DataContext = this;
            OnlineHelpProvider.SetTopParentHelpTopic(this);
        }

        #region IPLCParameterControl members

        public IProjectService ProjectService
        {
            get { return projectService; }
        }

        /// <summary>
        /// Each call adds the handlers once more, so calls must be paired with
        /// DeregisterEventHandler. Without registration, changing the hosted editor neither saves
        /// nor disposes the old one.
        /// </summary>
        public void RegisterEventHandler()
        {
            DeviceEditorHost.ChildChanged += DeviceEditorHost_ChildChanged;
            devicesService.ASlotDeviceHasBeenModifiedEvent += ProjectService_ASlotDeviceHasBeenModifiedEvent;
        }

        public void DeregisterEventHandler()
        {
            DeviceEditorHost.ChildChanged -= DeviceEditorHost_ChildChanged;
            devicesService.ASlotDeviceHasBeenModifiedEvent -= ProjectService_ASlotDeviceHasBeenModifiedEvent;
        }

        public IDeviceModel DeviceModelToConfigure
        {
            get { return deviceModelToConfigure; }
        }

        public Image MachineConfigurationImage
        {
            get { return machineConfigurationImage; }
            set
            {
                machineConfigurationImage = value;
                this.NotifyPropertyChanged("MachineConfigurationImage");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the content of this editor has been manipulated by a slot dialog or not.
        /// </summary>        
        public bool IsSlotDeviceDialogActive
        {
            get
            {
                return this.isSlotDeviceDialogActive;
            }

            set
            {
                this.isSlotDeviceDialogActive = value;
                // The plug-dialog behaviour of the devices service is updated before bindings are
                // notified, so the service and the button state agree by the time the UI
                // refreshes.
                devicesService.SetPlugDeviceDialogBehavior(isSlotDeviceDialogActive);
                NotifyPropertyChanged("IsSlotDeviceDialogActive");
            }
        }

        public bool AddDeviceButtonIsVisible
        {
            get
            {
                return this.addDeviceButtonIsVisible;
            }
            set
            {
                this.addDeviceButtonIsVisible = value;
                NotifyPropertyChanged("AddDeviceButtonIsVisible");
            }
        }

        public bool RemoveDeviceButtonIsVisible
        {
            get
            {
                return this.removeDeviceButtonIsVisible;
            }
            set
            {
                this.removeDeviceButtonIsVisible = value;
                NotifyPropertyChanged("RemoveDeviceButtonIsVisible");
            }
        }

        /// <summary>
        /// Runs in this order: the open editor is saved, clearing Child lets the still-registered
        /// ChildChanged handler save, unregister and dispose it, then the handlers are removed and
        /// the host itself is disposed.
        /// </summary>
        public void Dispose()
        {
            this.SaveCurrentEditorValues();

            this.DeviceEditorHost.Child = null;
            this.DeregisterEventHandler();
            this.DeviceEditorHost.Dispose();

            // The disposed host is unregistered from the shared WindowsFormsHost disposal helper.
            Common.DisposeWindowsFormsHost.Unregister(this.DeviceEditorHost);

            systemEngine.CloseAllFormsOwnedByClassicFrame();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Write-only. True sets an application-wide wait cursor, and false clears the override so
        /// each element shows its own cursor again.
        /// </summary>
        public bool IsBusy
        {
            set
            {
                if (value)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                }
                else
                {
                    Mouse.OverrideCursor = null;
                }
            }
        }

        private void ProjectService_ASlotDeviceHasBeenModifiedEvent(object sender, EventArgs e)
        {
            ReinitializeThisControl();
        }

        /// <summary>
        /// Runs when a slot device changes and after a successful add or remove. The rebuild of
        /// deviceModelToConfigure sits between the two notifications so that listeners can release
        /// and rebind their view of the model.
        /// </summary>
        private void ReinitializeThisControl()
        {
            if (this.deviceModelToConfigure != null)
            {
                NotifyDeviceModelWillBeUpdated(this.deviceModelToConfigure);
                projectService.PrimaryProject.ReInitDeviceModel(this.deviceModelToConfigure);
                NotifyDeviceModelHasBeenUpdated(this.deviceModelToConfigure);
            }
        }

        public event Action<IDeviceModel> DeviceModelWillBeUpdated;

        private void NotifyDeviceModelWillBeUpdated(IDeviceModel deviceModel)
        {
            // Copying the event to a local variable keeps the null check and the call on the same
            // delegate, even if a handler unsubscribes in between.
            var handler = this.DeviceModelWillBeUpdated;
            if(handler != null)
            {
                handler(deviceModel);
            }
        }

        public event Action<IDeviceModel> DeviceModelHasBeenUpdated;

        private void NotifyDeviceModelHasBeenUpdated(IDeviceModel deviceModel)
        {
            var handler = this.DeviceModelHasBeenUpdated;
            if (handler != null)
            {
                handler(deviceModel);
            }
        }

        public event EventHandler SwitchingBackToConfiguration;


        /// <summary>
        /// Runs for every change of the hosted child, including a change to null. The extra buttons
        /// are reset here, and a Show method that wants a button must set it after assigning Child.
        /// </summary>
        private void DeviceEditorHost_ChildChanged(object sender, ChildChangedEventArgs e)
        {
            this.ChangeProtocolButton.Visibility = Visibility.Hidden;
            this.IsSlotDeviceDialogActive = false;
            this.AddDeviceButtonIsVisible = false;
            this.RemoveDeviceButtonIsVisible = false;

            IEditor editor = e.PreviousChild as IEditor;

            if (editor != null)
            {
                // The previous editor saves its values and is dropped from the devices service
                // before it is disposed. A child that is not an IEditor is only disposed.
                editor.Save(true);
                this.devicesService.RemoveEditor(editor);
            }
            
            var disposableEditor = e.PreviousChild as IDisposable;
            if (disposableEditor != null)
            {
                disposableEditor.Dispose();
            }
        }

        public void SetDeviceModelToEdit(IDeviceModel deviceModel)
        {
            deviceModelToConfigure = deviceModel;
            this.NotifyPropertyChanged("DeviceModelToConfigure");
        }

        /// <summary>
        /// Requires SetDeviceModelToEdit to have been called first, because it dereferences
        /// deviceModelToConfigure.
        /// </summary>
        public void ShowParametersMainDialog()
        {
            System.Windows.Forms.UserControl dialog = this.devicesService.GetDeviceEditorUserControl(deviceModelToConfigure.ProjectHandle,
                                                                                       DeviceModelToConfigure.ObjectGuid);
            // The child is reassigned only when the service returns a different control. When the
            // same editor is already hosted, it and the current button state stay as they are.
            if (DeviceEditorHost.Child != dialog)
            {
                DeviceEditorHost.Child = dialog;
            }
        }

        public void ShowDeviceEditorDialog(IDeviceModel deviceModel)
        {
            ShowObjectEditorDialog(deviceModel.ProjectHandle, deviceModel.ObjectGuid);
        }

        public void ShowObjectEditorDialog(int projectHandle, Guid objectGuid)
        {
            System.Windows.Forms.UserControl dialog = this.devicesService.GetDeviceEditorUserControl(projectHandle, objectGuid);
            if (this.DeviceEditorHost.Child != dialog)
            {
                this.DeviceEditorHost.Child = dialog;
            }
        }

        public void ShowSoftMotionGeneralEditorDialog(IDeviceModel deviceModel)
        {
            // The editor shown belongs to the model's SoftMotion general object, not the device
            // itself, and that same guid becomes the parent used by the Add Device click.
            ShowObjectEditorDialog(deviceModel.ProjectHandle, deviceModel.SoftMotionGeneralGuid);
            //Show the Add Device button
            this.AddDeviceButton.DataContext = deviceModel.SoftMotionGeneralGuid;
            this.AddDeviceButtonIsVisible = true;
        }

        public void ShowSoftMotionDeviceEditorDialog(IDeviceModel deviceModel)
        {
            ShowDeviceEditorDialog(deviceModel);

            //Show the Remove Device button
            this.RemoveDeviceButton.DataContext = deviceModel.ObjectGuid;
            this.RemoveDeviceButtonIsVisible = true;
        }

        public void ShowConnectionDialog(IConnectionPort connectionPort)
        {
            System.Windows.Forms.UserControl dialog = devicesService.GetDeviceEditorUserControl(connectionPort.ProjectHandle,
                                                                                 connectionPort.ConnectorGuid);
            if (DeviceEditorHost.Child != dialog)
            {
                DeviceEditorHost.Child = dialog;
            }

            // Cleared even when the same connection editor was already hosted, so plug and unplug
            // behaviour is switched off for connection editors.
            this.IsSlotDeviceDialogActive = false;
        }

        /// <summary>
        /// Notify the UI binding to be updated with the value
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        /// <summary>
        /// Save the current editor command. 
        /// Can be called to ensure the current config's parameter is save.
        /// </summary>
        public void SaveCurrentEditorValues()
        {
            if (this.DeviceEditorHost.Child != null)
            {
                if (this.DeviceEditorHost.Child is IEditor)
                {
                   (this.DeviceEditorHost.Child as IEditor).Save(true);
                }
            }
        }

        public void SwitchToMachineConfiguration()
        {
            // Clearing the host first saves and disposes the current editor through the
            // ChildChanged handler before listeners hear about the switch.
            this.DeviceEditorHost.Child = null;

            if (this.SwitchingBackToConfiguration != null)
            {
                // Raised with null event args, so handlers must not rely on the args.
                this.SwitchingBackToConfiguration(this, null); 
            }

            this.MachineConfigurationImage.Source = null;
            // This undoes the help-topic change made in the constructor before control returns to
            // the machine configuration view.
            OnlineHelpProvider.RestorePreviousTopParentHelpTopic();
            switchToMachineConfigurationAction();
        }

        public void ShowInterfaceBusSlotDeviceDialog(IDeviceModel slotDevice, bool allowAddDevice)
        {
            System.Windows.Forms.UserControl userControl = devicesService.GetDeviceEditorUserControl(slotDevice.ProjectHandle,
                                                                                     slotDevice.ObjectGuid);
            if (DeviceEditorHost.Child != userControl)
            {
                DeviceEditorHost.Child = userControl;
                // The plug and unplug buttons get the slot device only when a new editor is
                // placed. If the same editor is shown again, their earlier DataContext stays.
                PlugDeviceButton.DataContext = slotDevice;
                UnPlugDeviceButton.DataContext = slotDevice;
            }
            
            // Set on every call, after any child change has reset it to false.
            IsSlotDeviceDialogActive = true;

            //Show the Add Device button if feature available
            if (allowAddDevice && slotDevice.SupportsFurtherExpansionModules)
            {
                AddDeviceButton.DataContext = slotDevice.ObjectGuid;
                AddDeviceButtonIsVisible = true;
            }
        }

        public void CloseCurrentEditor()
        {
            DeviceEditorHost.Child = null;
        }

        public void ShowProtocolSettingDialog(IConnectionPort connectionPort, Func<IPortManager> getPortManager)
        {
            // The port manager is fetched when this method is called. The getter itself is kept in
            // the Tag so the change-protocol click can fetch the current port manager again after
            // the protocol has been replaced.
            var portManager = getPortManager();
            System.Windows.Forms.UserControl dialog = devicesService.GetDeviceEditorUserControl(portManager.ProjectHandle, portManager.ObjectGuid);
            if (DeviceEditorHost.Child != dialog)
            {
                DeviceEditorHost.Child = dialog;
                // The Change Protocol button is shown and its Tag filled only when a new editor is
                // placed. The ChildChanged handler hides the button again on the next editor
                // change.
                ChangeProtocolButton.Visibility = Visibility.Visible;
                ChangeProtocolButton.Tag = new EditPortManagerParameter
                {
                    ConnectionPort = connectionPort,
                    GetPortManager = getPortManager
                };
            }
        }

        public void ShowDeviceEditorDialogForExpertIOAndExpansionModules(IDeviceModel deviceModel)
        {
            //Show the device editor correspoding to the selected device configuration
            ShowDeviceEditorDialog(deviceModel);

            // The device is treated as having a slot when any of its implicit connectors has
            // exactly this interface name. The string comparison is ordinal and case-sensitive.
            IEnumerable<IExplicitAndImplicitConnector> implicitConnectors = deviceModel.ImplicitConnectors.Where(
                connector =>
                    connector.InterfaceName.Equals(
                        "Zallanex.CI32.Local.Card"));

            // Materialising the query once keeps the filter from running again for the count
            // check.
            var device = implicitConnectors as IList<IExplicitAndImplicitConnector> ?? implicitConnectors.ToList();
            if (device.Count() == 0)
            {
                //This device do not have any slot
                //Show the Add/Remove devices
                this.AddDeviceButton.DataContext = deviceModel.ObjectGuid;
                this.RemoveDeviceButton.DataContext = deviceModel.ObjectGuid;
                // Both add and remove work on the device's own guid, so the Add dialog adds under
                // this device and Remove deletes this device itself.
                this.AddDeviceButtonIsVisible = true;
                this.RemoveDeviceButtonIsVisible = true;
            }
            else
            {
                //This device have one slot
                PlugDeviceButton.DataContext = deviceModel;
                UnPlugDeviceButton.DataContext = deviceModel;
                // The buttons then work as in ShowInterfaceBusSlotDeviceDialog, with this device
                // model as the plug target.
                IsSlotDeviceDialogActive = true;
            }
        }

        private void ChangeProtocolButton_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is set only by ShowProtocolSettingDialog. Without it, the click does
            // nothing.
            var param = ((Button)sender).Tag;
            if (param != null)
            {
                var args = (EditPortManagerParameter)param;
                var connectionPort = args.ConnectionPort; // hold strong reference
                try
                {
                    if (UserMessage.PromptWithCancel(new GardeNor.Frame.Plugin.Localisation.Loc("Configuration:Change_Protocol_Msg").Text) == PromptResult.OK)
                    {
                        // The protocol editor is detached, and so saved and disposed, before its
                        // port manager object is removed from the project.
                        this.DeviceEditorHost.Child = null;

                        var portManagerGetter = args.GetPortManager;

                        // The parent guid is read before removal, because after removal the getter
                        // may no longer reach the old port manager. The new protocol is then added
                        // under this parent.
                        var parentObject = portManagerGetter().ParentObjectGuid;
                        var removeProtocolFromProject = this.projectService.PrimaryProject.RemoveDeviceFromProject(portManagerGetter().ObjectGuid);

                        if(removeProtocolFromProject)
                        {
                            // The add-object dialog may be cancelled, so the getter is asked again
                            // afterwards, and the settings editor is reopened only if a port
                            // manager exists.
                            this.projectService.PrimaryProject.OpenAddObjectDialog(parentObject, "Add protocol", false);
                            
                            if (portManagerGetter() != null) //some feature not available
                            {
                                this.ShowProtocolSettingDialog(args.ConnectionPort, args.GetPortManager);
                            }
                        }
                    }
                }
                finally
                {
                    // The connection port is notified whether the user cancelled, the removal
                    // failed or an exception was thrown.
                    connectionPort.OnPortManagerChanged();
                }
            }
        }

        private void PlugDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
           
            // Only a device model in DataContext starts the plug dialog, and any other value is
            // ignored. The model is placed there by ShowInterfaceBusSlotDeviceDialog and
            // ShowDeviceEditorDialogForExpertIOAndExpansionModules.
            if (button.DataContext != null && button.DataContext is IDeviceModel)
            {
               IDeviceModel slotDevice = button.DataContext as IDeviceModel;
                devicesService.OpenPlugDeviceDialog(slotDevice.ObjectGuid);
            }
        }

        private void UnPlugDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;

            if (button.DataContext != null && button.DataContext is IDeviceModel)
            {
               IDeviceModel slotDevice = button.DataContext as IDeviceModel;
                // The unplug call receives the slot device's guid, matching the plug click.
                devicesService.UnPlugSlotDevice(slotDevice.ObjectGuid);
            }
        }

        private void AddDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;

            if (button != null)
            {
                // The guid was placed here by the Show method that made the button visible. It
                // names the parent under which the Add dialog inserts the new object.
                var objectGuid = (Guid)button.DataContext;
                if (objectGuid != Guid.Empty)
                {
                    var addedDevice = this.ProjectService.PrimaryProject.OpenAddObjectDialog(objectGuid, new Loc("Configuration:AddObject_Dialog_Title_AddDevice_txt").Text, false);
                    // A null result, such as a cancelled dialog, leaves the device model as it is.
                    // Any added object triggers a rebuild of the model.
                    if (addedDevice != null)
                        this.ReinitializeThisControl();
                }
            }
        }

        private void RemoveDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;

            if (button != null)
            {
                var objectGuid = (Guid)button.DataContext;
                if (objectGuid != Guid.Empty)
                {
                    // Detaching first saves and disposes the device editor before its object is
                    // removed from the project.
                    this.CloseCurrentEditor();
                    // If the removal fails, the editor stays closed and no rebuild or rerouting
                    // happens.
                    var removeResult = this.ProjectService.PrimaryProject.RemoveDeviceFromProject(objectGuid);
                    if(removeResult)
                    { 
                        // The model is rebuilt after the editor of the removed device is closed,
                        // and rerouting is deferred until the UI is idle.
                        this.ReinitializeThisControl();
                        this.CloseCurrentEditor();
                        MachineConfigurationControl.TriggerSupressRoutingAndRerouteAllWhenIdle();
                    }
                }
            }
        }

        /// <summary>
        /// Carries the connection port and the port manager getter from ShowProtocolSettingDialog
        /// to the change-protocol click through the button's Tag.
        /// </summary>
        private class EditPortManagerParameter
        {
            public Func<IPortManager> GetPortManager { get; set; }

            public IConnectionPort ConnectionPort { get; set; }
        }
    }

}
