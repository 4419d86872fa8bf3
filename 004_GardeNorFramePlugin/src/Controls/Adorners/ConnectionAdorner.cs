/*
 * Handles a drag that draws a new connection from a starting connector on the machine
 * configuration canvas. While the left button is held, each mouse move hit-tests the inner canvas
 * under the pointer. That picks a valid end connector, or it opens a popup with the localised
 * reason the link is refused. The pointer position is also stored for drawing. OnRender draws a
 * routed line from the start connector's middle point to the pointer and applies the cursor chosen
 * by hit testing. On mouse up it creates either a bus connection or a plain connection model, then
 * removes itself from the adorner layer.
 */
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using _3S.CoDeSys.DeviceObject;
using GardeNor.Frame.Plugin.Controls.Configuration;
using GardeNor.Frame.Plugin.Domain.Configuration;
using GardeNor.Frame.Plugin.Domain.Configuration.Routing;
using GardeNor.Frame.Plugin.Localisation;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using _3S.CoDeSys.DeviceObject;


namespace GardeNor.Frame.Plugin.Controls.Adorners
{
    public class ConnectionAdorner : Adorner
    {
        private readonly Pen drawingPen;
        private readonly CustomCanvas innerCanvas;
        /// <summary>
        /// The adorned element cast to Canvas, used only to find the adorner layer this adorner is
        /// removed from on mouse up.
        /// </summary>
        private readonly Canvas outerCanvas;
        private readonly PathFinder pathFinder;
        private readonly IConnectorControl startingConnectorControl;
        /// <summary>
        /// Pointer position in inner-canvas coordinates; it starts at (0,0), which OnRender treats
        /// as nothing to draw.
        /// </summary>
        private Point currentThumbPosition;
        /// <summary>
        /// Set by HitTesting only when the hovered connector accepts the connection; mouse up acts
        /// only when it is non-null.
        /// </summary>
        private IConnectorControl endConnectorControl;
        /// <summary>
        /// Chosen by HitTesting but applied to Cursor only in OnRender, so it changes on the next
        /// redraw.
        /// </summary>
        private Cursor currentMouseCursor = Cursors.Pen;
        private readonly Popup connectionHintPopup;

        public ConnectionAdorner(UIElement adornedElement, IConnectorControl startingConnectorControl, CustomCanvas innerCanvas)
            : base(adornedElement)
        {
            this.startingConnectorControl = startingConnectorControl;
            outerCanvas = adornedElement as Canvas;
            this.innerCanvas = innerCanvas;
            drawingPen = new Pen(Brushes.LightSlateGray, 1) {LineJoin = PenLineJoin.Round};
            Cursor = Cursors.Cross;
            pathFinder = new PathFinder(new SimpleLineStrategy());

            connectionHintPopup = new Popup
                                      {
                                          PlacementTarget = this,
                                          Placement = PlacementMode.MousePoint
                                      };
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Closed on every move, so a refusal hint lasts only until HitTesting reopens it for
            // the current position.
            connectionHintPopup.IsOpen = false;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Capturing keeps mouse events, including the final mouse up, coming to this
                // adorner even when the pointer leaves it.
                if (!IsMouseCaptured) CaptureMouse();

                HitTesting(e.GetPosition(innerCanvas));
                currentThumbPosition = e.GetPosition(innerCanvas);

                // Triggers OnRender, which redraws the line to the new position and applies the
                // cursor HitTesting just chose.
                InvalidateVisual();
            }
            else
            {
                if (IsMouseCaptured) ReleaseMouseCapture();
            }
        }

        private void HitTesting(Point hitPoint)
        {
            var hitTest = innerCanvas.InputHitTest(hitPoint) as DependencyObject;

            // Walks up the visual tree from the hit element and stops at the starting connector,
            // at an element whose exact type is Canvas, or at the root. An element that yields no
            // message, because it is not a connector or the pointer is not over its image, just
            // moves the walk to its parent.
            while (hitTest != null && hitTest != startingConnectorControl && hitTest.GetType()
                   != typeof(Canvas))
            {
                string message = null;
                IConnectorControl hitResult = null;

                if (hitTest is ConnectorControl)
                {
                    hitResult = hitTest as ConnectorControl;

                    var hitPointOnInnerObject = innerCanvas.TranslatePoint(
                        hitPoint, hitResult as ConnectorControl);

                    var hoveredUiElement = (hitResult as ConnectorControl).
                        InputHitTest(hitPointOnInnerObject) as DependencyObject;

                    // On a ConnectorControl only the Image inside it counts as a target; hovering
                    // elsewhere on the control gives no message.
                    if (hoveredUiElement is Image)
                    {
                        message = startingConnectorControl.Connector.
                            ConnectionBetweenPortsCanBeCreated(hitResult.Connector);
                    }
                }
                else if (hitTest is VirtualConnectorControl)
                {
                    hitResult = hitTest as VirtualConnectorControl;
                    message = startingConnectorControl.Connector.
                            ConnectionBetweenPortsCanBeCreated(hitResult.Connector);
                }

                // An empty string from ConnectionBetweenPortsCanBeCreated means the ports may be
                // joined, so this connector becomes the end target.
                if (message != null && message == string.Empty)
                {
                    endConnectorControl = hitResult;
                    currentMouseCursor = Cursors.Cross;

                    return;
                }

                if (!string.IsNullOrEmpty(message))
                {
                    // A non-empty result is treated as a localisation key, and the popup shows its
                    // localised text at the mouse point while the cursor shows refusal.
                    var locMessage = new Loc(message);

                    var tooltipMessage = new TextBlock
                            {
                                Background = Brushes.White
                            };

                    locMessage.SetBinding(tooltipMessage, TextBlock.TextProperty);
                    connectionHintPopup.Child = tooltipMessage;
                    connectionHintPopup.IsOpen = true;

                    currentMouseCursor = Cursors.No;
                    endConnectorControl = null;

                    return;
                }

                hitTest =
                    VisualTreeHelper.GetParent(hitTest);

                currentMouseCursor = Cursors.Pen;
                endConnectorControl = null;
            }

            // Reached when the walk finds no connector that gives a message, so no end target is
            // kept.
            currentMouseCursor = Cursors.Pen;
            endConnectorControl = null;
        }

        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            if (endConnectorControl != null)
            {
                // If either side's port manager is a network bus, the bus rules apply instead of a
                // direct connection.
                if (endConnectorControl.Connector.PortManager is INetworkBus ||
                    startingConnectorControl.Connector.PortManager is INetworkBus)
                {
                    CreateConnectionToNetworkBus();
                }
                else
                {
                    AddGeometry();
                }
            }

