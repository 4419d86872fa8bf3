// Stand-in for the host's API: the model a tree-table view shows, and the event it raises.
using System;
using System.Windows.Forms;

namespace _3S.CoDeSys.Controls.Controls
{
    public interface ITreeTableModel
    {
        int ColumnCount { get; }
        string GetColumnName(int columnIndex);
        HorizontalAlignment GetColumnAlignment(int columnIndex);
        ITreeTableViewRenderer GetColumnRenderer(int columnIndex);
        ITreeTableViewEditor GetColumnEditor(int columnIndex);
        bool IsColumnEditable(int columnIndex);

        /// <summary>The invisible root: its children are the root nodes.</summary>
        ITreeTableNode Sentinel { get; }

        void RaiseChanged(TreeTableModelEventArgs e);
        event EventHandler<TreeTableModelEventArgs> Changed;
    }

    public class TreeTableModelEventArgs : EventArgs
    {
        public TreeTableModelEventArgs(ITreeTableNode parentNode, int index, ITreeTableNode node)
        {
            ParentNode = parentNode;
            Index = index;
            Node = node;
        }

        public ITreeTableNode ParentNode { get; private set; }
        public int Index { get; private set; }
        public ITreeTableNode Node { get; private set; }
    }
}
