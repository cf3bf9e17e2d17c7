using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed partial class DeviceEditor
{
    /// <summary>
    /// Orders the devices of the drop-down list by their index.
    /// </summary>
    private struct DeviceComparer : IComparer<UIDeviceData>
    {
        public int Compare(UIDeviceData x, UIDeviceData y) => x.Index.CompareTo(y.Index);
    }

    private sealed partial class EditorState
    {
        /// <summary>A check or a selection in the list counts as the user's choice.</summary>
        public void MarkSelectionMade(object sender, ItemCheckEventArgs e)
        {
            selectionMade = true;
        }

        public void MarkSelectionMade(object sender, EventArgs e)
        {
            selectionMade = true;
        }

        /// <summary>True for the device of the stored index.</summary>
        public bool IsSelectedDevice(UIDeviceData device)
        {
            return device.Index == selectedId;
        }
    }
}
