/*
 * Finds a route between two points with an A* search over grid positions, retrying with a finer
 * step when a search fails. GetPathPoints truncates both points, clears the grid, and runs
 * ProcessNode with the configured step, halving the step after each failed attempt. ProcessNode
 * expands the open list's fittest node again and again, admitting neighbours that are not closed
 * and that the grid reports walkable. It stops when it reaches the end point, runs out of open
 * nodes or passes the timeout. CollectPath then follows parent links back from the end node, or
 * falls back to a plain start and end pair.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
    public class AStarStrategy : IRoutingStrategy
    {
        public static readonly int RecommendedMinStepSize = 15;
        public static readonly int RecommendedMaxStepSize = 50;

        public readonly IGrid grid;

        private readonly int hitTestsPerStep;
        private readonly TimeSpan timeout;
        private readonly int step;
        /// <summary>
        /// The open and closed lists live on the instance and are reused by every call; each
        /// attempt clears them before it starts.
        /// </summary>
        private readonly OpenList openList;
        private readonly HashSet<Point> closedList;

        public AStarStrategy(IGrid grid, int step, int hitTestsPerStep, TimeSpan timeout)
        {
            closedList = new HashSet<Point>();
            openList = new OpenList();
            this.grid = grid;
            this.step = step;
            this.hitTestsPerStep = hitTestsPerStep;
            this.timeout = timeout;
        }

        public IList<Point> GetPathPoints(Point startPoint, Point endPoint)
        {
            int currentStep = step;

            // Coordinates are truncated toward zero, so (12.7, 3.9) becomes (12, 3); ProcessNode
            // compares these whole values exactly against node positions.
            Point start = new Point((int) startPoint.X, (int) startPoint.Y);
            Point end = new Point((int) endPoint.X, (int) endPoint.Y);

            INode startNode = Node.NewStartNode(start, end);

            var currentStepGrid = grid;

            // The grid is cleared once per call, not once per step-size attempt.
            currentStepGrid.Clear();

            INode endNode;
            do
            {
                closedList.Clear();
                openList.Clear();
                // Each attempt starts again from the same start node. With a step of 50, attempts
                // run at 50, 25 and 12; integer halving then gives 6, which is below 10 and ends
                // the loop.
                openList.Add(startNode);

                // process the open nodes
                endNode = ProcessNode(startNode, end, currentStep);

                // halve stepsize
                currentStep /= 2;
            }
            while (endNode == null && currentStep >= 10);

            // return path from start to end
            var path = CollectPath(start, end, endNode);

            return path;
        }

        /// <summary>
        /// Without an end node the result is just the start and end points, a direct segment; with
        /// one, the parent chain is reversed so the list runs from the first node to the end.
        /// </summary>
        private static IList<Point> CollectPath(Point startPoint, Point endPoint, INode endNode)
        {
            var result = new List<Point>();

            if(endNode != null)
            {
                for (var node = endNode; node != null; node = node.Parent)
                {
                    // add to result
                    result.Add(node.Position);
                }

                // reverse list
                result.Reverse();
            }
            else
            {
                result.Add(startPoint);
                result.Add(endPoint);
            }

            return result;
        }

        private INode ProcessNode(INode startNode, Point endPoint, int curStep)
        {
            var stopWatch = new Stopwatch();
            stopWatch.Start();

            // FittestNode is only read here; the node stays in the open list until its neighbours
            // have been handled, and only then is it moved to the closed set.
            while (openList.Count > 0)
            {
                // read fittest node and remove it from list
                INode fittestNode = openList.FittestNode;

                // add all neighbours
                foreach (INode next in fittestNode.GetNeighbours(curStep, hitTestsPerStep, startNode.Position))
                {
                    // test if neighbour is already in the closedlist or not walkable
                    if(!closedList.Contains(next.Position) && IsWalkableNeighbour(fittestNode, startNode, next, endPoint))
                    {
                        INode openNode;
                        // When the position is already open, the node with the lower
                        // FitnessRanking is kept; on a tie the existing node stays.
                        if(openList.TryGetNodeAtPosition(next.Position, out openNode))
                        {
                            if (next.FitnessRanking < openNode.FitnessRanking)
                            {
                                openList.Remove(openNode);
                                openList.Add(next);
                            }
                        }
                        else
                        {
                            openList.Add(next);
                        }
                    }
                }

                // remove fittest node
                openList.Remove(fittestNode);
                // Closed positions are skipped as neighbours for the rest of this attempt.
                closedList.Add(fittestNode.Position);

                // return null, since there is no more open node
                if(openList.Count == 0) return null;

                // check if endpoint was reached
                if(endPoint.X == fittestNode.Position.X && endPoint.Y == fittestNode.Position.Y) return fittestNode;

                // On timeout the search returns a node built at the end point from the start node
                // instead of null, so the step-halving loop stops and CollectPath follows that
                // node's parents.
                if(stopWatch.Elapsed > timeout) return Node.NewPathNode(endPoint, startNode, endPoint);
            }

            return null;
        }

        /// <summary>
        /// A position that is already open skips the grid test; only new positions are hit-tested
        /// against obstacles between the fittest node's position and the candidate.
        /// </summary>
        private bool IsWalkableNeighbour(INode fittestNode, INode startNode, INode possibleNeighbour, Point endPoint)
        {
            // test if neighbour is already in openlist
            if (openList.ContainsNodeAtPosition(possibleNeighbour.Position)) return true;

            // test if there is no blocking object on the neighbour position

            return grid.IsWalkablePoint(fittestNode.Position, possibleNeighbour.Position, startNode.Position, endPoint, hitTestsPerStep);
        }
    }
}
