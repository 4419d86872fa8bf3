/*
 * Builds a WPF PathGeometry with one open polyline through the points in list order. An empty list
 * yields a geometry with no figures.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace GardeNor.Frame.Plugin.Util
{
    public static class GeometryExtension
    {
        public static PathGeometry CreatePathGeometry(this IList<Point> listOfPoints)
        {
            PathGeometry pathGeometry = new PathGeometry();

            if (listOfPoints.Count > 0)
            {
                PathFigure fig = new PathFigure { StartPoint = listOfPoints[0] };
                // The first point becomes the start, so a single point gives a figure with an
                // empty polyline. The true argument makes the segment stroked.
                fig.Segments.Add(new PolyLineSegment(listOfPoints.Skip(1), true));

                pathGeometry.Figures.Add(fig);
            }

            return pathGeometry;
        }
    }
}
