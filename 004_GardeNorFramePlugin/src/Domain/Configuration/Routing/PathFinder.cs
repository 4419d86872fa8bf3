/*
 * Turns a start and end point into a drawable WPF PathGeometry. The injected routing strategy
 * supplies the corner points, and GeometryExtension builds the geometry from them. The points from
 * the latest call are kept and exposed through PathPoints.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using GardeNor.Frame.Plugin.Util;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    public class PathFinder : IPathFinder
    {
        private readonly IRoutingStrategy routingStrategy;

        public PathFinder(IRoutingStrategy routingStrategy)
        {
            this.routingStrategy = routingStrategy;
        }

        public System.Collections.Generic.IList<Point> PathPoints
        {
            get { return pathPoints; }
        }

        /// <summary>
        /// Set by GetPathGeometry and null until its first call, so PathPoints must be read after
        /// routing.
        /// </summary>
        private System.Collections.Generic.IList<Point> pathPoints;

        public PathGeometry GetPathGeometry(Point startPoint, Point endPoint)
        {
            pathPoints = routingStrategy.GetPathPoints(startPoint, endPoint);

            // The points are copied into a new array and then a list, so the geometry is built
            // from a copy of the strategy's list.
            Point[] resourcesPoints = new Point[pathPoints.Count];
            pathPoints.CopyTo(resourcesPoints, 0);

            return GeometryExtension.CreatePathGeometry(resourcesPoints.ToList());
        }
    }
}
