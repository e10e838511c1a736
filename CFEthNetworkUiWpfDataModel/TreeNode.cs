using System;
using System.Collections.Generic;

namespace CFEthNetworkUiWpfDataModel
{
    /// <summary>
    /// A node of a tree of values; a node without parent is a root at TreeLevel 0.
    /// </summary>
    public class TreeNode<T>
    {
        private TreeNode<T> mParent;

        public TreeNode(T aValue)
        {
            Value = aValue;
            Children = new List<TreeNode<T>>();
        }

        public T Value { get; private set; }

        public List<TreeNode<T>> Children { get; private set; }

        public int TreeLevel
        {
            get { return mParent == null ? 0 : mParent.TreeLevel + 1; }
        }

        public void AddChild(TreeNode<T> aChild)
        {
            aChild.mParent = this;
            Children.Add(aChild);
        }

        /// <summary>
        /// Calls aAction on this node, then on each child's subtree in order (depth first).
        /// </summary>
        public void Traverse(Action<TreeNode<T>> aAction)
        {
            aAction(this);
            foreach (TreeNode<T> lChild in Children)
            {
                lChild.Traverse(aAction);
            }
        }
    }
}
