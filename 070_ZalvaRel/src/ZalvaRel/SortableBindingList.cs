using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZalvaRel
{
  /// <summary>
  /// A binding list a grid can sort by clicking a column header: items are ordered by the
  /// column's property value.
  /// </summary>
  public class SortableBindingList<T> : BindingList<T>
  {
    private bool isSorted;
    private ListSortDirection sortDirection;
    private PropertyDescriptor sortProperty;

    protected override bool SupportsSortingCore => true;

    protected override bool IsSortedCore => isSorted;

    protected override ListSortDirection SortDirectionCore => sortDirection;

    protected override PropertyDescriptor SortPropertyCore => sortProperty;

    protected override void ApplySortCore(PropertyDescriptor property, ListSortDirection direction)
    {
      var items = (List<T>)Items;
      Comparison<T> comparison = (x, y) => Comparer.Default.Compare(property.GetValue(x), property.GetValue(y));
      items.Sort(direction == ListSortDirection.Ascending ? comparison : (x, y) => comparison(y, x));
      sortProperty = property;
      sortDirection = direction;
      isSorted = true;
      OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
    }

    protected override void RemoveSortCore()
    {
      isSorted = false;
      sortProperty = null;
    }
  }
}
