/*
 * Orders list items by the Id of the AlarmRecord stored in each item's Tag, ascending, returning
 * the Id difference.
 */
using System.Collections;
using System.Windows.Forms;

internal sealed class DeviceItemComparer : IComparer
{
    int IComparer.Compare(object x, object y)
    {
        AlarmRecord first = ((ListViewItem)x).Tag as AlarmRecord;
        AlarmRecord second = ((ListViewItem)y).Tag as AlarmRecord;
        return first.Id - second.Id;
    }
}
