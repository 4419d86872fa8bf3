/*
 * The machine layout screen: devices, buses and connection lines of the machine model drawn on a
 * CustomCanvas (ItemsCanvas) inside a plain Canvas (OuterCanvas) that the connection adorner draws
 * on and that is rendered into the layout picture. The controls inside it (connectors, bus
 * managers, connections, the device information pane) find this control by walking up the visual
 * tree and hand their work to it: adding and removing connections and devices, editing the
 * parameters of a connection, assigning bus addresses through the address dialog of the bus type.
 * Devices are moved by dragging, added by dropping a catalogue entry from the device selection.
 * The work itself is done by the machine model; this control only asks the user and reroutes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using _3S.CoDeSys.Core;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.Controls.MachineConfiguration.Dialogs;
using GardeNor.Frame.Plugin.Domain;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.Configuration.Routing;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.ViewModel;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration.Dialogs;

namespace GardeNor.Frame.Plugin.Controls.Configuration
{
    /// <summary>
    /// Interaction logic for MachineConfigurationControl.xaml
    /// </summary>
    public partial class MachineConfigurationControl : UserControl, IProvidingDeviceInformation
    {
        /// <summary>
        /// Called with the device added through <see cref="OpenAddDeviceDialog"/>.
        /// </summary>
        public delegate void deviceAddedDelegate(IDeviceModel addedDevice);

        /// <summary>
        /// The controls on screen; rerouting when idle reroutes the connections of each of them.
        /// </summary>
        private static readonly List<MachineConfigurationControl> loadedControls = new List<MachineConfigurationControl>();

        /// <summary>
        /// While set, a moved port does not reroute its connection at once; the lines are rerouted
        /// together once the application is idle.
        /// </summary>
        private static bool supressRouting;

        private readonly IMachineConfigurationModel machineModel;
        private readonly Action<IDeviceModel, Image> switchToDeviceParameterWorkflowItem;
        private readonly Action<IConnectionModel, Image> switchToNetworkParameterWorkflowItem;
        private readonly Action switchToProgrammingWorkflow;

        private CustomCanvas itemsCanvas;
        private IDeviceModel draggedDeviceModel;
        private Point dragStartPoint;
        private Point dragStartPosition;
        private bool isDragging;

        #region Constructor

        /// <summary>
        /// switchToProgrammingWorkflow may be null, as in commissioning; the Program command then
        /// does nothing.
        /// </summary>
        public MachineConfigurationControl(MachineConfigurationModel model, Action<IDeviceModel, Image> switchToDeviceParameterWorkflowItem,
            Action<IConnectionModel, Image> switchToNetworkParameterWorkflowItem, Action switchToProgrammingWorkflow)
        {
            this.machineModel = model;
            this.switchToDeviceParameterWorkflowItem = switchToDeviceParameterWorkflowItem;
            this.switchToNetworkParameterWorkflowItem = switchToNetworkParameterWorkflowItem;
            this.switchToProgrammingWorkflow = switchToProgrammingWorkflow;

            InitializeComponent();
            DataContext = model;
            model.PropertyChanged += MachineModel_PropertyChanged;
        }

        /// <summary>
        /// A model initialised with centerOrigin brings the layout's origin back into view.
        /// </summary>
        private void MachineModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CenterOrigin" && ((MachineConfigurationModel)sender).CenterOrigin)
            {
                layoutScrollViewer.ScrollToHome();
            }
        }

        #endregion

        #region Properties

        public event EventHandler<InformationEventArgs> DeviceInformationSelectionChanged;

        public IMachineConfigurationModel MachineModel
        {
            get { return machineModel; }
        }

        /// <summary>
        /// The panel the devices, buses and connections are placed on; null until it is loaded.
        /// </summary>
        public CustomCanvas ItemsCanvas
        {
            get { return itemsCanvas; }
        }

        public Canvas OuterCanvas
        {
            get { return outerCanvas; }
        }

        public bool IsEditable
        {
            get { return machineModel.IsEditable; }
        }

        #endregion

        #region Routing

        /// <summary>
        /// Holds back the rerouting of single lines and reroutes all lines of the controls on
        /// screen once the application is idle, after a change that moves many ports at once.
        /// </summary>
        public static void TriggerSupressRoutingAndRerouteAllWhenIdle()
        {
            supressRouting = true;
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() =>
            {
                supressRouting = false;
                foreach (MachineConfigurationControl control in loadedControls.ToList())
                {
                    control.RerouteAll();
                }
            }));
        }

        /// <summary>
        /// Gives the routing manager the canvas to route on and the state of this control.
        /// </summary>
        public void RegisterWith(RoutingManager routingManager)
        {
            routingManager.GetCanvasCallback = () => ItemsCanvas;
            routingManager.IsDraggingCallback = () => isDragging;
            routingManager.SuppressRoutingInvalidateCallback = () => supressRouting;
            routingManager.AllowOverlappingLinesCallback = () => machineModel.GetProjectModel.Layout.AllowOverlappingLinesInRouting;
        }

        private void RerouteAll()
        {
            if (ItemsCanvas != null)
            {
                machineModel.Route(machineModel.GenericItemsCollection.OfType<IConnectionModel>().ToList());
            }
        }

        #endregion

        #region Connections

        /// <summary>
        /// Adds a connection drawn between two ports; with rerouteAll set, all lines are routed
        /// again once idle, as the new line may cross them, otherwise only the new line is routed.
        /// </summary>
        public void AddConnectionModelToConfiguration(IConnectionModel connectionModel, bool rerouteAll)
        {
            machineModel.AddConnectionModel(connectionModel);
            if (rerouteAll)
            {
                TriggerSupressRoutingAndRerouteAllWhenIdle();
            }
            else
            {
                machineModel.Route(new[] { connectionModel });
            }
        }

        /// <summary>
        /// Adds the connection a bus made to a device port, and offers in a popup at the mouse to
        /// copy the bus parameters (all but the address) to the device that was connected.
        /// </summary>
        public void AddConnectionModelBetweenBusAndBusDeviceAndShowCopyBusParameterPopup(IConnectionModel connectionModel, INetworkBus networkBus, IConnectionPort busDevicePort)
        {
            AddConnectionModelToConfiguration(connectionModel, true);

            ICollection<IBusDeviceModel> busDevices = machineModel.GetConnectedBusObjects(networkBus)
                .Where(busDevice => busDevice.ObjectGuid == busDevicePort.DeviceGuidItBelongsTo).ToList();
            Action copyBusParameters = CreateCopyBusParametersAction(networkBus, busDevices);
            if (busDevices.Count == 0 || copyBusParameters == null)
            {
                return;
            }

            var popup = new Popup { Placement = PlacementMode.MousePoint, StaysOpen = false };
            var copyButton = new Button { Content = new Loc("MachineConfiguration:ModbusAdressSettings_CopyModbusParameter_btn").Text, Padding = new Thickness(4) };
            copyButton.Click += (sender, e) =>
            {
                popup.IsOpen = false;
                copyBusParameters();
                machineModel.DoAllNetworkBusConsistencyChecks(networkBus);
                UserMessage.PromptInfo(new Loc("MachineConfiguration:Modbus_AddressSettingsDialog_CopyModbusMasterParameterSuccessful_msg").Text);
            };
            popup.Child = copyButton;
            popup.IsOpen = true;
        }

        /// <summary>
        /// The bus types whose address view model copies the bus parameters; null for the others.
        /// </summary>
        private Action CreateCopyBusParametersAction(INetworkBus networkBus, ICollection<IBusDeviceModel> busDevices)
        {
            if (networkBus is ModbusManagerDeviceModel)
            {
                return new ModbusAdressSettingsModel(networkBus, busDevices, machineModel).CopyAllParametersButAddressToConnectedObjects;
            }
            if (networkBus is ProfibusManagerDeviceModel || networkBus is ProfibusSlaveManagerDeviceModel)
            {
                return new ProfibusBusAddressSettingsViewModel(networkBus, busDevices, machineModel).CopyAllParametersButAddressToConnectedObjects;
            }
            if (networkBus is EthernetBusMangerDeviceModel || networkBus is ModbusMasterEthernetBusManagerDeviceModel)
            {
                return new EthernetBusAddressSettingsViewModel(networkBus, busDevices, machineModel).CopyAllParametersButAddressToConnectedObjects;
            }
            return null;
        }

        /// <summary>
        /// Removes the connection, and with it the bus device and virtual bus ports it leaves
        /// unused.
        /// </summary>
        public void RemoveConnectionModelFromConfiguration(IConnectionModel connectionModel)
        {
            machineModel.RemoveConnectionModelAndPossibleBusDeviceAndVirtualBusPortsFromConfiguration(connectionModel);
            OnDeviceInformationSelectionChanged(null);
        }

        /// <summary>
        /// Switches to the network parameter screen of the connection, with a picture of the
        /// layout.
        /// </summary>
        public void EditConnectionModelParameters(IConnectionModel connectionModel)
        {
            if (switchToNetworkParameterWorkflowItem != null)
            {
                switchToNetworkParameterWorkflowItem(connectionModel, CreateScreenshotFromCurrentConfiguration());
            }
        }

        #endregion

        #region Devices

        /// <summary>
        /// The caller asks the user first; returns whether the device was removed.
        /// </summary>
        public bool RemoveDeviceModelFromProject(IDeviceModel deviceModel)
        {
            bool removed = machineModel.RemoveDeviceModelFromProject(deviceModel);
            if (removed)
            {
                OnDeviceInformationSelectionChanged(null);
                TriggerSupressRoutingAndRerouteAllWhenIdle();
            }
            return removed;
        }

        /// <summary>
        /// Opens the add-device dialog below the given object; a device the user adds is handed to
        /// deviceAdded, nothing is handed on when the dialog is cancelled.
        /// </summary>
        public void OpenAddDeviceDialog(Guid contextGuid, deviceAddedDelegate deviceAdded, NewGUIAddObjectDialog.ObjectType objectType)
        {
            string titleKey = objectType == NewGUIAddObjectDialog.ObjectType.ConnectionManager
                ? "Configuration:NewGUI_AddObjectDialogTitle_AddProtocol_txt"
                : "Configuration:NewGUI_AddObjectDialogTitle_AddDevice_txt";
            Guid addedDeviceGuid = machineModel.OpenAddObjectDialog(contextGuid, new Loc(titleKey).Text, objectType == NewGUIAddObjectDialog.ObjectType.Device);
            if (addedDeviceGuid != Guid.Empty && deviceAdded != null)
            {
                deviceAdded(machineModel.GetProjectModel.GetDeviceModel(addedDeviceGuid));
            }
        }

        /// <summary>
        /// Opens the address dialog of the bus type (ASi, CANopen, Modbus, Profibus, Ethernet) for
        /// the devices on the bus, and checks the bus again once it is closed.
        /// </summary>
        public void AssignNetworkAddresses(INetworkBus networkBus)
        {
            ICollection<IBusDeviceModel> connectedBusObjects = machineModel.GetConnectedBusObjects(networkBus);
            IProjectModel projectModel = machineModel.GetProjectModel;
            Window dialog;

            if (networkBus is ASInterfaceBusManagerDeviceModel)
            {
                var asiDialog = new ASIBusAddressSettingsWindow(machineModel, projectModel);
                asiDialog.Model = new ASIBusAdressSettingsModel(networkBus, connectedBusObjects, projectModel.CoDeSysService);
                dialog = asiDialog;
            }
            else if (networkBus is CANOpenMangerDeviceModel)
            {
                dialog = new CANBusAdressSettingsDialogWindow(projectModel, machineModel) { CanBusModel = new CANBusAdressSettingsModel(networkBus, connectedBusObjects) };
            }
            else if (networkBus is ModbusManagerDeviceModel)
            {
                dialog = new ModbusBusAdressSettingsDialogWindow(projectModel, machineModel) { ModbusAdressModel = new ModbusAdressSettingsModel(networkBus, connectedBusObjects, machineModel) };
            }
            else if (networkBus is ProfibusManagerDeviceModel || networkBus is ProfibusSlaveManagerDeviceModel)
            {
                dialog = new ProfibusBusAddressSettingsDialogWindow(projectModel, machineModel) { ProfibusBusModel = new ProfibusBusAddressSettingsViewModel(networkBus, connectedBusObjects, machineModel) };
            }
            else if (networkBus is EthernetBusMangerDeviceModel || networkBus is ModbusMasterEthernetBusManagerDeviceModel)
            {
                dialog = new EthernetBusAddressSettingsWindow { EthernetBusModel = new EthernetBusAddressSettingsViewModel(networkBus, connectedBusObjects, machineModel) };
            }
            else
            {
                return;
            }

            dialog.Title = new Loc("MachineConfiguration:NetworkBusAdressSettingsDialog_Title_txt").Text;
            WindowOwnerHelper.SetMainFormAsWindowOwner(dialog);
            dialog.ShowDialog();

            machineModel.DoAllNetworkBusConsistencyChecks(networkBus);
            machineModel.ConsistencyCheckAllNetworkBusConnectionModels(networkBus);
        }

        #endregion

        #region Layout picture

        /// <summary>
        /// Stores a picture of the layout with the project.
        /// </summary>
        public void PersistLayoutImageInProject(bool allowSetDirty)
        {
            machineModel.PersistMachineLayoutImage(OuterCanvas, allowSetDirty);
        }

        /// <summary>
        /// A picture of the layout as it is drawn now, shown on the parameter screens.
        /// </summary>
        public Image CreateScreenshotFromCurrentConfiguration()
        {
            int width = Math.Max(1, (int)Math.Ceiling(OuterCanvas.ActualWidth));
            int height = Math.Max(1, (int)Math.Ceiling(OuterCanvas.ActualHeight));
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(OuterCanvas);
            bitmap.Freeze();
            return new Image { Source = bitmap };
        }

        #endregion

        #region Event handlers

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (!loadedControls.Contains(this))
            {
                loadedControls.Add(this);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            loadedControls.Remove(this);
        }

        private void ItemsCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            itemsCanvas = (CustomCanvas)sender;
        }

        /// <summary>
        /// The outer canvas takes the size of the layout, so it scrolls and is rendered whole.
        /// </summary>
        private void ItemsCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            outerCanvas.Width = e.NewSize.Width;
            outerCanvas.Height = e.NewSize.Height;
        }

        /// <summary>
        /// A device dragged from the device selection is added where it is dropped.
        /// </summary>
        private void OuterCanvas_Drop(object sender, DragEventArgs e)
        {
            var deviceInformation = e.Data.GetData(typeof(IDeviceInformation).ToString()) as IDeviceInformation;
            if (deviceInformation != null && IsEditable && ItemsCanvas != null)
            {
                IDeviceModel addedDevice = machineModel.AddDeviceToProject(deviceInformation, e.GetPosition(ItemsCanvas));
                if (addedDevice != null)
                {
                    machineModel.SelectDeviceModelAndUpdateInformationView(addedDevice);
                    TriggerSupressRoutingAndRerouteAllWhenIdle();
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// A click on the empty layout clears the selection and the information pane.
        /// </summary>
        private void OuterCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            machineModel.UnselectSelectedDeviceModel();
        }

        private void ConnectionModel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var connectionModel = ((FrameworkElement)sender).DataContext as IConnectionModel;
            if (connectionModel != null)
            {
                machineModel.UnselectSelectedDeviceModel();
                connectionModel.IsSelected = true;
                OnDeviceInformationSelectionChanged(new ConnectionInformationModel(machineModel, connectionModel));
                e.Handled = true;
            }
        }

        /// <summary>
        /// Selects the device; in an editable layout the press also starts moving it.
        /// </summary>
        private void DeviceModel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var deviceModel = ((FrameworkElement)sender).DataContext as IDeviceModel;
            if (deviceModel == null || ItemsCanvas == null)
            {
                return;
            }

            machineModel.SelectDeviceModelAndUpdateInformationView(deviceModel);
            if (IsEditable)
            {
                draggedDeviceModel = deviceModel;
                dragStartPoint = e.GetPosition(ItemsCanvas);
                dragStartPosition = deviceModel.Position;
                ((UIElement)sender).CaptureMouse();
            }
            e.Handled = true;
        }

        private void DeviceModel_MouseMove(object sender, MouseEventArgs e)
        {
            if (draggedDeviceModel == null || e.LeftButton != MouseButtonState.Pressed)
            {
                return;
            }

            Point point = e.GetPosition(ItemsCanvas);
            isDragging = true;
            draggedDeviceModel.Position = new Point(dragStartPosition.X + point.X - dragStartPoint.X, dragStartPosition.Y + point.Y - dragStartPoint.Y);
        }

        /// <summary>
        /// A moved device is put where it overlaps nothing, and the lines are routed again.
        /// </summary>
        private void DeviceModel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (draggedDeviceModel == null)
            {
                return;
            }

            ((UIElement)sender).ReleaseMouseCapture();
            if (isDragging)
            {
                isDragging = false;
                machineModel.CheckAndCorrectDeviceModelPosition(draggedDeviceModel);
                TriggerSupressRoutingAndRerouteAllWhenIdle();
            }
            draggedDeviceModel = null;
        }

        /// <summary>
        /// The drawn size is written into the model, which checks the position with it.
        /// </summary>
        private void DeviceModel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var deviceModel = ((FrameworkElement)sender).DataContext as IDeviceModel;
            if (deviceModel != null)
            {
                deviceModel.Width = e.NewSize.Width;
                deviceModel.Height = e.NewSize.Height;
                machineModel.CheckAndCorrectDeviceModelPosition(deviceModel);
            }
        }

        private void EditDeviceParametersMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var deviceModel = ((FrameworkElement)sender).DataContext as IDeviceModel;
            if (deviceModel != null && switchToDeviceParameterWorkflowItem != null)
            {
                switchToDeviceParameterWorkflowItem(deviceModel, CreateScreenshotFromCurrentConfiguration());
            }
        }

        private void ProgramMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (switchToProgrammingWorkflow != null)
            {
                switchToProgrammingWorkflow();
            }
        }

        private void RemoveDeviceMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var deviceModel = ((FrameworkElement)sender).DataContext as IDeviceModel;
            if (deviceModel != null && UserMessage.PromptWithCancel(new Loc("Configuration:Delete_Device_Confirmation").Text) == PromptResult.OK)
            {
                RemoveDeviceModelFromProject(deviceModel);
            }
        }

        #endregion

        private void OnDeviceInformationSelectionChanged(object informationModel)
        {
            EventHandler<InformationEventArgs> handler = DeviceInformationSelectionChanged;
            if (handler != null)
            {
                handler(this, new InformationEventArgs { InformationModel = informationModel });
            }
        }
    }
}
