// Stand-in for the TreeViewAdv control (Aga.Controls.Tree), which no registry serves here: a tree
// with columns, drawn by itself. Each node shows, under the column headers, the values of its node
// controls; a click on a check box flips it, a click on an editable NodeComboBox opens a list of
// its DropDownItems, and a click on the box before a folder collapses or expands it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree.NodeControls;

namespace Aga.Controls.Tree
{
    public class TreeViewAdv : UserControl
    {
        private const int HeaderHeight = 20;
        private const int RowHeight = 18;
        private const int Indent = 16;

        private readonly List<TreeColumn> _columns = new List<TreeColumn>();
        private readonly List<NodeControl> _nodeControls = new List<NodeControl>();
        private readonly List<Row> _rows = new List<Row>();
        private readonly HashSet<object> _collapsed = new HashSet<object>();
        private readonly ComboBox _editor = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Visible = false };
        private ITreeModel _model;
        private NodeComboBox _editedControl;
        private object _editedNode;

        public TreeViewAdv()
        {
            AutoScroll = true;
            DoubleBuffered = true;
            _editor.SelectedIndexChanged += EditorSelectedIndexChanged;
            Controls.Add(_editor);
        }

        public List<TreeColumn> Columns
        {
            get { return _columns; }
        }

        public List<NodeControl> NodeControls
        {
            get { return _nodeControls; }
        }

        public bool UseColumns { get; set; }
        public bool FullRowSelect { get; set; }
        public Color LineColor { get; set; }
        public Color DragDropMarkColor { get; set; }
        public object DefaultToolTipProvider { get; set; }
        public object SelectedNode { get; set; }

        /// <summary>
        /// Setting it shows the model's tree, from the children of the empty path down.
        /// </summary>
        public ITreeModel Model
        {
            get { return _model; }
            set
            {
                if (_model != null)
                {
                    _model.StructureChanged -= ModelStructureChanged;
                }
                _model = value;
                if (_model != null)
                {
                    _model.StructureChanged += ModelStructureChanged;
                }
                Reload();
            }
        }

