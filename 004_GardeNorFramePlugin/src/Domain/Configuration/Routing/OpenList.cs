/*
 * Open list for a grid path search: it holds nodes keyed by their Point position and hands out the
 * node with the lowest FitnessRanking. Each entry lives in two dictionaries: a hash dictionary for
 * position lookups and a sorted dictionary whose comparer reads rankings from that hash
 * dictionary. Because of that shared state, Add fills the hash dictionary before the sorted one,
 * and Remove empties them in the reverse order. A node's ranking must not change while it is
 * listed, since its sorted place is fixed when it is inserted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace GardeNor.Frame.Plugin.Domain.Configuration.Routing
    {
    public class OpenList
        {
        private readonly SortedDictionary<Point, INode> sortedOpenList;
        private readonly Dictionary<Point, INode> openListCopy;

        public OpenList()
            {
            openListCopy = new Dictionary<Point, INode>();
            // The comparer keeps a reference to openListCopy, so it sees every later Add and
            // Remove.
            sortedOpenList = new SortedDictionary<Point, INode>(new NodeComparer(openListCopy));            
            }

        public INode FittestNode
            {
            get
                {
                return GetFittest();
                }
            }

        public int Count
            {
            get
                {
                return sortedOpenList.Values.Count;
                }
            }

        public void Add(INode node)
            {
            // A position already present makes this first Add throw, before the sorted dictionary
            // is touched.
            openListCopy.Add(node.Position, node);
            // Insertion calls the comparer, which looks up both positions in openListCopy, so the
            // node must already be there.
            sortedOpenList.Add(node.Position, node);
            }

        public void Remove(INode node)
            {
            // Removing from the sorted dictionary first keeps the node's ranking available to the
            // comparisons this removal makes.
            sortedOpenList.Remove(node.Position);
            openListCopy.Remove(node.Position);
            }

        private INode GetFittest()
            {
            // First() throws InvalidOperationException on an empty list, so callers should check
            // Count before reading FittestNode.
            return sortedOpenList.Values.First();
            }


        public bool TryGetNodeAtPosition(Point position, out INode node)
            {
            return openListCopy.TryGetValue(position, out node);
            }

        public bool ContainsNodeAtPosition(Point position)
            {
            return openListCopy.Keys.Contains(position);
            }


        public void Clear()
            {
            openListCopy.Clear();
            sortedOpenList.Clear();
            }

        private class NodeComparer : IComparer<Point>
            {
            private readonly IDictionary<Point, INode> nodes;

            public NodeComparer(IDictionary<Point, INode> nodes)
                {
                this.nodes = nodes;
                }

            public int Compare(Point x, Point y)
                {
                // first compare value
                int comparer = nodes[x].FitnessRanking.CompareTo(nodes[y].FitnessRanking);
                if (comparer != 0)
                    return comparer;

                // then compare x
                comparer = x.X.CompareTo(y.X);
                // Ties on ranking fall back to X, then Y, so distinct positions never compare
                // equal. For example, with ranking 5 at both (2,3) and (2,1), X is equal and 1 <
                // 3, so (2,1) sorts first.
                return comparer != 0 ? comparer : x.Y.CompareTo(y.Y);
                }
            }
        }
    }
