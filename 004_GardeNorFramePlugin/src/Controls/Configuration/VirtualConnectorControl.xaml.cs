/*
 * Shows one virtual connector of a device on the machine configuration surface and keeps the bound
 * IConnectionPort's Position at the centre of ConnectorImage, measured in the ItemsCanvas of the
 * nearest MachineConfigurationControl ancestor. The position is recomputed when the control loads
 * and on every render, and a ControlPositionChanging event from the current port forces a
 * re-render through InvalidateVisual. A left press on the image followed by a move with the button
 * still down adds a ConnectionAdorner to start drawing a connection, but only for a port that is
 * not yet connected. Presses are swallowed while the configuration is not editable.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using GardeNor.Frame.Plugin.Controls.Adorners;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Properties;

namespace GardeNor.Frame.Plugin.Controls.Configuration
{
    /// <summary>
    /// Interaction logic for VirtualConnectorControl.xaml
    /// </summary>
    public partial class VirtualConnectorControl : IConnectorControl
    {
        /// <summary>
        /// The change callback unsubscribes from the old port and subscribes to the new port.
        /// </summary>
        public static readonly DependencyProperty VirtualConnectorProperty =
        DependencyProperty.Register("VirtualConnector", typeof(IConnectionPort), typeof(VirtualConnectorControl),
                                     new UIPropertyMetadata(null, OnVirutalConnectorPropertyChanged));

        /// <summary>
        /// Set only by a left press on ConnectorImage and cleared after every mouse move, so a drag
        /// can begin only with the first move after a press on the image itself, not after a press
        /// elsewhere on the control.
        /// </summary>
        private bool isLeftClicked;

        #region static part

        /// <summary>
        /// Moves the position-change subscription from the old port to the new one, so only the
        /// current port can trigger a redraw; leaving the old subscription in place would keep
        /// redrawing this control for a port it no longer shows.
        /// </summary>
        private static void OnVirutalConnectorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            VirtualConnectorControl virtualConnectorControl = d as VirtualConnectorControl;
            if (virtualConnectorControl != null)
            {
                if( e.OldValue != null )
                    (e.OldValue as IConnectionPort).ControlPositionChanging -= virtualConnectorControl.value_PositionChanged;
                if( e.NewValue != null )
                    (e.NewValue as IConnectionPort).ControlPositionChanging += virtualConnectorControl.value_PositionChanged;
            }
        }
        #endregion //static part

        public VirtualConnectorControl()
        {
            InitializeComponent();

            //for data binding
            MainStackPanel.DataContext = this;
        }

        #region IConnectorControl Members

        /// <summary>
        /// Alias of VirtualConnector for the IConnectorControl interface; setting it goes through
        /// the dependency property, so the change callback rewires the event subscription either
        /// way.
        /// </summary>
        public IConnectionPort Connector
        {
            get
            {
                return VirtualConnector;
            }
            set
            {
                VirtualConnector = value;
            }
        }

        public MachineConfigurationControl GetMachineConfigControl(IConnectorControl connectorControl)
        {
            return GetMachineConfigurationControl(this);
        }

        #endregion

        public IConnectionPort VirtualConnector
        {
            get { return (IConnectionPort)GetValue(VirtualConnectorProperty); }
            set { SetValue(VirtualConnectorProperty, value); }
        }

        private void value_PositionChanged(object sender, System.EventArgs e)
        {
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);

            // Recomputing here means every InvalidateVisual, including the one raised from a
            // port's ControlPositionChanging, writes the current image centre back to the port.
            UpdatePosition();
        }

        public Point MiddlePoint
        {
            get
            {
                // Centre of the image in the ItemsCanvas's coordinates; for example, with no
                // scaling, a 20×10 image whose top-left sits at (100, 40) in the canvas gives (10,
                // 5) locally and (110, 45) in the canvas.
                return ConnectorImage.TranslatePoint(new Point(ConnectorImage.ActualWidth /2, ConnectorImage.ActualHeight /2), GetMachineConfigurationControl(this).ItemsCanvas);
            }
        }

        public void UpdatePosition()
        {
            Point middlePoint = MiddlePoint;
            // Nothing is written while no port is bound; otherwise the port gets a fresh Point
            // built from the centre's coordinates.
            if (VirtualConnector != null)
            {
                VirtualConnector.Position = new Point(middlePoint.X, middlePoint.Y);                
            }
        }

        /// <summary>
        /// Walks up the visual tree from element until it meets a MachineConfigurationControl,
        /// returning element itself if it already is one and null if the root is reached first.
        /// </summary>
        public MachineConfigurationControl GetMachineConfigurationControl(DependencyObject element)
        {
            // search for the CustomCanvas...ItemsCanvas has been renamed because all devices have been moved inside the ScrollViewer
            while (element != null && !(element is MachineConfigurationControl))
            {
                element = VisualTreeHelper.GetParent(element);
            }
            return element as MachineConfigurationControl;
        }

        public bool IsEditable
        {
            get
            {
                MachineConfigurationControl machineConfigurationControl = GetMachineConfigurationControl(this);
                // Reports false while the control has no MachineConfigurationControl ancestor.
                if (machineConfigurationControl != null)
                {
                    return machineConfigurationControl.IsEditable;
                }
                return false;
            }
        }

        #region implicit event handlers
        /// <summary>
        /// This tunnelling event reaches the panel before the press reaches the image; marking it
        /// handled when the configuration is not editable is what blocks connector clicks and drags
        /// in that state.
        /// </summary>
        private void MainStackPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (GetMachineConfigurationControl(this).IsEditable)
                return;

            e.Handled = true;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Sets the port's position once the control is in the tree, where the
            // MachineConfigurationControl ancestor can be found.
            UpdatePosition();
        }

        private void ConnectorImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Only presses on the image arm a drag; see isLeftClicked.
            isLeftClicked = true;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            // Without a bound port the press is left unhandled and the base handler is not called,
            // so the press continues up to the parent elements.
            if( Connector != null )
            {
                base.OnMouseLeftButtonDown(e);

                // move the connector to the center of the image if needed (we receive same coordinates)
                Connector.Position = MiddlePoint; 
                // Marking the press handled keeps parent controls from also reacting to a press on
                // the connector.
                e.Handled = true;
            }
        }

        protected override void OnMouseMove(System.Windows.Input.MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // A move without the left button means any earlier press is over, so the flag is
            // dropped and no drag can start.
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                isLeftClicked = false;
                return;
            }

            // Connector is checked for null here, as in OnMouseLeftButtonDown.
            if (Connector != null && !Connector.IsAlreadyConnected && isLeftClicked)
            {
                //start dragging
                var canvas = GetMachineConfigurationControl(this).ItemsCanvas;
                if (canvas != null)
                {
                    AdornerLayer adornerLayer = AdornerLayer.GetAdornerLayer(this);

                    if (adornerLayer != null)
                    {
                        var machineConfigurationControl = GetMachineConfigurationControl(this);
                        // The adorner receives the outer canvas, this control as the source
                        // connector and the items canvas; handling the move stops parent elements
                        // from also treating it as their own move.
                        ConnectionAdorner insertionAdorner = new ConnectionAdorner(machineConfigurationControl.OuterCanvas, this, machineConfigurationControl.ItemsCanvas);
                        adornerLayer.Add(insertionAdorner);
                        e.Handled = true;
                    }
                }
            }

            // Cleared even when no adorner was added, e.g. for an already connected port, so
            // holding the button and moving again does not retry.
            isLeftClicked = false;
        }
        #endregion
    }
}