        private void ModelStructureChanged(object sender, TreePathEventArgs e)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(Reload));
                return;
            }
            Reload();
        }

        /// <summary>
        /// Reads the visible rows again; folders the user collapsed stay collapsed, the rest expanded.
        /// </summary>
        private void Reload()
        {
            _rows.Clear();
            if (_model != null)
            {
                AddRows(TreePath.Empty, 0);
            }
            int width = 0;
            foreach (TreeColumn column in _columns)
            {
                width += column.Width;
            }
            AutoScrollMinSize = new Size(width, HeaderHeight + _rows.Count * RowHeight);
            Invalidate();
        }

        private void AddRows(TreePath parent, int depth)
        {
            foreach (object node in _model.GetChildren(parent))
            {
                var path = new TreePath(node);
                bool leaf = _model.IsLeaf(path);
                _rows.Add(new Row { Node = node, Depth = depth, Leaf = leaf });
                // A leaf is never asked for its children.
                if (!leaf && !_collapsed.Contains(node))
                {
                    AddRows(path, depth + 1);
                }
            }
        }

        private Rectangle ExpanderBounds(int index)
        {
            return new Rectangle(_rows[index].Depth * Indent + 3, HeaderHeight + index * RowHeight + 4, 9, 9);
        }

        /// <summary>
        /// Where each node control of row index stands, in the order they are drawn.
        /// </summary>
        private List<KeyValuePair<NodeControl, Rectangle>> Cells(int index)
        {
            var cells = new List<KeyValuePair<NodeControl, Rectangle>>();
            int x = 0;
            foreach (TreeColumn column in _columns)
            {
                int left = x + (column == _columns[0] ? (_rows[index].Depth + 1) * Indent : 0);
                foreach (NodeControl control in _nodeControls)
                {
                    if (control.ParentColumn != column)
                    {
                        continue;
                    }
                    left += control.LeftMargin;
                    int width = control is NodeCheckBox ? 13 : control is NodeIcon ? 16 : x + column.Width - left;
                    cells.Add(new KeyValuePair<NodeControl, Rectangle>(control, new Rectangle(left, HeaderHeight + index * RowHeight, width, RowHeight)));
                    left += width + 2;
                }
                x += column.Width;
            }
            return cells;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            int x = 0;
            foreach (TreeColumn column in _columns)
            {
                var header = new Rectangle(x, 0, column.Width, HeaderHeight);
                ControlPaint.DrawButton(g, header, ButtonState.Normal);
                TextRenderer.DrawText(g, column.Header, Font, header, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                x += column.Width;
            }
            for (int i = 0; i < _rows.Count; i++)
            {
                Row row = _rows[i];
                if (row.Node == SelectedNode)
                {
                    g.FillRectangle(SystemBrushes.ControlLight, 0, HeaderHeight + i * RowHeight, x, RowHeight);
                }
                if (!row.Leaf)
                {
                    Rectangle box = ExpanderBounds(i);
                    using (var pen = new Pen(LineColor))
                    {
                        g.DrawRectangle(pen, box);
                        g.DrawLine(pen, box.Left + 2, box.Top + 4, box.Right - 2, box.Top + 4);
                        if (_collapsed.Contains(row.Node))
                        {
                            g.DrawLine(pen, box.Left + 4, box.Top + 2, box.Left + 4, box.Bottom - 2);
                        }
                    }
                }
                foreach (KeyValuePair<NodeControl, Rectangle> cell in Cells(i))
                {
                    object value = cell.Key.GetValue(row.Node);
                    Rectangle bounds = cell.Value;
                    if (cell.Key is NodeCheckBox)
                    {
                        ControlPaint.DrawCheckBox(g, bounds.X, bounds.Y + 2, 13, 13, (bool)value ? ButtonState.Checked : ButtonState.Normal);
                    }
                    else if (cell.Key is NodeIcon)
                    {
                        if (value is Image)
                        {
                            g.DrawImageUnscaledAndClipped((Image)value, new Rectangle(bounds.X, bounds.Y + 1, 16, 16));
                        }
                    }
                    else
                    {
                        TextRenderer.DrawText(g, Convert.ToString(value), Font, bounds, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                    }
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            CloseEditor();
            var point = new Point(e.X - AutoScrollPosition.X, e.Y - AutoScrollPosition.Y);
            int index = (point.Y - HeaderHeight) / RowHeight;
            if (point.Y < HeaderHeight || index >= _rows.Count)
            {
                return;
            }
            object node = _rows[index].Node;
            SelectedNode = node;
            if (!_rows[index].Leaf && ExpanderBounds(index).Contains(point))
            {
                if (!_collapsed.Remove(node))
                {
                    _collapsed.Add(node);
                }
                Reload();
                return;
            }
            foreach (KeyValuePair<NodeControl, Rectangle> cell in Cells(index))
            {
                if (!cell.Value.Contains(point) || !cell.Key.EditEnabled)
                {
                    continue;
                }
                if (cell.Key is NodeCheckBox)
                {
                    cell.Key.SetValue(node, !(bool)cell.Key.GetValue(node));
                }
                var combo = cell.Key as NodeComboBox;
                if (combo != null && combo.EditOnClick)
                {
                    OpenEditor(combo, node, cell.Value);
                }
            }
            Invalidate();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            CloseEditor();
        }

        private void OpenEditor(NodeComboBox control, object node, Rectangle bounds)
        {
            _editor.Items.Clear();
            _editor.Items.AddRange(control.DropDownItems.ToArray());
            _editor.SelectedItem = control.GetValue(node);
            bounds.Offset(AutoScrollPosition);
            _editor.Bounds = bounds;
            _editedControl = control;
            _editedNode = node;
            _editor.Visible = true;
            _editor.Focus();
        }

        private void CloseEditor()
        {
            _editedNode = null;
            _editor.Visible = false;
        }

        /// <summary>
        /// The user picked an item: it becomes the node's value.
        /// </summary>
        private void EditorSelectedIndexChanged(object sender, EventArgs e)
        {
            if (_editedNode == null || _editor.SelectedItem == null)
            {
                return;
            }
            _editedControl.SetValue(_editedNode, _editor.SelectedItem);
            CloseEditor();
            Invalidate();
        }

        private class Row
        {
            public object Node;
            public int Depth;
            public bool Leaf;
        }
    }
}
