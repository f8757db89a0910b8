// Stand-in for the model side of the TreeViewAdv library (Aga.Controls.Tree), which no registry
// serves here: written from how the program uses it.
using System;
using System.Collections;
using System.Windows.Forms;

namespace Aga.Controls.Tree
{
    public interface ITreeModel
    {
        IEnumerable GetChildren(TreePath treePath);
        bool IsLeaf(TreePath treePath);
        event EventHandler<TreeModelEventArgs> NodesChanged;
        event EventHandler<TreeModelEventArgs> NodesInserted;
        event EventHandler<TreeModelEventArgs> NodesRemoved;
        event EventHandler<TreePathEventArgs> StructureChanged;
    }

    /// <summary>
    /// A path to a node of the model; the empty path stands for the top level.
    /// </summary>
    public class TreePath
    {
        public static readonly TreePath Empty = new TreePath(null);

        private readonly object _lastNode;

        public TreePath(object node)
        {
            _lastNode = node;
        }

        public object LastNode
        {
            get { return _lastNode; }
        }

        public bool IsEmpty()
        {
            return _lastNode == null;
        }
    }

    public class TreeModelEventArgs : EventArgs
    {
    }

    public class TreePathEventArgs : EventArgs
    {
        public TreePathEventArgs(TreePath path)
        {
            Path = path;
        }

        public TreePath Path { get; private set; }
    }

    public enum ImageScaleMode
    {
        Clip
    }

    public class TreeColumn
    {
        public string Header { get; set; }
        public SortOrder SortOrder { get; set; }
        public string TooltipText { get; set; }
        public int Width { get; set; }
    }
}
