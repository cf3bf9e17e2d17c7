using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

namespace ZalvaRel
{
  /// <summary>
  /// Sorts list view items by the text of one column; choosing the same column again reverses
  /// the order. A column can have its own comparison.
  /// </summary>
  public sealed class ListViewItemComparer : IComparer
  {
    private readonly IUdFailureLog failureLog;
    private readonly Dictionary<int, Comparison<ListViewItem>> exceptions = new Dictionary<int, Comparison<ListViewItem>>();
    private int column;

    public ListViewItemComparer(IUdFailureLog failureLog)
    {
      this.failureLog = failureLog;
      SortOrder = SortOrder.Ascending;
    }

    public SortOrder SortOrder { get; private set; }

    public void SetColumn(int column)
    {
      if (column == this.column)
      {
        SortOrder = SortOrder == SortOrder.Ascending ? SortOrder.Descending : SortOrder.Ascending;
      }
      else
      {
        this.column = column;
        SortOrder = SortOrder.Ascending;
      }
    }

    /// <summary>
    /// Back to no sort column, with the list's sort arrow cleared; items then keep their order.
    /// </summary>
    public void Reset(ListView listView)
    {
      column = -1;
      SortOrder = SortOrder.Ascending;
      listView.SetSortIcon(-1, SortOrder.None);
    }

    public void AddException(int column, Comparison<ListViewItem> comparison)
    {
      exceptions[column] = comparison;
    }

    /// <summary>
    /// A failing comparison is logged and the two items count as equal.
    /// </summary>
    public int Compare(object x, object y)
    {
      if (column < 0)
        return 0;
      ListViewItem left = (ListViewItem)x;
      ListViewItem right = (ListViewItem)y;
      int result;
      try
      {
        Comparison<ListViewItem> comparison;
        result = exceptions.TryGetValue(column, out comparison)
          ? comparison(left, right)
          : string.Compare(Text(left), Text(right), StringComparison.CurrentCulture);
      }
      catch (Exception ex)
      {
        if (failureLog.LogOn)
          failureLog.Write(string.Format("ListViewItemComparer.Compare column {0}: {1}", column, ex));
        result = 0;
      }
      return SortOrder == SortOrder.Descending ? -result : result;
    }

    private string Text(ListViewItem item)
    {
      return column < item.SubItems.Count ? item.SubItems[column].Text : string.Empty;
    }
  }
}
