/*
 * A WPF control that draws one connection port of a machine configuration and lets the user
 * connect it, add devices to it or swap its protocol. The `Connector` dependency property binds an
 * `IConnectionPort`. The control subscribes to that port's events so it can re-render and refresh
 * its tooltip. On load and on every render it writes the centre of its image back into the port's
 * `Position`, measured in the item canvas of the enclosing `MachineConfigurationControl`, which it
 * finds by walking up the visual tree. A press on the image sets a flag. Moving with the button
 * held starts a connection drag instead, while a release without moving opens the add-device
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using _3S.CoDeSys.Core;
using GardeNor.Frame.Plugin.Controls.Adorners;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Controls.Configuration
{
    /// <summary>
    /// Interaction logic for ConnectorControl.xaml
    /// </summary>
    public partial class ConnectorControl : UserControl, INotifyPropertyChanged, IConnectorControl
    {
        /// <summary>
        /// Registered with a change callback that moves the port event subscriptions from the old
        /// port to the new one. The default value is null.
        /// </summary>
        public static readonly DependencyProperty ConnectorProperty = DependencyProperty.Register("Connector", typeof(IConnectionPort), typeof(ConnectorControl), new UIPropertyMetadata(null, OnConnectorPropertyChanged));

        public ConnectorControl()
        {
            this.InitializeComponent();

            // To support designer mode
            this.mainGrid.DataContext = this;
        }

        #region properties

        public IConnectionPort Connector
        {
            get { return (IConnectionPort)GetValue(ConnectorProperty); }
            set
            {
                this.SetValue(ConnectorProperty, value);
            }
        }

        /// <summary>
        /// Any property change on the port only re-raises `PortManagerTooltipText`, because that
        /// text is built from the port's managers.
        /// </summary>
        private void Connector_PropertyChanged(object sender, System.EventArgs e)
        {
            this.NotifyPropertyChanged("PortManagerTooltipText");
        }

        /// <summary>
        /// The argument is ignored; the lookup always starts from this control.
        /// </summary>
        public MachineConfigurationControl GetMachineConfigControl(IConnectorControl connectorControl) { return this.GetMachineConfigurationControl(this); }

        /// <summary>
        /// Gives an empty string when no port is bound. Example for port "X1": managers with device
        /// names "A" and "B" give "X1: A, B". Only the second gives "X1: B". Neither gives "X1: "
        /// followed by the localised no-manager text.
        /// </summary>
        public string PortManagerTooltipText
        {
            get
            {
                string tooltipText = string.Empty;

                if (this.Connector != null)
                {
                    IPortManager manager1 = this.Connector.PortManager;
                    IPortManager manager2 = null;
                    // Only Ethernet ports have a second manager here; for other ports `manager2`
                    // stays null.
                    if (this.Connector is EthernetConnectionPort)
                    {
                        manager2 = (this.Connector as EthernetConnectionPort).AdditionalPortManager;
                    }

                    if (manager1 != null && manager1.OriginalDeviceName != null)
                    {
                        tooltipText = string.Format("{0}: {1}", Connector.Name, manager1.OriginalDeviceName);
                    }

                    if (manager2 != null && manager2.OriginalDeviceName != null)
                    {
                        if (tooltipText.Length == 0)
                        {
                            tooltipText = string.Format("{0}: {1}", Connector.Name, manager2.OriginalDeviceName);
                        }
                        else
                        {
                            tooltipText = string.Format("{0}, {1}", tooltipText, manager2.OriginalDeviceName);
                        }
                    }

                    if (tooltipText.Length == 0)
                    {
                        return string.Format("{0}: {1}", Connector.Name, new Loc("Configuration:ConnectorControl_NoManagerDefined_lbl").Text);
                    }
                }

                return tooltipText;
            }
        }

        /// <summary>
        /// Gives the empty string rather than null when no port is bound.
        /// </summary>
        public string ConnectorName
        {
            get
            {
                string name = string.Empty;
                if (this.Connector != null)
                    return this.Connector.Name;

                return name;
            }
        }

        public Point MiddlePoint
        {
            // The local centre of the image, e.g. (10, 10) for a 20 by 20 image, is translated
            // into `ItemsCanvas` coordinates. This requires the control to sit inside a
            // `MachineConfigurationControl`.
            get { return this.ConnectorImage.TranslatePoint(new Point(this.ConnectorImage.ActualWidth / 2, this.ConnectorImage.ActualHeight / 2), this.GetMachineConfigurationControl(this).ItemsCanvas); }
        }


        private bool isBottomConnector;

        /// <summary>
        /// The setter raises `PropertyChanged` on every assignment, even when the value is
        /// unchanged. The value is handed on when a network bus is added at this port.
        /// </summary>
        public bool IsBottomConnector
        {
            get { return this.isBottomConnector; }
            set
            {
                this.isBottomConnector = value;
                this.NotifyPropertyChanged("IsBottomConnector");
            }
        }

        /// <summary>
        /// Is false when the control is not hosted inside a `MachineConfigurationControl`.
        /// </summary>
        public bool IsEditable
        {
            get
            {
                MachineConfigurationControl multiConf = this.GetMachineConfigurationControl(this);

                if (multiConf != null)
                {
                    return multiConf.IsEditable;
                }

                return false;
            }
        }

        #endregion

        #region events

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Unsubscribing from the old port first stops this control from reacting to a port it no
        /// longer shows.
        /// </summary>
        private static void OnConnectorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ConnectorControl control;
            if (e.OldValue != null)
            {
                control = d as ConnectorControl;
                if (control != null)
                {
                    ((IConnectionPort)e.OldValue).ControlPositionChanging -= control.value_PositionChanged;
                    ((IConnectionPort)e.OldValue).PropertyChanged -= control.Connector_PropertyChanged;
                }
            }

            if (e.NewValue != null)
            {
                control = d as ConnectorControl;
                if (control != null)
                {
                    ((IConnectionPort)e.NewValue).ControlPositionChanging += control.value_PositionChanged;
                    ((IConnectionPort)e.NewValue).PropertyChanged += control.Connector_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// `InvalidateVisual` leads to `OnRender`, which calls `UpdatePosition` and writes the
        /// current image centre back into the port.
        /// </summary>
        void value_PositionChanged(object sender, System.EventArgs e)
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// Each render pushes the image centre into `Connector.Position`, so the stored position
        /// follows layout changes.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            this.UpdatePosition();
        }

        /// <summary>
        /// Without a bound port the event is neither passed to the base class nor marked handled.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (this.Connector != null)
            {
                base.OnMouseLeftButtonDown(e);

                this.Connector.Position = this.MiddlePoint;

                e.Handled = true;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (e.LeftButton != MouseButtonState.Pressed)
                return;

            // A drag only starts from an unconnected port and only if the press began on the
            // connector image.
            if (this.Connector != null && !this.Connector.IsAlreadyConnected && this.isLeftClicked)
            {
                CustomCanvas canvas = this.GetMachineConfigurationControl(this).ItemsCanvas;
                if (canvas != null)
                {
                    // Get the adorner layer for this control
                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);
                    if (adornerLayer != null)
                    {
                        // Create the connection adorner.
                        MachineConfigurationControl multiConfControl = this.GetMachineConfigurationControl(this);

                        // The adorner receives the outer canvas, this control and the item canvas
                        // that connection coordinates are measured in.
                        ConnectionAdorner connectionAdorner = new ConnectionAdorner(multiConfControl.OuterCanvas, this, multiConfControl.ItemsCanvas);

                        // Add the connection adorner to the adorner layer.
                        adornerLayer.Add(connectionAdorner);

                        e.Handled = true;
                    }
                }
            }

            // Clearing the flag after any move with the button held means the later release does
            // not open the add-device dialog. It also means one press creates at most one adorner.
            this.isLeftClicked = false;
        }

        #endregion

        #region methods

        /// <summary>
        /// Walks parent by parent through the visual tree. Returns null when no
        /// `MachineConfigurationControl` is found, including when `element` is null.
        /// </summary>
        public MachineConfigurationControl GetMachineConfigurationControl(DependencyObject element)
        {
            while (element != null && !(element is MachineConfigurationControl))
            {
                element = VisualTreeHelper.GetParent(element);
            }

            return element as MachineConfigurationControl;
        }

        public void UpdatePosition()
        {
            if (this.Connector != null)
            {
                Point middle = this.MiddlePoint;
                this.Connector.Position = new Point(middle.X, middle.Y);
            }
        }

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        /// <summary>
        /// Set when the image is pressed. Cleared by a drag move or by the release, so it tells a
        /// click apart from a drag.
        /// </summary>
        bool isLeftClicked = false;

        /// <summary>
        /// The sender's `Tag` holds a delegate that returns the port manager belonging to the
        /// clicked protocol. That manager may be null when no protocol is set yet.
        /// </summary>
        private void BusProtocolBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Read port manager from tag in order to have the correct protocol
            Func<IPortManager> getModel = (Func<IPortManager>)((FrameworkElement)sender).Tag;

            MachineConfigurationControl machineConfigurationControl = this.GetMachineConfigurationControl(this);
            IPortManager modelInformation = getModel();

            // Profibus and ASI ports only show an error; nothing is removed or added.
            if (Connector is ProfibusConnectionPort || Connector is ASIConnectionPort)
            {
                UserMessage.PromptError(string.Format(new Loc("Project:Remove_DeviceFromParent_NotAllowed_Msg").Text));
            }
            else
            {
                if (modelInformation != null)
                {
                    // The user confirms with the current device name shown. Cancel returns before
                    // anything is deleted.
                    PromptResult result = UserMessage.PromptWithCancel(string.Format(new Loc("Configuration:Remove_And_Add_New_Protocol_Warning").Text, modelInformation.OriginalDeviceName));
                    if (result == PromptResult.Cancel)
                    {
                        return;
                    }

                    // If the model refuses the removal, the method stops and the old protocol
                    // stays.
                    bool isDeleted = machineConfigurationControl.MachineModel.RemoveDeviceModelFromProject(modelInformation);
                    if (!isDeleted)
                        return;

                    // We need to force update the ports images since protocol was removed
                    Connector.IsAlreadyConnected = false;
                    // Resetting `IsAlreadyConnected` and raising the manager change makes the port
                    // images reflect the removed protocol.
                    Connector.OnPortManagerChanged();
                }

                // Open dialog to add new device
                var addedDeviceGuid = machineConfigurationControl.MachineModel.OpenAddObjectDialog(Connector.ConnectorGuid, new Loc("Configuration:NewGUI_AddObjectDialogTitle_AddProtocol_txt").Text, false);

                // Raised again because the dialog may have created a new manager on the port.
                Connector.OnPortManagerChanged();

                if (addedDeviceGuid != Guid.Empty)
                {
                    // Ports that are not Ethernet drop their connection model once a new protocol
                    // is added; Ethernet ports keep theirs.
                    if (!(Connector is EthernetConnectionPort))
                    {
                        machineConfigurationControl.MachineModel.RemoveConnectionModel(Connector);
                    }

                    // The new manager is matched by object GUID. Only a network bus is added to
                    // the machine model, at this connector and on the side given by
                    // `IsBottomConnector`.
                    var addedManager = Connector.AllPortManagers().FirstOrDefault(manager => manager.ObjectGuid == addedDeviceGuid);
                    if (addedManager is INetworkBus)
                        machineConfigurationControl.MachineModel.AddNetworkBusObject(addedManager as INetworkBus, Connector, IsBottomConnector);
                }
            }
        }

        private void ConnectorImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isLeftClicked = true;
        }

        /// <summary>
        /// Runs the add-device flow only for a press on the image that was not turned into a drag.
        /// </summary>
        private void ConnectorImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (isLeftClicked)
            {
                if (!Connector.IsAlreadyConnected)
                {
                    var machineConfigurationControl = this.GetMachineConfigurationControl(this);
                    var manager = Connector.PortManager;
                    // A device can only be added under an existing port manager; otherwise the
                    // user is told to define one first.
                    if (manager != null)
                    {
                        // Open dialog to add hardware
                        var addedDeviceGuid = machineConfigurationControl.MachineModel.OpenAddObjectDialog(manager.ObjectGuid, new Loc("Configuration:NewGUI_AddObjectDialogTitle_AddDevice_txt").Text, true);

                        if (addedDeviceGuid != Guid.Empty)
                        {
                            var addedModel = machineConfigurationControl.MachineModel.AddExistingDeviceModelToConfiguration(manager, addedDeviceGuid);
                            // A device with exactly one explicit virtual port is wired
                            // automatically from this connector to that port.
                            if (addedModel is IDeviceModelWithOneExplicitVirtualConnectionPort)
                            {
                                // Create connection model
                                var connectionModel = new ConnectionModel(Connector, ((IDeviceModelWithOneExplicitVirtualConnectionPort)addedModel).VirtualConnectionPort);
                                machineConfigurationControl.MachineModel.AddConnectionModel(connectionModel);
                            }
                        }
                    }
                    else
                    {
                        UserMessage.PromptInfo(new Loc("Configuration:Define_Manager_First_Msg").Text);
                    }
                }

                // Reset here so a later release without a new press does nothing.
                isLeftClicked = false;
            }
        }

        /// <summary>
        /// When the configuration is not editable, every preview mouse-down in the grid is marked
        /// handled. Because preview events tunnel, the child elements never see the press.
        /// </summary>
        private void mainGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (this.GetMachineConfigurationControl(this).IsEditable)
                return;

            e.Handled = true;
        }

        /// <summary>
        /// Publishes the initial port position once layout has given the image its size.
        /// </summary>
        void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            this.UpdatePosition();
        }
    }
}
