// Stand-in for the host's API: a tree-table model holding columns and root nodes in memory.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace _3S.CoDeSys.Controls.Controls
{
    public class DefaultTreeTableModel : ITreeTableModel
    {
        private class Column
        {
            public string Name;
            public HorizontalAlignment Alignment;
            public ITreeTableViewRenderer Renderer;
            public ITreeTableViewEditor Editor;
            public bool Editable;
        }

        private readonly List<Column> _columns = new List<Column>();
        private readonly SentinelNode _sentinel = new SentinelNode();

        public event EventHandler<TreeTableModelEventArgs> Changed;

        public void AddColumn(string name, HorizontalAlignment alignment, ITreeTableViewRenderer renderer, ITreeTableViewEditor editor, bool editable)
        {
            _columns.Add(new Column { Name = name, Alignment = alignment, Renderer = renderer, Editor = editor, Editable = editable });
        }

        public int ColumnCount { get { return _columns.Count; } }
        public string GetColumnName(int columnIndex) { return _columns[columnIndex].Name; }
        public HorizontalAlignment GetColumnAlignment(int columnIndex) { return _columns[columnIndex].Alignment; }
        public ITreeTableViewRenderer GetColumnRenderer(int columnIndex) { return _columns[columnIndex].Renderer; }
        public ITreeTableViewEditor GetColumnEditor(int columnIndex) { return _columns[columnIndex].Editor; }
        public bool IsColumnEditable(int columnIndex) { return _columns[columnIndex].Editable; }

        public ITreeTableNode Sentinel { get { return _sentinel; } }

        public void AddRootNode(ITreeTableNode node)
        {
            _sentinel.Children.Add(node);
            RaiseChanged(new TreeTableModelEventArgs(null, _sentinel.Children.Count - 1, node));
        }

        public void RaiseChanged(TreeTableModelEventArgs e)
        {
            if (Changed != null)
                Changed(this, e);
        }

        private class SentinelNode : ITreeTableNode
        {
            public readonly List<ITreeTableNode> Children = new List<ITreeTableNode>();
            public int ChildCount { get { return Children.Count; } }
            public ITreeTableNode GetChild(int index) { return Children[index]; }
            public int GetIndex(ITreeTableNode node) { return Children.IndexOf(node); }
            public object GetValue(int columnIndex) { return null; }
            public bool HasChildren { get { return Children.Count > 0; } }
            public bool IsEditable(int columnIndex) { return false; }
            public ITreeTableNode Parent { get { return null; } }
            public void SetValue(int columnIndex, object value) { }
            public void SwapChildren(int index1, int index2)
            {
                ITreeTableNode node = Children[index1];
                Children[index1] = Children[index2];
                Children[index2] = node;
            }
        }
    }
}
