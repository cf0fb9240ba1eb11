using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonCustomControlLib
{
    /// <summary>
    /// Panel around an event-type tree that sizes the tree to its nodes, so the panel scrolls
    /// instead of the tree.
    /// </summary>
    public class CustomScrollTree : Panel
    {
        public EventTreeView treeView;

        public CustomScrollTree()
        {
            AutoScroll = true;
            treeView = new EventTreeView();
            treeView.Location = new Point(0, 0);
            treeView.Scrollable = false;
            Controls.Add(treeView);
        }

        /// <summary>
        /// Makes the tree as tall as its visible nodes and at least as wide as the panel.
        /// </summary>
        public void ChangeTreeSize()
        {
            int nRows = 0;
            foreach (TreeNode node in treeView.Nodes)
                nRows += CountVisible(node);
            treeView.Size = new Size(Math.Max(ClientSize.Width, treeView.GetTreeWidth()), Math.Max(ClientSize.Height, (nRows + 1) * treeView.ItemHeight));
        }

        private static int CountVisible(TreeNode node)
        {
            int n = 1;
            if (node.IsExpanded)
                foreach (TreeNode child in node.Nodes)
                    n += CountVisible(child);
            return n;
        }
    }
}
