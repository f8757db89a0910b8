// Stand-in for the node controls of the TreeViewAdv library (Aga.Controls.Tree): each shows, in its
// column, the node's property named by DataPropertyName; TreeViewAdv draws and edits them.
using System.Collections.Generic;

namespace Aga.Controls.Tree.NodeControls
{
    public abstract class NodeControl
    {
        public string DataPropertyName { get; set; }
        public bool EditEnabled { get; set; }
        public bool IncrementalSearchEnabled { get; set; }
        public int LeftMargin { get; set; }
        public TreeColumn ParentColumn { get; set; }

        internal object GetValue(object node)
        {
            return node.GetType().GetProperty(DataPropertyName).GetValue(node, null);
        }

        internal void SetValue(object node, object value)
        {
            node.GetType().GetProperty(DataPropertyName).SetValue(node, value, null);
        }
    }

    public class NodeTextBox : NodeControl
    {
    }

    public class NodeIcon : NodeControl
    {
        public ImageScaleMode ScaleMode { get; set; }
    }

    public class NodeCheckBox : NodeControl
    {
    }

    /// <summary>
    /// Shows the value as text; a click on it (with EditOnClick) lets the user pick one of
    /// DropDownItems.
    /// </summary>
    public class NodeComboBox : NodeControl
    {
        private readonly List<object> _dropDownItems = new List<object>();

        public List<object> DropDownItems
        {
            get { return _dropDownItems; }
        }

        public bool EditOnClick { get; set; }
    }
}
