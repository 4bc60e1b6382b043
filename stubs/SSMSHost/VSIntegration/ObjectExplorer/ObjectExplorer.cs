// Stand-ins for SSMS's Object Explorer types (Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer):
// the service that owns the explorer's tree, a node's information, and the node menus a package adds to.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.SqlServer.Management.Common;

namespace Microsoft.SqlServer.Management.UI.VSIntegration.ObjectExplorer
{
    /// <summary>A node of the explorer: its path (e.g. Server[@Name='S']/Database[@Name='D']), its connection and its services.</summary>
    public interface INodeInformation : IServiceProvider
    {
        string Context { get; }
        SqlOlapConnectionInfoBase Connection { get; }
    }

    /// <summary>The explorer service: the selected nodes of its tree.</summary>
    public interface IObjectExplorerService
    {
        void GetSelectedNodes(out int arraySize, out INodeInformation[] nodes);
    }

    /// <summary>Keeps its tree in the field objectExplorerTree; each tree node's Tag holds its INodeInformation.</summary>
    public class ObjectExplorerService : IObjectExplorerService
    {
        private TreeView objectExplorerTree;

        public ObjectExplorerService(TreeView Tree)
        {
            objectExplorerTree = Tree;
        }

        public void GetSelectedNodes(out int arraySize, out INodeInformation[] nodes)
        {
            TreeNode selected = objectExplorerTree.SelectedNode;
            nodes = selected?.Tag is INodeInformation node ? new[] { node } : new INodeInformation[0];
            arraySize = nodes.Length;
        }
    }

    /// <summary>The service a node gives for its context menu.</summary>
    public interface IMenuHandler
    {
    }

    /// <summary>A node's context menu: the items added to it, each told the node it belongs to.</summary>
    public class HierarchyObject : IMenuHandler
    {
        private readonly INodeInformation _node;
        private readonly Dictionary<string, object> _children = new Dictionary<string, object>();

        public HierarchyObject(INodeInformation Node)
        {
            _node = Node;
        }

        public void AddChild(string Key, object Child)
        {
            if (Child is ToolsMenuItemBase item)
            {
                item.Parent = _node;
            }
            _children[Key] = Child;
        }
    }

    /// <summary>An item of a node's context menu.</summary>
    public abstract class ToolsMenuItemBase
    {
        /// <summary>The node whose menu holds the item.</summary>
        public INodeInformation Parent { get; set; }

        protected abstract void Invoke();

        public abstract object Clone();
    }

    /// <summary>A menu item that shows itself as WinForms items.</summary>
    public interface IWinformsMenuHandler
    {
        ToolStripItem[] GetMenuItems();
    }
}
