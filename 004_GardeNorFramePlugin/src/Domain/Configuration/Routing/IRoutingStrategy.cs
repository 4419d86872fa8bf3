using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    /// <summary>
    /// The routing strategy determines the actual positions the path takes from one point to the other.
    /// </summary>
    public interface IRoutingStrategy
    {
        /// <summary>
        /// The returned points run from the start point to the end point.
        /// </summary>
        IList<Point> GetPathPoints(Point startPoint, Point endPoint);
    }
}
