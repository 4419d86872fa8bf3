// Stand-in for the host's API: the host's tree-table view, here a plain list view showing every
// node of the model (all expanded, indented by depth), one column a model column, each cell
// drawn by the column's renderer. Double-clicking an editable cell opens a text box (Enter or
// leaving it commits, Escape cancels) or a choice box (a new choice commits); what is entered goes
// through the column's editor into the model node's SetValue.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using _3S.CoDeSys.Controls.Collections;

namespace _3S.CoDeSys.Controls.Controls
{
    public class TreeTableView : UserControl
    {
        private readonly ListView _list = new ListView();
        private readonly List<TreeTableViewNode> _nodes = new List<TreeTableViewNode>();
        private ITreeTableModel _model;
        private int _updateDepth;
        private Control _editBox;

        public TreeTableView()
        {
            _list.Dock = DockStyle.Fill;
            _list.View = System.Windows.Forms.View.Details;
            _list.FullRowSelect = true;
            _list.OwnerDraw = true;
            _list.DrawColumnHeader += delegate(object sender, DrawListViewColumnHeaderEventArgs e) { e.DrawDefault = true; };
            _list.DrawSubItem += List_DrawSubItem;
            _list.SelectedIndexChanged += delegate { if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty); };
            _list.MouseDoubleClick += List_MouseDoubleClick;
            Controls.Add(_list);
        }

        public event EventHandler SelectionChanged;

        public bool DoNotShrinkColumnsAutomatically { get; set; }
        public bool GridLines { get { return _list.GridLines; } set { _list.GridLines = value; } }
        public ColumnHeaderStyle HeaderStyle { get { return _list.HeaderStyle; } set { _list.HeaderStyle = value; } }
        public bool HideSelection { get { return _list.HideSelection; } set { _list.HideSelection = value; } }
        public bool ImmediateEdit { get; set; }
        public int Indent { get; set; }
        public bool KeepColumnWidthsAdjusted { get; set; }
        public bool MultiSelect { get { return _list.MultiSelect; } set { _list.MultiSelect = value; } }
        public bool OpenEditOnDblClk { get; set; }
        public bool ReadOnly { get; set; }
        public bool Scrollable { get { return _list.Scrollable; } set { _list.Scrollable = value; } }
        public bool ShowLines { get; set; }
        public bool ShowPlusMinus { get; set; }
        public bool ShowRootLines { get; set; }

        public ITreeTableModel Model
        {
            get { return _model; }
            set
            {
                if (_model != null)
                    _model.Changed -= Model_Changed;
                _model = value;
                if (_model != null)
                    _model.Changed += Model_Changed;
                Fill();
            }
        }

        /// <summary>The shown rows, top to bottom.</summary>
        public IList<TreeTableViewNode> Nodes { get { return _nodes.AsReadOnly(); } }

        public SelectedTreeTableViewNodeCollection SelectedNodes
        {
            get
            {
                List<TreeTableViewNode> selected = new List<TreeTableViewNode>();
                foreach (int index in _list.SelectedIndices)
                    selected.Add(_nodes[index]);
                return new SelectedTreeTableViewNodeCollection(selected);
            }
        }

        public ITreeTableNode GetModelNode(TreeTableViewNode node)
        {
            return node.ModelNode;
        }

        public void BeginUpdate()
        {
            _updateDepth++;
        }

        public void EndUpdate()
        {
            if (_updateDepth > 0 && --_updateDepth == 0)
                Fill();
        }

        public void Clear()
        {
            Model = null;
        }

        /// <summary>Every node is shown expanded here.</summary>
        public void ExpandAll()
        {
        }

        /// <summary>The brush the column's renderer draws the cell's text with.</summary>
        public Brush GetCellBrush(TreeTableViewNode node, int columnIndex)
        {
            return _model.GetColumnRenderer(columnIndex).GetTextBrush(node, columnIndex);
        }

