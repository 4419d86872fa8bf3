/*
 * Routing node with a position, a direction and a Parent link, so a found path can be walked back
 * from its last node. Its three cost values and GetNeighbours serve the search.
 */
using System.Collections.Generic;
using System.Windows;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    public interface INode
    {
        double MovementCostFromStartingNode{get;}
        double EstimatedCostToTargetNode { get; }
        double FitnessRanking { get;}

        Point Position { get; }

        Domain.Configuration.Routing.INode Parent { get; }
        Domain.Configuration.Routing.Direction Direction { get; }

        List<Domain.Configuration.Routing.INode> GetNeighbours(int step, int hitTestsPerStep, Point startPoint);
    }
}
