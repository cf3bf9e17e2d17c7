/*
 * Enumerates every item in a PropertyGrid's item tree in depth-first pre-order, starting from the
 * root reached by climbing up from the selected item. The walk is lazy and runs while the caller
 * iterates.
 */
using System.Collections.Generic;
using System.Windows.Forms;

internal static class GridItemExtensions
{
    internal static IEnumerable<GridItem> SelectedItemTree(this PropertyGrid grid)
    {
        // A null grid or no selection yields an empty sequence instead of throwing.
        if (grid == null)
        {
            yield break;
        }
        GridItem item = grid.SelectedGridItem;
        if (item == null)
        {
            yield break;
        }
        while (item.Parent != null)
        {
            item = item.Parent;
        }
        foreach (GridItem descendant in item.DescendantItems())
        {
            yield return descendant;
        }
    }

    private static IEnumerable<GridItem> DescendantItems(this GridItem root)
    {
        if (root == null)
        {
            yield break;
        }
        yield return root;
        foreach (GridItem child in root.GridItems)
        {
            foreach (GridItem descendant in child.DescendantItems())
            {
                yield return descendant;
            }
        }
    }
}
