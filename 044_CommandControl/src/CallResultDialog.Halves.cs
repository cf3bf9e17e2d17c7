using System.Windows.Forms;
using IXRIREL.Utilities;

/// <summary>
/// The methods of CallResultDialog's closure classes that the dialog calls but the file doesn't
/// hold (written from their callers): the call state is shown as the message and its picture (none
/// yet, in progress, or the result), the close button follows the enable flag.
/// </summary>
internal sealed partial class CallResultDialog
{
    private sealed partial class ResultState
    {
        internal void ApplyResult()
        {
            Owner.ApplyState(true, CallState);
            Owner.statusPictureBox.Image = IsOk ? Owner.secondStateImage : Owner.thirdStateImage;
        }
    }

    private sealed partial class ParentWindowContext
    {
        internal void ShowWithParent()
        {
            Owner.Show(Parent);
        }
    }

    private sealed partial class StateUpdateContext
    {
        internal void Apply()
        {
            Owner.closeButton.Enabled = Enable || State == TestCallState.NONE;
        }
    }

    private sealed partial class CallStateContext
    {
        internal void Apply()
        {
            Owner.messageLabel.Text = State == TestCallState.NONE ? string.Empty : State.ToString();
            Owner.statusPictureBox.Image = State == TestCallState.NONE ? null : Owner.firstStateImage;
        }
    }
}
