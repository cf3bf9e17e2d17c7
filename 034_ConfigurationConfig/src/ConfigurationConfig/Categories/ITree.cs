using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ConfigurationConfig.Categories
{
    /// <summary>
    /// A stored tree of items with values.
    /// </summary>
    public interface ITree<K, V>
    {
        ITreeNode<K, V>[] LoadTree();

        V LoadItem(K item);

        K AddRoot(V value);

        K AddChild(K parent, V value);

        bool Update(K item, V value);

        bool Delete(K item, bool recursive);

        bool Contains(K a, K b);
    }

    /// <summary>
    /// A node of a loaded tree.
    /// </summary>
    public interface ITreeNode<K, V>
    {
        KeyValuePair<K, V> Item { get; }

        ITreeNode<K, V> Parent { get; }

        IEnumerable<ITreeNode<K, V>> Nodes { get; }
    }

    /// <summary>
    /// A picker of one item of a tree.
    /// </summary>
    public interface ISelectCategory<K, V> : IDisposable
    {
        K SelectedId { get; set; }

        V SelectedValue { get; }

        DialogResult Show(IWin32Window owner);
    }
}
