/*
 * Reads the Group objects stored in the Tag of the list's selected items, in selection order.
 */
using ConfigurationConfig.Models;
using System.Collections.Generic;
using System.Windows.Forms;
using ZalvaRel.Extensions;

/// <summary>
/// Manage <see cref="GroupPickerForm"/> instances.
/// </summary>
internal sealed partial class GroupPickerForm : Form
{
    /// <summary>
    /// Returns the <see cref="Group"/> attached to each of the selected items in <see cref="_List"/>.
    /// </summary>
    private IEnumerable<Group> GetSelectedGroups()
    {
        foreach (ListViewItem item in _List.SelectedItems)
        {
            // An item whose Tag is not a Group yields null rather than throwing.
            yield return item.Tag as Group;
        }
    }
}
