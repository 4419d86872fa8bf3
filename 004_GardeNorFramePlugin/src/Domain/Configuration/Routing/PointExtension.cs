/*
 * Extension methods that give the point one step away in each compass direction, with north as
 * smaller Y, as in screen coordinates; e.g. north of (10, 10) with step 5 is (10, 5).
 */
using System.Windows;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
	public static class PointExtension
	{
		public static Point NorthNeighbour(this Point point, double step)
		{
			return new Point(point.X, point.Y - step);
		}

		public static Point SouthNeighbour(this Point point, double step)
		{
			return new Point(point.X, point.Y + step);
		}

		public static Point EastNeighbour(this Point point, double step)
		{
			return new Point(point.X + step, point.Y);
		}

		public static Point WestNeighbour(this Point point, double step)
		{
			return new Point(point.X - step, point.Y);
		}
	}
}
