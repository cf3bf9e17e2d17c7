using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using IXRIREL.Utilities;

// The methods the command dialogs call but their files don't hold (written from their callers).

internal sealed partial class OperationDialog
{
    /// <summary>
    /// The panel's drop-in sensor readings (WirelessSensorData, or a reading of its own) become the
    /// list's rows, numbered from 1.
    /// </summary>
    private void UpdateItems(object[] items)
    {
        data.Clear();
        if (items != null)
        {
            for (int i = 0; i < items.Length; i++)
            {
                WirelessSensorInfo info = items[i] as WirelessSensorInfo ?? new WirelessSensorInfo(i + 1, items[i] as WirelessSensorData);
                data.Add(info);
            }
        }
        lvDropInSensors.VirtualListSize = data.Count;
        lvDropInSensors.Invalidate();
    }

    private void ShowItem(WirelessSensorInfo item)
    {
        lvDropInSensors.Invalidate();
    }

    /// <summary>
    /// A non-zero state means the panel is busy with the sensors: the reset button waits.
    /// </summary>
    private void ApplyOperationState(int state)
    {
        buttonReset.Enabled = state == 0;
    }

    /// <summary>
    /// The availability column: the spinner while a sensor has no reading yet, else its text.
    /// </summary>
    private void PaintAvailabilityIndicator(DrawListViewSubItemEventArgs args)
    {
        if (string.IsNullOrEmpty(args.SubItem.Text) && spinnerImage != null)
        {
            args.Graphics.DrawImage(spinnerImage, args.Bounds.Location);
        }
        else
        {
            TextRenderer.DrawText(args.Graphics, args.SubItem.Text, lvDropInSensors.Font, args.Bounds, lvDropInSensors.ForeColor, TextFormatFlags.Left);
        }
    }
}

internal static class UtilityHelpers
{
    /// <summary>
    /// A sensor's estimated battery life, or empty when the panel gives none.
    /// </summary>
    internal static string GetEstimatedLifeString(int estimateLife)
    {
        return estimateLife <= 0 ? string.Empty : estimateLife.ToString();
    }
}

internal sealed partial class OperationDialog2
{
    /// <summary>
    /// The transfer is running (set) or done: the buttons wait while it runs.
    /// </summary>
    private void ApplyEnabled(bool set)
    {
        okButton.Enabled = !set;
        previewButton.Enabled = !set;
        udBox.Enabled = !set;
    }

    /// <summary>
    /// A non-zero state means the panel is busy: the buttons wait.
    /// </summary>
    private void ApplyOperationState(int code)
    {
        ApplyEnabled(code != 0);
    }
}

internal sealed partial class OperationProgressForm
{
    /// <summary>
    /// Orders the walk-test rows by their text.
    /// </summary>
    private sealed class ItemComparer : IComparer<ListViewItem>, System.Collections.IComparer
    {
        public int Compare(ListViewItem x, ListViewItem y)
        {
            return string.Compare(x?.Text, y?.Text, System.StringComparison.CurrentCulture);
        }

        int System.Collections.IComparer.Compare(object x, object y)
        {
            return Compare(x as ListViewItem, y as ListViewItem);
        }
    }
}

internal sealed partial class CommandRouter
{
    private sealed partial class DispatchContext
    {
        /// <summary>
        /// Shows the command's dialog over the command &amp; control view.
        /// </summary>
        internal void LaunchView()
        {
            Handler.ShowOwnerDialog(View);
        }
    }
}

namespace IXRIREL.CommandControl.Views
{
    public partial class AsyncControlUserEditView
    {
        private sealed partial class ViewUpdateContext
        {
            /// <summary>
            /// The buttons wait while the panel is busy (any state but None).
            /// </summary>
            internal void UpdateView()
            {
                view.btnSelect.Enabled = operationState == IDeviceStatusSource.None;
            }
        }

        private sealed partial class ButtonClickContext
        {
            internal void Show()
            {
                owner.Show(window);
            }
        }
    }
}
