using System.Collections.Generic;
using System.Windows;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    /// <summary>
    /// The class that represents a elbow routingstrategy
    /// </summary>
    public class ElbowStrategy : IRoutingStrategy
    { /// <summary>
      /// Gets the collection of intermediate points that create the path
      /// </summary>
      /// <param name="startPoint">The starting point</param>
      /// <param name="endPoint">The ending point</param>
      /// <returns>
      /// The collection of intermediate points that create the path
      /// </returns>
        public IList<Point> GetPathPoints(Point startPoint, Point endPoint)
        {
            // Goes vertically from the start to the end's Y, then horizontally to the end. For
            // example, (0,0) to (5,3) gives (0,0), (0,3), (5,3).
            var result = new List<Point> {startPoint, new Point(startPoint.X, endPoint.Y), new Point(endPoint.X, endPoint.Y)};
            return result;
        }
    }
}
