// The rest of OperationProgressForm, written from its calls: a command row's text, the operation's
// result, the dialog shown, and the navigate and camera types its rows name.
using System.Collections.Generic;
using System.Windows.Forms;

internal sealed partial class OperationProgressForm
{
  /// <summary>
  /// A camera's navigate commands (a row whose outer index is 0).
  /// </summary>
  private enum PtzNavigateType { None = 0, GoHome, SetHome, NoPan, NoTilt, NoPanTilt }

  /// <summary>
  /// A camera's types (the outer index of the other rows).
  /// </summary>
  private enum CameraType { None = 0, PanTiltZooom, Preset, Relative }

  /// <summary>
  /// Shows the text and detail of the row keyed by (innerIndex, outerIndex), adding it when new.
  /// </summary>
  private void ShowItemText(int innerIndex, int outerIndex, string text, string detail)
  {
    lock (commandMap)
    {
      var key = new KeyValuePair<int, int>(innerIndex, outerIndex);
      ListViewItem item;
      if (!commandMap.TryGetValue(key, out item))
      {
        item = new ListViewItem(string.Empty);
        item.SubItems.Add(string.Empty);
        item.SubItems.Add(string.Empty);
        item.SubItems.Add(string.Empty);
        commandListView.Items.Add(item);
        commandMap.Add(key, item);
      }

      item.SubItems[0].Text = text;
      item.SubItems[3].Text = detail;
    }
  }

  /// <summary>
  /// The operation's result: 0 when it has ended (it can be confirmed and the next one started),
  /// any other value while it runs (it can be aborted).
  /// </summary>
  private void ShowResult(int result)
  {
    button_Abort.Enabled = result != 0;
    okButton.Enabled = result == 0;
    button_Next.Enabled = result == 0;
  }

  private bool ShowConfirmation(IWin32Window owner)
  {
    return ShowDialog(owner) == DialogResult.OK;
  }
}
