/*
 * Answers whether a routing step between two points on a canvas may be taken, for laying out
 * connection lines between device connectors. IsWalkablePoint samples points along the step and
 * checks each one against the canvas borders, the start and end connectors, lines registered with
 * AddConnectionLine, and what the canvas hit test finds there. Hit-test results are cached per
 * exact point, so Clear must be called whenever the canvas content changes, or stale elements will
 * be returned.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using GardeNor.Frame.Plugin.Controls.Common;
using GardeNor.Frame.Plugin.ViewModel.MachineConfiguration;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    public class Grid : IGrid
    {
        private const int DEFAULT_GRID_PADDING = 50;
        /// <summary>
        /// Maps an exact point to the element the canvas hit test found there, which may be null.
        /// </summary>
        private readonly Dictionary<Point, IInputElement> cachedPoints;
        private readonly CustomCanvas canvas;
        /// <summary>
        /// Routed lines registered through AddConnectionLine, checked only when overlapping lines
        /// are disallowed.
        /// </summary>
        private readonly List<IHitable> lines = new List<IHitable>();
        private readonly int gridPadding;
        private readonly List<Line> cachedParallelisms = new List<Line>();
        private bool allowOverlappingLines = true;

        public Grid(CustomCanvas canvas)
            : this(canvas, DEFAULT_GRID_PADDING)
        {
        }

        public Grid(CustomCanvas canvas, int gridPadding)
        {
            this.canvas = canvas;
            this.gridPadding = gridPadding;
            cachedPoints = new Dictionary<Point, IInputElement>();
        }

        /// <summary>
        /// clean cached data, needed when canvas is reloaded as example
        /// </summary>
        public void Clear()
        {
            cachedPoints.Clear();
            cachedParallelisms.Clear();
        }

        public bool AllowOverlappingLines
        {
            get { return allowOverlappingLines; }
            set { allowOverlappingLines = value; }
        }

        /// <summary>
        /// Samples hitTestsPerStep points on the way from the neighbour toward the center, and the
        /// step fails at the first sample that is not walkable. With hitTestsPerStep of zero,
        /// nothing is checked and the step is accepted.
        /// </summary>
        public bool IsWalkablePoint(Point centerPoint, Point possibleNeighbour, Point startPoint, Point endPoint, int hitTestsPerStep)
        {
            double verticalStep = centerPoint.Y - possibleNeighbour.Y;
            double horizontalStep = centerPoint.X - possibleNeighbour.X;

            for (int hitTestsDone = 0; hitTestsDone < hitTestsPerStep; hitTestsDone++)
            {
                Point nextHit = GetNextHitPoint(possibleNeighbour, verticalStep, horizontalStep, hitTestsPerStep, hitTestsDone);
                if (!IsHitPointWalkable(centerPoint, nextHit, startPoint, endPoint))
                {
                    return false;
                }
            }

            return true;
        }

        private static Point GetNextHitPoint(Point point, double verticalStep, double horizontalStep, int hitTestsPerStep, int hitTestsDone)
        { 
            // Sample k lies k/n of the way from the neighbour to the center. For center (100,50),
            // neighbour (110,50) and n=2, the samples are (110,50) and (105,50), so the center
            // itself is never tested.
            Func<double, double> howManySteps = (step) => step/hitTestsPerStep*hitTestsDone;
            return new Point(point.X + howManySteps(horizontalStep), point.Y + howManySteps(verticalStep));
        }

        private bool IsHitPointWalkable(Point centerPoint, Point possibleNeighbour, Point startPoint, Point endPoint)
        {
            // The checks run in a fixed order: canvas borders, connector alignment, line hits,
            // free canvas, then connector and device padding. The first check that decides ends
            // the evaluation.
            if (!canvas.IsWithinBoarders(possibleNeighbour, gridPadding))
            {
                return false;
            }

            if (IsCenterInConnectorAndNeighbourNotAligned(centerPoint, possibleNeighbour, startPoint))
            {
                return false;
            }

            if (IsCenterInConnectorAndNeighbourNotAligned(centerPoint, possibleNeighbour, endPoint))
            {
                return false;
            }

            if (NeighbourEntersEndConnectorHorizontally(centerPoint, possibleNeighbour, endPoint))
            {
                return false;
            }

            HitResult hit = TryGetFirstHitWithLine(centerPoint, possibleNeighbour);
            // Crossing an existing line at right angles is allowed.
            if (hit.DoesHit && !hit.RunsParallel)
            {
                return true;
            }
            if (hit.IsParallelAndOverlapping)
            {
                return false;
            }

            // When overlaps are disallowed, a point on a line counts only if the line is crossed
            // rather than followed. When overlaps are allowed, any point on a line counts.
            if (!AllowOverlappingLines && (OnCanvas(possibleNeighbour) || OnLineNotParallel(centerPoint, possibleNeighbour))) return true;
            if (AllowOverlappingLines && OnCanvasOrLine(possibleNeighbour)) return true;

            // Inside the start or end connector, only points in that connector's column are
            // walkable.
            if (ArePointsInSameControl(possibleNeighbour, startPoint))
            {
                return possibleNeighbour.X == startPoint.X;
            }
            if (ArePointsInSameControl(possibleNeighbour, endPoint))
            {
                return possibleNeighbour.X == endPoint.X;
            }

            if (GetControlAtPoint(possibleNeighbour) is Border)
            {
                return ValidPaddingPosition(possibleNeighbour, centerPoint, startPoint, endPoint);
            }

            return false;
        }

        /// <summary>
        /// The step is allowed inside a device's Border only if the start or end point lies inside
        /// that device and the center sits in the same column as it. For example, with the start at
        /// x=120 inside the device, a center at x=120 passes and a center at x=125 fails.
        /// </summary>
        private bool ValidPaddingPosition(Point possibleNeighbour, Point centerPoint, Point startPoint, Point endPoint)
        {
            Border border = GetControlAtPoint(possibleNeighbour) as Border;
            if (border == null) return false;
            DockPanel borderChild = border.Child as DockPanel;
            if (borderChild == null) return false;
            object borderChildDataContext = borderChild.DataContext;

            if (borderChildDataContext != null && borderChildDataContext is IDeviceModel)
            {
                IDeviceModel deviceModel = borderChildDataContext as IDeviceModel; //using interface instead MachineDeviceControl instance because of performance issue of element binding
                double leftMostBorder = deviceModel.Position.X;
                double topMostBorder = deviceModel.Position.Y;
                double rightMostBorder = leftMostBorder + deviceModel.Width;
                double bottomMostBorder = topMostBorder + deviceModel.Height;

                if (WithinBounds(startPoint, leftMostBorder, topMostBorder, rightMostBorder, bottomMostBorder))
                    return startPoint.X == centerPoint.X;

                if (WithinBounds(endPoint, leftMostBorder, topMostBorder, rightMostBorder, bottomMostBorder))
                    return endPoint.X == centerPoint.X;
            }
            return false;
        }

        private static bool WithinBounds(Point point, double left, double top, double right, double bottom)
        {
            // The inequalities are strict, so a point exactly on the device edge counts as
            // outside.
            return (point.X > left && point.X < right) && (point.Y > top && point.Y < bottom);
        }

        private HitResult TryGetFirstHitWithLine(Point start, Point end)
        {
            // Lines are hit-tested only when overlapping is disallowed, and the first line that is
            // hit is returned.
            if (!allowOverlappingLines)
            {
                foreach (IHitable hitable in lines)
                {
                    HitResult hit = hitable.Hittest(start, end);
                    if (hit.DoesHit)
                    {
                        return hit;
                    }
                }
            }
            return new HitResult();
        }

        private bool ArePointsInSameControl(Point pointA, Point pointB)
        {
            // Two points outside any element both hit-test to null and so also count as the same
            // control.
            if (pointB.Equals(pointA)) return true;
            return GetControlAtPoint(pointA) == GetControlAtPoint(pointB);
        }

        /// <summary>
        /// to enable perforamce time we cache each HitTest into dictionary
        /// </summary>
        private IInputElement GetControlAtPoint(Point point)
        {
            if (cachedPoints.ContainsKey(point))
            {
                return cachedPoints[point];
            }
            
            var result = canvas.InputHitTest(point);
            cachedPoints.Add(point, result);
            return result;
        }

        private bool OnCanvas(Point point)
        {
            var element = GetControlAtPoint(point);
            return (element is Canvas || element is CustomCanvas) || element == null;
        }

        private bool OnCanvasOrLine(Point point)
        {
            var element = GetControlAtPoint(point);
            return (element is Canvas || element is CustomCanvas || element == null) || element is Path;
        }
        
        private bool OnLineNotParallel(Point centerPoint, Point possibleNeighbour)
        {
            bool result = false;
            var element = GetControlAtPoint(possibleNeighbour);
            if (element is Path)
            {
                // Probes 3 units beyond the neighbour in the direction of travel. If that probe
                // lands on free canvas, the Path is a thin line being crossed. For a center at
                // (100,50) and a neighbour at (110,50), the probe is (113,50).
                double horizontalStep = possibleNeighbour.X - centerPoint.X;
                if (horizontalStep != 0)
                {
                    result = OnCanvas(new Point(possibleNeighbour.X + 3*Math.Sign(horizontalStep), possibleNeighbour.Y));
                }
                else
                {
                    double verticalStep = possibleNeighbour.Y - centerPoint.Y;
                    result = OnCanvas(new Point(possibleNeighbour.X, possibleNeighbour.Y + 3*Math.Sign(verticalStep)));
                }
            }
            return result;
        }

        private bool NeighbourEntersEndConnectorHorizontally(Point centerPoint, Point possibleNeighbour, Point endPoint)
        {
            // Refuses a sideways step into the end connector, so the route must enter it
            // vertically, unless the end point lies on bare canvas.
            return centerPoint.X != possibleNeighbour.X && ArePointsInSameControl(possibleNeighbour, endPoint) && !OnCanvas(endPoint);
        }

        private bool IsCenterInConnectorAndNeighbourNotAligned(Point centerPoint, Point possibleNeighbour,
                                                               Point pointInConnector)
        {
            // While the center is inside the connector, the neighbour must keep the connector
            // point's X, which forces a straight vertical exit.
            return possibleNeighbour.X != pointInConnector.X && ArePointsInSameControl(centerPoint, pointInConnector) && !OnCanvas(pointInConnector);
        }

        public void AddConnectionLine(IHitable line)
        {
            lines.Add(line);
        }
    }
}
