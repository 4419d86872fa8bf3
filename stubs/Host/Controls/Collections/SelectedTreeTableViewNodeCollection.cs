// Stand-in for the host's API: the selected rows of a tree-table view.
using System.Collections.Generic;
using _3S.CoDeSys.Controls.Controls;

namespace _3S.CoDeSys.Controls.Collections
{
    public class SelectedTreeTableViewNodeCollection
    {
        private readonly List<TreeTableViewNode> _nodes;

        internal SelectedTreeTableViewNodeCollection(List<TreeTableViewNode> nodes)
        {
            _nodes = nodes;
        }

        public int Count { get { return _nodes.Count; } }
        public TreeTableViewNode this[int index] { get { return _nodes[index]; } }
    }
}
