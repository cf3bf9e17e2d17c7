// The method halves of the control views' nested update classes (their field halves are in the
// views' files) and the test-call texts the device operation dialog composes, written from their
// uses there.
using System;
using System.Collections.Generic;

internal sealed partial class CommandListView
{
    private sealed partial class VisibilityState
    {
        /// <summary>
        /// OK is offered while the actions are shown and an area is selected; Clear all while they
        /// are shown.
        /// </summary>
        internal void Apply()
        {
            form.btnOk.Enabled = visible && form.areasCombo.SelectedIndex >= 0;
            form.btnClearAll.Enabled = visible;
        }
    }

    private sealed partial class CodeUpdate
    {
        /// <summary>
        /// Selects the area whose id is the code (none when no area has it).
        /// </summary>
        internal void Apply()
        {
            int found = -1;
            for (int i = 0; i < form.areasCombo.Items.Count; i++)
            {
                if (((BraleNix.Utilities.Wrapper<KeyValuePair<short, string>>)form.areasCombo.Items[i]).Item.Key == code)
                {
                    found = i;
                    break;
                }
            }
            form.areasCombo.SelectedIndex = found;
        }
    }
}

internal sealed partial class EventLogView
{
    private sealed partial class SelectableItem
    {
        internal short GetId()
        {
            return id;
        }
    }

    private sealed partial class ItemsUpdate
    {
        /// <summary>
        /// Fills the list from the host's items: pairs of id (short) and name.
        /// </summary>
        internal void Apply()
        {
            form.itemList.Items.Clear();
            for (int i = 0; i + 1 < items.Length; i += 2)
            {
                form.itemList.Items.Add(new SelectableItem(Convert.ToInt16(items[i]), Convert.ToString(items[i + 1])));
            }
            form.okButton.Enabled = form.itemList.Items.Count > 0;
        }
    }

    private sealed partial class IndexUpdate
    {
        /// <summary>
        /// Checks the item with this id.
        /// </summary>
        internal void Apply()
        {
            int i = form.ItemIndexById((short)index);
            if (i >= 0)
            {
                form.itemList.SetItemChecked(i, true);
            }
        }
    }

    private sealed partial class KeyUpdate
    {
        /// <summary>
        /// Selects the item with this id.
        /// </summary>
        internal void Apply()
        {
            form.itemList.SelectedIndex = form.ItemIndexById(key);
        }
    }
}

/// <summary>
/// What the panel reports about the test call it is waiting to make (the code of a StandBy state).
/// </summary>
internal enum TestInitCodes { None }

/// <summary>
/// The text of a test call that waits (StandBy): the panel's title and body above the footer.
/// </summary>
internal static class TestInitMessage
{
    internal static void Compose(ref string footer, TestInitCodes code, string title, string body)
    {
        footer = string.Join(Environment.NewLine, new[] { title, body, footer });
    }
}
