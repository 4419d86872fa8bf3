/*
 * Computes a PathGeometry between two points and exposes the points of the path it found.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    public interface IPathFinder
    {
        PathGeometry GetPathGeometry(Point startPoint, Point endPoint);

        IList<Point> PathPoints { get; }
    }
}
