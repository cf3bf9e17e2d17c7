using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using UdPluginApi.Framework;

namespace ConfigurationConfig.Categories
{
    /// <summary>
    /// Edits the category tree: add a top-level or a child category, rename, delete. All changes
    /// run in one transaction that OK commits and Cancel rolls back.
    /// </summary>
    internal sealed class CategoryEditorForm : Form
    {
        private readonly IDbConnection connection;
        private readonly IDbTransaction transaction;
        private readonly ICategoryTree tree;
        private readonly TreeView treeView = new TreeView { Dock = DockStyle.Fill, LabelEdit = true, HideSelection = false };

        internal CategoryEditorForm(IUdDbConnectionFactory appDbFactory, Func<IDbTransaction, ICategoryTree> factory)
        {
            connection = appDbFactory.CreateConnection();
            transaction = connection.BeginTransaction();
            tree = factory(transaction);

            Text = ConfigurationConfig.Properties.Resources.CategoryUnassigned;
            Width = 400;
            Height = 500;
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35 };
            buttons.Controls.Add(CreateButton("+", (sender, e) => Add(false)));
            buttons.Controls.Add(CreateButton("+ +", (sender, e) => Add(true)));
            buttons.Controls.Add(CreateButton("-", (sender, e) => Delete()));
            Button ok = CreateButton("OK", (sender, e) => transaction.Commit());
            ok.DialogResult = DialogResult.OK;
            Button cancel = CreateButton("Cancel", null);
            cancel.DialogResult = DialogResult.Cancel;
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            Controls.Add(treeView);
            Controls.Add(buttons);
            CancelButton = cancel;
            treeView.AfterLabelEdit += OnAfterLabelEdit;
            LoadTree();
        }

        private static Button CreateButton(string text, EventHandler click)
        {
            Button button = new Button { Text = text, AutoSize = true };
            if (click != null) button.Click += click;
            return button;
        }

        private void LoadTree()
        {
            treeView.Nodes.Clear();
            AddNodes(treeView.Nodes, tree.LoadTree());
            treeView.ExpandAll();
        }

        private static void AddNodes(TreeNodeCollection target, IEnumerable<ITreeNode<int, string>> nodes)
        {
            foreach (ITreeNode<int, string> node in nodes)
            {
                TreeNode treeNode = target.Add(node.Item.Value);
                treeNode.Tag = node.Item.Key;
                AddNodes(treeNode.Nodes, node.Nodes);
            }
        }

        private void Add(bool child)
        {
            string name = ConfigurationConfig.Properties.Resources.CategoryUnassigned ?? string.Empty;
            if (child && treeView.SelectedNode != null) tree.AddChild((int)treeView.SelectedNode.Tag, name);
            else tree.AddRoot(name);
            LoadTree();
        }

        private void Delete()
        {
            if (treeView.SelectedNode == null) return;
            tree.Delete((int)treeView.SelectedNode.Tag, true);
            LoadTree();
        }

        private void OnAfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(e.Label)) tree.Update((int)e.Node.Tag, e.Label);
            else e.CancelEdit = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                transaction.Dispose();
                connection.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Picks one category of a loaded tree.
    /// </summary>
    internal sealed class CategorySelector : ISelectCategory<int, string>
    {
        private readonly Form form = new Form { Width = 350, Height = 450, StartPosition = FormStartPosition.CenterParent };
        private readonly TreeView treeView = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly Dictionary<int, TreeNode> nodesById = new Dictionary<int, TreeNode>();

        internal CategorySelector(IEnumerable<ITreeNode<int, string>> nodes)
        {
            Fill(treeView.Nodes, nodes);
            treeView.ExpandAll();
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35 };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttons.Controls.Add(ok);
            buttons.Controls.Add(cancel);
            form.Controls.Add(treeView);
            form.Controls.Add(buttons);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
        }

        private void Fill(TreeNodeCollection target, IEnumerable<ITreeNode<int, string>> nodes)
        {
            foreach (ITreeNode<int, string> node in nodes)
            {
                TreeNode treeNode = target.Add(node.Item.Value ?? ConfigurationConfig.Properties.Resources.CategoryUnassigned);
                treeNode.Tag = node.Item;
                nodesById[node.Item.Key] = treeNode;
                Fill(treeNode.Nodes, node.Nodes);
            }
        }

        /// <summary>
        /// Setting an id outside the tree throws ArgumentException.
        /// </summary>
        public int SelectedId
        {
            get => treeView.SelectedNode == null ? CategoryService.Unassigned : ((KeyValuePair<int, string>)treeView.SelectedNode.Tag).Key;
            set
            {
                if (!nodesById.TryGetValue(value, out TreeNode node)) throw new ArgumentException();
                treeView.SelectedNode = node;
            }
        }

        public string SelectedValue => treeView.SelectedNode == null ? null : ((KeyValuePair<int, string>)treeView.SelectedNode.Tag).Value;

        public DialogResult Show(IWin32Window owner)
        {
            return form.ShowDialog(owner);
        }

        public void Dispose()
        {
            form.Dispose();
        }
    }
}
