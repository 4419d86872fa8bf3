// Stand-in for the host's API: one shown row of a tree-table view.
namespace _3S.CoDeSys.Controls.Controls
{
    public class TreeTableViewNode
    {
        internal TreeTableViewNode(TreeTableView view, ITreeTableNode modelNode, int depth)
        {
            View = view;
            ModelNode = modelNode;
            Depth = depth;
        }

        public TreeTableView View { get; private set; }
        internal ITreeTableNode ModelNode { get; private set; }
        internal int Depth { get; private set; }

        /// <summary>The values of the model node, one a column.</summary>
        public object[] CellValues
        {
            get
            {
                object[] values = new object[View.Model.ColumnCount];
                for (int i = 0; i < values.Length; i++)
                    values[i] = ModelNode.GetValue(i);
                return values;
            }
        }
    }
}