            var adornerLayer = AdornerLayer.GetAdornerLayer(outerCanvas);
            // The hint popup is closed only when an adorner layer is found; the mouse capture is
            // released in either case.
            if (adornerLayer != null)
            {
                connectionHintPopup.IsOpen = false;
                adornerLayer.Remove(this);
            }

            if (IsMouseCaptured) ReleaseMouseCapture();
        }

        /// <summary>
        /// Checks each side on its own, so when both port managers are buses both blocks run. A bus
        /// that is a Modbus manager and not a master only gets a plain connection, and only when
        /// the other side is a virtual generic port. Any other bus connects the other side's device
        /// to itself and returns a connection model.
        /// </summary>
        private void CreateConnectionToNetworkBus()
        {
            IPortManager endConnectorControlPortManager = endConnectorControl.Connector.PortManager;
            IPortManager startingConnectorControlPortManager = startingConnectorControl.Connector.PortManager;

            IConnectionModel connectionModelStarting = null;
            IConnectionModel connectionModelEnding = null;
 
            if (endConnectorControlPortManager != null && endConnectorControlPortManager is INetworkBus)
            {
                if(endConnectorControlPortManager is ModbusManagerDeviceModel && !(endConnectorControlPortManager as ModbusManagerDeviceModel).IsMaster )
                {
                    if (startingConnectorControl.Connector is VirtualGenericConnectionPort)
                    {
                        AddGeometry();
                    }
                }
                else
                {
                    connectionModelStarting = (endConnectorControlPortManager as INetworkBus).ConnectDeviceModelToBus(
                                                startingConnectorControl.Connector.DeviceGuidItBelongsTo,
                                                startingConnectorControl.Connector);
                }
                
            }

            if (startingConnectorControlPortManager != null && startingConnectorControlPortManager is INetworkBus)
            {
                if (startingConnectorControlPortManager is ModbusManagerDeviceModel && !(startingConnectorControlPortManager as ModbusManagerDeviceModel).IsMaster)
                {
                    if (endConnectorControl.Connector is VirtualGenericConnectionPort)
                    {
                        AddGeometry();
                    }
                }
                else
                {
                    connectionModelEnding = (startingConnectorControlPortManager as INetworkBus).ConnectDeviceModelToBus(
                                 endConnectorControl.Connector.DeviceGuidItBelongsTo,
                                 endConnectorControl.Connector);
                }
                
            }


            MachineConfigurationControl parentMachineControl = startingConnectorControl.GetMachineConfigControl(startingConnectorControl);
            // When both sides produced a model, only the one from the end side's bus is added,
            // along with the copy-bus-parameter popup.
            if (connectionModelStarting != null)
            {
                
                parentMachineControl.AddConnectionModelBetweenBusAndBusDeviceAndShowCopyBusParameterPopup(connectionModelStarting, endConnectorControlPortManager as INetworkBus, startingConnectorControl.Connector);
            }
            else if (connectionModelEnding != null)
            {
                parentMachineControl.AddConnectionModelBetweenBusAndBusDeviceAndShowCopyBusParameterPopup(connectionModelEnding, startingConnectorControlPortManager as INetworkBus, endConnectorControl.Connector);
            }
        }

        private void AddGeometry()
        {
            // The end connector's position is moved to its middle point before the connection
            // model is built from the two connectors.
            endConnectorControl.Connector.Position = endConnectorControl.MiddlePoint;
            var connection = new ConnectionModel(startingConnectorControl.Connector, endConnectorControl.Connector);
            MachineConfigurationControl machineConfigurationControl = startingConnectorControl.GetMachineConfigControl(startingConnectorControl);
            machineConfigurationControl.AddConnectionModelToConfiguration(connection, true);
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            // Both coordinates must be non-zero, so a pointer exactly on x = 0 or y = 0, for
            // example (0, 15), draws no line on that frame.
            if (currentThumbPosition.X != 0 && currentThumbPosition.Y != 0)
            {
                //draws the line
                PathGeometry pathGeometry = pathFinder.GetPathGeometry(
                    innerCanvas.TranslatePoint(startingConnectorControl.MiddlePoint, this),
                    innerCanvas.TranslatePoint(currentThumbPosition, this));

                dc.DrawGeometry(null, drawingPen, pathGeometry);
            }

            // A transparent fill is hit-testable, so this rectangle lets the adorner receive mouse
            // events over its whole area, not only on the line.
            var hitArea = new Rect(RenderSize);
            dc.DrawRectangle(Brushes.Transparent, null, hitArea);

            Cursor = currentMouseCursor;
        }
    }
}
