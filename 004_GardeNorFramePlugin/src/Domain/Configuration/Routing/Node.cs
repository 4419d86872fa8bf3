/*
 * Models one grid point in an A*-style orthogonal route search. Each node holds its parent, the
 * direction of the move that reached it, its accumulated movement cost, a Manhattan estimate to
 * the end point and their sum, all fixed in the constructor. GetNeighbours creates child nodes one
 * step away, with horizontal moves snapped to a grid anchored at the start X.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
{
	public class Node : INode
	{
		/// <summary>
		/// Extra cost for a move that turns away from the parent's direction; it is static and
		/// writable, so a change affects every node built afterwards.
		/// </summary>
		public static double COST_OF_DIRECTION_CHANGE = 30;

		public const double COST_OF_SINGLE_MOVE = 10;
		readonly Point position;
		readonly Point endPosition;
		readonly INode parent;

		readonly Direction direction;

		readonly double movementCostFromStartingNode;
		readonly double estimatedCostToTargetNode;
		readonly double fitnessRanking;

		public static INode NewStartNode(Point position, Point endPosition)
		{
			return new Node(position, null, endPosition);
		}

		public static INode NewPathNode(Point position, INode parent, Point endPosition)
		{
			return new Node(position, parent, endPosition);
		}

		Node(Point position, INode parent, Point endPosition)
		{
			if (parent != null && position.Equals(parent.Position) && !position.Equals(endPosition))
				this.parent = parent;

			// The int casts truncate coordinates, so (12.7, 3.2) is stored as (12, 3).
			this.position = new Point((int)position.X, (int)position.Y);
			this.endPosition = new Point((int)endPosition.X, (int)endPosition.Y);
			this.parent = parent;

			// The movement cost reads parent, which is set above, and the fitness ranking reads
			// both costs, so these lines must stay in this order.
			movementCostFromStartingNode = GetMovementCostFromStartingNode();
			estimatedCostToTargetNode = GetEstimatedCostToTargetPoint();
			fitnessRanking = GetFitnessRanking();
			direction = GetDirectionFromNode(parent);
		}

		public INode Parent
		{
			get { return parent; }
		}


		public Direction Direction
		{
			get { return direction; }
		}

		public double MovementCostFromStartingNode
		{
			get { return movementCostFromStartingNode; }
		}

		public double EstimatedCostToTargetNode
		{
			get { return estimatedCostToTargetNode; }
		}

		public double FitnessRanking
		{
			get { return fitnessRanking; }
		}

		public Point Position
		{
			get { return position; }
		}

		/// <summary>
		/// X is checked before Y, so a move that changes both counts as East or West, and a larger
		/// Y counts as South.
		/// </summary>
		Direction GetDirectionFromNode(INode node)
		{
			if (node == null)
				return Direction.Unknown;
			if (position.X > node.Position.X)
				return Direction.East;
			if (position.X < node.Position.X)
				return Direction.West;
			if (position.Y > node.Position.Y)
				return Direction.South;
			if (position.Y < node.Position.Y)
				return Direction.North;
			return Direction.Unknown;
		}

		public List<INode> GetNeighbours(int step, int hitTestsPerStep, Point startPoint)
		{

			List<Point> neighbourPoints = new List<Point>();

			Point westNeigbour;
			Point eastNeigbour;

			// Example: with start X 0, end X 25 and step 10, this gives 20, the grid line nearest
			// the end on the start side.
			double startBoundAlignedXEndPoint = startPoint.X + ((int)((endPosition.X - startPoint.X) / step)) * step;
			int neigbourAlligmentPointDiff = (int)(startPoint.X - Position.X) % step;

			// Only a node in the end point's column may be off the grid; with the example above, a
			// node at X 25 gets west 20 and east 30.
			if (neigbourAlligmentPointDiff != 0 && Position.X != endPosition.X)
			{
				throw new ArgumentException("The node position is out of step and not alligned with the end point");
			}
			if (neigbourAlligmentPointDiff == 0)
			{
				eastNeigbour = Position.EastNeighbour(step);
				westNeigbour = Position.WestNeighbour(step);
			}
			else if (startPoint.X < endPosition.X)
			{
				westNeigbour = new Point(startBoundAlignedXEndPoint, Position.Y);
				eastNeigbour = new Point(startBoundAlignedXEndPoint + step, Position.Y);
			}
			else
			{
				eastNeigbour = new Point(startBoundAlignedXEndPoint, Position.Y);
				westNeigbour = new Point(startBoundAlignedXEndPoint - step, Position.Y);
			}
			// The end point is offered directly when its Y lies strictly between the north and
			// south neighbours, so a move shorter than step can finish the path.
			if (Position.X == endPosition.X && InWalkableVerticalRangeOfEndPoint(step))
			{
				neighbourPoints.Add(new Point(Position.X, endPosition.Y));
			}

			neighbourPoints.Add(Position.SouthNeighbour(step));
			neighbourPoints.Add(Position.NorthNeighbour(step));
			// A step that would pass the end X is shortened to land on it; from X 20 with step 10
			// and end X 25, east becomes 25.
			neighbourPoints.Add(ShouldAlignEastNeigbourToEndPoint(eastNeigbour) ? new Point(endPosition.X, Position.Y) : eastNeigbour);
			neighbourPoints.Add(ShouldAlignWestNeigbourToEndPoint(westNeigbour) ? new Point(endPosition.X, Position.Y) : westNeigbour);

			return neighbourPoints.Select(point => NewPathNode(point, this, endPosition)).ToList();
		}

		double GetEstimatedCostToTargetPoint()
		{
			return Math.Abs(position.X - endPosition.X) + Math.Abs(position.Y - endPosition.Y);
		}

		double GetFitnessRanking()
		{
			return MovementCostFromStartingNode + EstimatedCostToTargetNode;
		}

		double GetMovementCostFromStartingNode()
		{
			return Parent == null ? 0 : Parent.MovementCostFromStartingNode + GetMovementCostFromNeigbourNode(parent);
		}

		double GetMovementCostFromNeigbourNode(INode node)
		{
			var neigbourDirection = GetDirectionFromNode(node);
			// A turn costs 10 + 30 = 40; children of a node whose direction is Unknown, such as
			// the start node, never pay it.
			return neigbourDirection != node.Direction && node.Direction != Direction.Unknown ? COST_OF_SINGLE_MOVE + COST_OF_DIRECTION_CHANGE : COST_OF_SINGLE_MOVE;
		}

		bool InWalkableVerticalRangeOfEndPoint(int step)
		{
			return endPosition.Y > Position.NorthNeighbour(step).Y && endPosition.Y < Position.SouthNeighbour(step).Y;
		}

		bool ShouldAlignWestNeigbourToEndPoint(Point westPoint)
		{
			return Position.X > endPosition.X && westPoint.X < endPosition.X;
		}

		bool ShouldAlignEastNeigbourToEndPoint(Point eastPoint)
		{
			return Position.X < endPosition.X && eastPoint.X > endPosition.X;
		}
	}
}
