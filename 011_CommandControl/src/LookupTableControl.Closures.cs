using System.Collections.Generic;
using System.Windows.Forms;
using EvteTix.Utilities;

/// <summary>
/// The rest of the lookup table window's closures: what each one does on the UI thread.
/// </summary>
partial class LookupTableControl
{
    private sealed partial class ChangeClosure
    {
        /// <summary>
        /// Selects the model whose key is the value.
        /// </summary>
        public void Apply()
        {
            for (int i = 0; i < owner.modelComboBox.Items.Count; i++)
            {
                if (((Wrapper<KeyValuePair<short, string>>)owner.modelComboBox.Items[i]).Item.Key == value)
                {
                    owner.modelComboBox.SelectedIndex = i;
                    return;
                }
            }
        }
    }

    private sealed partial class WindowClosure
    {
        public void Apply()
        {
            if (!owner.Visible)
                owner.Show(ownerWindow);
        }
    }

    private sealed partial class ToggleClosure
    {
        public void Apply()
        {
            owner.programButton.Enabled = enabled;
            owner.maintenanceButton.Enabled = enabled;
        }
    }
}
