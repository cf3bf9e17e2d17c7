// Written from its callers (the operation, device selection and sensor list dialogs, which make one for
// themselves and keep it): the dialog an operation's view is shown in. IXRIREL's dialogs (044) hold the
// same as ItemProvider.
using System.Windows.Forms;

internal sealed class OperationPresenter
{
    internal OperationPresenter(Control owner)
    {
        Owner = owner;
    }

    internal Control Owner { get; }
}
