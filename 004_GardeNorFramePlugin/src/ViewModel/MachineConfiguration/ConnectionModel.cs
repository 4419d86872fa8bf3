/*
 * Keeps a connection between two device ports, asks an IPathFinder for the route between their
 * positions, and turns that route into a bounding box (Position, Width, Height) and a PathGeometry
 * whose points are relative to that box. The raw canvas points are kept separately for rectangle
 * hit tests, while HitTest on a device translates the relative geometry back to canvas
 * coordinates. A route must be calculated through SetPathGeometry or CalculatePathGeometry before
 * size, geometry or hit tests mean anything; until then Position is (0,0), the size is zero and
 * HitTest returns false. Setting the selection raises ConnectionModelSelectionChanged, and most
 * other setters raise PropertyChanged.
 */
namespace GardeNor.Frame.Plugin.ViewModel.MachineConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Media;

    using GardeNor.Frame.Plugin.Domain;
    using GardeNor.Frame.Plugin.Domain.Configuration;
    using GardeNor.Frame.Plugin.Domain.Configuration.Routing;
    using GardeNor.Frame.Plugin.Domain.EnumerationsAndConstants;
    using GardeNor.Frame.Plugin.Util;

    /// <summary>
    /// View Model Class for ConnectionModel.
    /// </summary>
    public class ConnectionModel : IConnectionModel
    {
        /// <summary>
        /// Static, so one CanBeBusy instance is shared by every connection, and all route
        /// calculations started through SetPathGeometry go through it.
        /// </summary>
        private static readonly CanBeBusy busy = new CanBeBusy();
        private Point position = new Point(0, 0);

        private IConflictsInformationObject communicationConflictsInformation;
        private bool hasAddressConflict;

        public double height;
        private bool isSelected;

        private PathGeometry pathGeomerty;

        public Point topLeftPosition;

        public double width;
        private bool consistencyChecksDisabled;

        private double controlWidth;
        private double controlHeight;
        
        /// <summary>
        /// Absolute canvas coordinates of the route, unlike PathGeomerty, whose points are offset
        /// by Position; null until the first route calculation.
        /// </summary>
        private List<Point> pathGeometryAsPoints;

        public ConnectionModel(IConnectionPort startConnectionPort, IConnectionPort endConnectionPort)
        {
            // The ports are assigned first because Description, IsRemovable, ConnectionType and
            // ConnectionColor all dereference them, so a null port makes those getters throw.
            Inititialise(startConnectionPort, endConnectionPort);
            IsCommunicationSetupEnabled = true;
            IsRemoveEnabled = true;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this connection is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                // Notification and the selection event are raised on every assignment, even when
                // the value does not change.
                this.isSelected = value;
                this.NotifyPropertyChanged("IsSelected");
                this.OnConnectionModelSelectionChanged();
            }
        }
        
        public HitResult Hittest(Point start, Point end)
        {
            // Tests the given span against the absolute route points, so no translation by
            // Position is needed here.
            return Util.Hittest.Test(start, end, this.pathGeometryAsPoints, 2);            
        }
        
        public CanBeBusy Busy
        {
            get { return busy; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is communication setup enabled.
        /// </summary>
        public bool IsCommunicationSetupEnabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is remove enabled.
        /// </summary>
        public bool IsRemoveEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is removable.
        /// </summary>
        public bool IsRemovable
        {
            get
            {
                // A connection cannot be removed when either port is named PORT_TO_DEVICE_NAME; a
                // null port name throws here.
                return !this.StartConnectionPort.Name.Equals(GenericBusMangerDeviceModel.PORT_TO_DEVICE_NAME) &&
                       !this.EndConnectionPort.Name.Equals(GenericBusMangerDeviceModel.PORT_TO_DEVICE_NAME);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [Context menu needs to be enabled].
        /// </summary>
        /// <value><c>true</c> if [Context menu needs to be enabled]; otherwise, <c>false</c>.</value>
        public bool IsContextMenuEnabled
        {
            // Both flags are set to true in the constructor, so the menu is enabled unless a
            // caller clears both.
            get { return this.IsCommunicationSetupEnabled || this.IsRemoveEnabled; }
        }

        /// <summary>
        /// Gets or sets the start connection port.
        /// </summary>
        /// <value>
        /// The start connection port.
        /// </value>
        public IConnectionPort StartConnectionPort { get; set; }

        /// <summary>
        /// Gets or sets the end connection port.
        /// </summary>
        /// <value>
        /// The end connection port.
        /// </value>
        public IConnectionPort EndConnectionPort { get; set; }

        public string Description
        {
            get
            {
                // For ports named "A" and "B" this gives "A - B".
                return string.Format("{0} - {1}", this.StartConnectionPort.Name, this.EndConnectionPort.Name);
            }
        }

        public PathGeometry PathGeomerty
        {
            get
            {
                return this.pathGeomerty;
            }

            set
            {
                this.pathGeomerty = value;
                this.NotifyPropertyChanged("PathGeomerty");
            }
        }

        /// <summary>
        /// Gets or sets the communication conflicts information.
        /// </summary>
        /// <value>
        /// The communication conflicts information.
        /// </value>
        public IConflictsInformationObject CommunicationConflictsInformation
        {
            get { return this.communicationConflictsInformation; }
            set
            {
                this.communicationConflictsInformation = value;
                this.NotifyPropertyChanged("CommunicationConflictsInformation");
            }
        }

        #region EventHandler

        public event EventHandler<EventArgs> ConnectionModelSelectionChanged;
        
        public event Action<IConnectionModel> RoutingInvalidated;

        /// <summary>
        /// Only raises the event so subscribers can reroute; no route is recalculated here, and
        /// nothing happens without subscribers.
        /// </summary>
        public void TriggerInvalidateRouting()
        {
            if (this.RoutingInvalidated != null)
            {
                this.RoutingInvalidated(this);
            }
        }

        public bool ConsistencyChecksDisabled
        {
            get
            {
                return this.consistencyChecksDisabled;
            }
            set 
            {
                this.consistencyChecksDisabled = value;
                this.NotifyPropertyChanged("ConsistencyChecksDisabled");
            }
        }

        #endregion

        #region private methods

        private void OnConnectionModelSelectionChanged()
        {
            if (this.ConnectionModelSelectionChanged != null)
            {
                this.ConnectionModelSelectionChanged(this, new EventArgs());
            }
        }

        #endregion

        #region properties

        public NetworkConnectionTypes ConnectionType
        {
            get
            {
                // If the first port is a virtual port then return the second port connection as the connection for the link
                if (this.StartConnectionPort.InterfaceName.Equals("Virtual interface"))
                {
                    return this.EndConnectionPort.ConnectionType;
                }

                return this.StartConnectionPort.ConnectionType;
            }
        }

        public Color ConnectionColor
        {
            get
            {
                // If the first port is a virtual port then return the second port color as the color for the link
                if (this.StartConnectionPort.InterfaceName.Equals("Virtual interface") || this.StartConnectionPort.InterfaceName.Equals("Common.Ethernet"))
                {
                    return this.EndConnectionPort.PortColor;
                }

                return this.StartConnectionPort.PortColor;
            }
        }

        public bool HasAddressConflict
        {
            get
            {
                return this.hasAddressConflict;
            }

            set
            {
                this.hasAddressConflict = value;
                this.NotifyPropertyChanged("HasAddressConflict");
            }
        }

        public Point Position
        {
            get { return this.position; }
            set
            {
                this.position = value;
                this.NotifyPropertyChanged("Position");
            }
        }

        public int ZIndex { get; set; }

        #endregion

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #region private methods
        private void Inititialise(IConnectionPort startConnectionPort, IConnectionPort endConnectionPort)
        {
            this.StartConnectionPort = startConnectionPort;
            this.EndConnectionPort = endConnectionPort;
        }

        private void NotifyPropertyChanged(string info)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion

        public void SetPathGeometry(IPathFinder pathFinder)
        {
            // The calculation runs inside the shared busy object.
            busy.BeBusyWhile(() => this.CalculatePathGeometry(pathFinder));
        }

        public bool HitTest(IDeviceModel deviceModelToTest)
        {
            if (this.PathGeomerty != null && this.PathGeomerty.Figures != null)
            {
                PathFigure pathFigure = this.PathGeomerty.Figures.FirstOrDefault();
                if (pathFigure != null && deviceModelToTest != null)
                {
                    // Position is passed so the box-relative figure points can be shifted back to
                    // canvas coordinates before comparing them with the device rectangle.
                    if (IsPointOnLine(pathFigure, deviceModelToTest.Position, deviceModelToTest.Width, deviceModelToTest.Height, this.Position)) return true;
                }
            }

            return false;
        }

        public static bool IsPointOnLine(PathFigure pathFigure, Point point, double width, double height, Point controlPosition)
        {
            // Only the first segment of the figure is examined, and only when it is a
            // PolyLineSegment; any other shape gives false.
            PolyLineSegment element = pathFigure.Segments.FirstOrDefault() as PolyLineSegment;

            if (element != null)
            {
                PointCollection collection = element.Points;
                // A device with zero width or height is tested with DeviceModel.StandardSize
                // instead.
                Rect checkRect = new Rect(point, width == 0 || height == 0 ? DeviceModel.StandardSize : new Size(width, height));
                if (collection.Count > 0)
                {
                    Point start = pathFigure.StartPoint;
                    foreach (Point end in collection)
                    {
                        // Each leg becomes a rectangle spanning its two ends; for a horizontal leg
                        // from (10,50) to (90,50) the size is 80 by 2 and the corner is (10,48)
                        // plus controlPosition, so the box covers y 48 to 50. Vertical legs get no
                        // extra width.
                        Size size = new Size(Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y) + 2);  // The +2 adds some padding to the line to make it easier to select.
                        Rect lineRect = new Rect(GetAbsolutePostionOnCanvas(new Point(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y) - 2), controlPosition), size);  // The -2 pushes the rect up a little to create padding.
                        bool isPointOnLine = lineRect.IntersectsWith(checkRect);
                        if (isPointOnLine) return true;
                        // Legs are chained, so each leg starts where the previous one ended.
                        start = end;
                    }
                }
            }

            return false;
        }

        public double Width
        {
            get { return this.controlWidth; }
        }

        /// <summary>
        /// Width and Height are only written by CalculatePathGeometry and raise no change
        /// notification.
        /// </summary>
        public double Height
        {
            get { return this.controlHeight; }
        }

        private static Point GetAbsolutePostionOnCanvas(Point point, Point controlPosition)
        {
            return new Point(point.X + controlPosition.X, point.Y + controlPosition.Y);
        }

        public void CalculatePathGeometry(IPathFinder pathFinder)
        {
            // The old geometry is emptied in place; listeners are only notified when the new
            // geometry is assigned at the end.
            if (this.PathGeomerty != null) this.PathGeomerty.Clear();

            // Get the points along the connection line.
            pathFinder.GetPathGeometry(this.StartConnectionPort.Position, this.EndConnectionPort.Position);
            // The return value of GetPathGeometry is ignored; the route is read back from
            // PathPoints, so this relies on the finder storing its result there.
            IList<Point> rawPathPoints = pathFinder.PathPoints;

            // This uses the device model algorithm to establish rectangle just big enough to contain all the connections.
            double minX = 0;
            double maxX = 0;
            double minY = 0;
            double maxY = 0;

            foreach (Point rawCatheterPoint in rawPathPoints)
            {
                Point currentPoint = rawCatheterPoint;
                // The first point seeds all four extremes. With an empty route the loop never runs
                // and the box becomes (-10,-10) with size 20 by 20.
                if (currentPoint == rawPathPoints[0] || currentPoint.X < minX) minX = currentPoint.X;
                if (currentPoint == rawPathPoints[0] || currentPoint.X > maxX) maxX = currentPoint.X;
                if (currentPoint == rawPathPoints[0] || currentPoint.Y < minY) minY = currentPoint.Y;
                if (currentPoint == rawPathPoints[0] || currentPoint.Y > maxY) maxY = currentPoint.Y;
            }

            // Position and size it.
            Point newPosition = new Point(minX - 10, minY - 10);
            this.Position = newPosition;
            this.controlWidth = Math.Abs(maxX - minX) + 20;
            this.controlHeight = Math.Abs(maxY - minY) + 20;
            List<Point> pathPointsList = new List<Point>();

            for (int i = 0; i < rawPathPoints.Count; i++)
            {
                Point currentPoint = rawPathPoints[i];
                // The subtraction is done in decimal, so a NaN, infinite or out-of-range
                // coordinate throws OverflowException here.
                pathPointsList.Add(new Point((double)((decimal)currentPoint.X - (decimal)newPosition.X), (double)((decimal)currentPoint.Y - (decimal)newPosition.Y)));
            }

            // A copy of the absolute points is kept for Hittest, while the geometry below uses the
            // box-relative points.
            this.pathGeometryAsPoints = new List<Point>(rawPathPoints);
            // Assigning through the property raises PropertyChanged for PathGeomerty.
            this.PathGeomerty = pathPointsList.CreatePathGeometry();
        }
    }
}
