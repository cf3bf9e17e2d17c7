// The rest of OperationDialog's closures, written from the dialog's calls: each runs on the dialog's UI
// thread (UiExtensions.InvokeSafely).
using System.Windows.Forms;

internal sealed partial class OperationDialog
{
    private sealed partial class ShowDialogClosure
    {
        internal void Run()
        {
            Result = Owner.ShowDialog(ParentWindow) == DialogResult.OK;
        }
    }

    /// <summary>
    /// Selects the asset at the index the control sends; an index outside the list clears the
    /// selection.
    /// </summary>
    private sealed partial class SelectionClosure
    {
        internal void Run()
        {
            Owner.assetsCombo.SelectedIndex = Index >= 0 && Index < Owner.assetsCombo.Items.Count ? Index : -1;
            Owner.ChangedAssetSelection(true);
        }
    }

    /// <summary>
    /// The accept and ignore buttons act on the selected asset, so they are enabled only while one
    /// is selected and the dialog takes input.
    /// </summary>
    private sealed partial class BusyClosure
    {
        internal void Run()
        {
            bool enabled = Busy && Owner.assetsCombo.SelectedIndex >= 0;
            Owner.acceptButton.Enabled = enabled;
            Owner.ignoreButton.Enabled = enabled;
        }
    }
}
