using System.Windows;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    /// <summary>
    /// A grid to be used by routing algorithms like <see cref="AStar"/>. Used to test for walkability of a posible node.
    /// </summary>
    public interface IGrid
    {
        /// <summary>
        /// Decides whether a neighbour of the centre point may be used; the start and end points
        /// are passed so that the port areas can be treated apart.
        /// </summary>
        bool IsWalkablePoint(Point centerPoint,Point possibleNeighbour, Point startPoint, Point endPoint, int hitTestsPerStep);
        /// <summary>
        /// Resets the grid before a new routing run.
        /// </summary>
        void Clear();
    }
}
