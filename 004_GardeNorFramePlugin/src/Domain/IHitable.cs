/*
 * Tests a segment from start to end for a hit and returns a HitResult.
 */
using System.Windows;

namespace GardeNor.Frame.Plugin.Domain
{
	public interface IHitable
	{
		HitResult Hittest(Point start, Point end);
	}
}
