using System.Windows.Forms;
using ZalvaRel.Configuration;

internal sealed partial class DeviceConfigService
{
	/// <summary>
	/// The report entry of a tree node's context menu: the custom reports of the selected device
	/// type, shown as a menu at the cursor.
	/// </summary>
	private void ShowCustomReportsMenu(ContextMenuDescriptor menu)
	{
		var customReportProgram = mCustomReports?.LoadProgram(mSelectedEntityData.DevType);
		if (customReportProgram == null)
			return;
		var root = new ToolStripMenuItem(menu.ActionName);
		customReportProgram.SetupMenu(mPanelId, mCachedCommand.Value, root);
		var strip = new ContextMenuStrip();
		strip.Items.Add(root);
		strip.Show(Cursor.Position);
	}
}
