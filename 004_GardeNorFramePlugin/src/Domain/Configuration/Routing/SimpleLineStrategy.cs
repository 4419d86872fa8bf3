using System.Collections.Generic;
using System.Windows;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    /// <summary>
    /// The cheapest routing strategy: a straight line from the start point to the end point.
    /// </summary>
    public class SimpleLineStrategy : IRoutingStrategy
    {
        public IList<Point> GetPathPoints(Point startPoint, Point endPoint)
        {
            return new List<Point> { startPoint, endPoint };
        }
    }
}
