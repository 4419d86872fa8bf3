/*
 * Tests whether a straight segment from start to end touches a polyline. It pads the segment's
 * bounding box across the segment's direction and checks that box against the bounding box of each
 * polyline segment.
 */
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using GardeNor.Frame.Plugin.Domain;

namespace GardeNor.Frame.Plugin.Util
{
    static class Hittest
    {
        private static readonly Vector horizontalReferenceVector = new Vector(1, 0);

        public static HitResult Test(Point start, Point end, IList<Point> line, int padding)
        {
            var vector = new Vector(end.X - start.X, end.Y - start.Y);
            
            var rect = new Rect(start, end);
            // Padding widens the box only across the segment. A horizontal segment from (0,0) to
            // (10,0) becomes the box x 0..10, y -padding..padding. Every other direction,
            // diagonals included, is widened in x.
            if (IsHorizontal(vector))
            {
                rect.Inflate(0, padding);
            }
            else
            {
                rect.Inflate(padding, 0);
            }
            var previousPoint = line.FirstOrDefault();
            bool hit = false;
            // An empty list, or one whose first point is (0,0), equals default(Point), so no
            // segment is tested and the result is a miss.
            if (previousPoint != default(Point))
            {
                foreach (var point in line.Skip(1))
                {
                    var lineRect = new Rect(point, previousPoint);

                    if (rect.IntersectsWith(lineRect))
                    {
                        hit = true;
                        var lineVector = new Vector(point.X - previousPoint.X, point.Y - previousPoint.Y);
                        // The first intersecting segment that is parallel or antiparallel, with an
                        // exact zero cross product, ends the search. Otherwise scanning goes on
                        // and only the hit flag is kept.
                        if (AreParallel(vector, lineVector))
                        {
                            return new HitResult(true, true);
                        }
                    }
                    previousPoint = point;
                }
            }

            return new HitResult(hit, false);
        }

        private static bool AreParallel(Vector vector, Vector lineVector)
        {
            return (Vector.CrossProduct(vector, lineVector) == 0);
        }

        public static bool IsHorizontal(Vector vector)
        {
            var angle = Vector.AngleBetween(vector, horizontalReferenceVector);
            if (angle == 0 || System.Math.Abs(angle) == 180)
            {
                return true;               
            }
            return false;
        }
    }
}