        /// <summary>
        /// Edits a cell as the user does: refused when the view is read-only or the column or node
        /// is not editable, or when the column's editor refuses the text. Returns whether the
        /// value went to the model node.
        /// </summary>
        public bool EditCell(TreeTableViewNode node, int columnIndex, string text)
        {
            if (ReadOnly || !_model.IsColumnEditable(columnIndex) || !node.ModelNode.IsEditable(columnIndex))
                return false;
            object value = _model.GetColumnEditor(columnIndex).Parse(node.ModelNode.GetValue(columnIndex), text);
            if (value == null)
                return false;
            node.ModelNode.SetValue(columnIndex, value);
            return true;
        }

        private void Model_Changed(object sender, TreeTableModelEventArgs e)
        {
            if (_updateDepth == 0)
                _list.Invalidate();
        }

        private void Fill()
        {
            if (_updateDepth > 0)
                return;
            _list.BeginUpdate();
            _list.Items.Clear();
            _list.Columns.Clear();
            _nodes.Clear();
            if (_model != null)
            {
                for (int i = 0; i < _model.ColumnCount; i++)
                    _list.Columns.Add(_model.GetColumnName(i), 140, _model.GetColumnAlignment(i));
                AddRows(_model.Sentinel, 0);
            }
            _list.EndUpdate();
        }

        private void AddRows(ITreeTableNode parent, int depth)
        {
            for (int i = 0; i < parent.ChildCount; i++)
            {
                ITreeTableNode child = parent.GetChild(i);
                _nodes.Add(new TreeTableViewNode(this, child, depth));
                ListViewItem item = new ListViewItem(string.Empty);
                for (int column = 1; column < _model.ColumnCount; column++)
                    item.SubItems.Add(string.Empty);
                _list.Items.Add(item);
                AddRows(child, depth + 1);
            }
        }

        private void List_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            e.DrawBackground();
            TreeTableViewNode node = _nodes[e.ItemIndex];
            Rectangle bounds = e.Bounds;
            if (e.ColumnIndex == 0)
                bounds = new Rectangle(bounds.X + node.Depth * Indent, bounds.Y, bounds.Width - node.Depth * Indent, bounds.Height);
            _model.GetColumnRenderer(e.ColumnIndex).DrawCell(e.Graphics, bounds, node, e.ColumnIndex, Font);
        }

        private void List_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hit = _list.HitTest(e.Location);
            if (!OpenEditOnDblClk || hit.Item == null || hit.SubItem == null)
                return;
            TreeTableViewNode node = _nodes[hit.Item.Index];
            int column = hit.Item.SubItems.IndexOf(hit.SubItem);
            if (ReadOnly || !_model.IsColumnEditable(column) || !node.ModelNode.IsEditable(column))
                return;
            object value = node.ModelNode.GetValue(column);
            FixedChoiceCellTreeTableViewCellData choice = value as FixedChoiceCellTreeTableViewCellData;
            if (choice != null)
            {
                ComboBox combo = new ComboBox();
                combo.DropDownStyle = ComboBoxStyle.DropDownList;
                foreach (object item in choice.Items)
                    combo.Items.Add(item.ToString());
                combo.SelectedIndex = choice.Selection;
                combo.SelectedIndexChanged += delegate { CloseEditBox(node, column, combo.Text); };
                _editBox = combo;
            }
            else
            {
                TextBox box = new TextBox();
                box.Text = value == null ? string.Empty : value.ToString();
                box.LostFocus += delegate { CloseEditBox(node, column, box.Text); };
                _editBox = box;
            }
            _editBox.Bounds = hit.SubItem.Bounds;
            _editBox.KeyDown += delegate(object s, KeyEventArgs k)
            {
                if (k.KeyCode == Keys.Enter)
                    CloseEditBox(node, column, _editBox.Text);
                else if (k.KeyCode == Keys.Escape)
                    CloseEditBox(null, column, null);
            };
            _list.Controls.Add(_editBox);
            _editBox.Focus();
        }

        private void CloseEditBox(TreeTableViewNode node, int column, string text)
        {
            Control box = _editBox;
            _editBox = null;
            if (box == null)
                return;
            _list.Controls.Remove(box);
            box.Dispose();
            if (node != null)
                EditCell(node, column, text);
        }
    }
}
