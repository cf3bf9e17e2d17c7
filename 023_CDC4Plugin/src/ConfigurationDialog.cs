using System.Windows.Forms;
using UdPluginApi.Framework;

/// <summary>
/// Asks for the panel's new identity before PanelDevice hands it on as command 11 (the panel identifier change and
/// the path key change): the new panel name, the path index, the encryption type and the key. Written from
/// PanelDevice's use; no form of it is in the tree.
/// </summary>
internal sealed class ConfigurationDialog : Form
{
	private readonly TextBox panelName = new TextBox();
	private readonly NumericUpDown hostAddress = new NumericUpDown();
	private readonly NumericUpDown hostPort = new NumericUpDown();
	private readonly TextBox panelFirmware = new TextBox();

	internal ConfigurationDialog(IUdContext context)
	{
		Text = "CDC4";
		FormBorderStyle = FormBorderStyle.FixedDialog;
		StartPosition = FormStartPosition.CenterParent;
		MinimizeBox = false;
		MaximizeBox = false;
		hostAddress.Maximum = int.MaxValue;
		hostPort.Maximum = int.MaxValue;
		var layout = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, AutoSize = true };
		AddRow(layout, "Panel name", panelName);
		AddRow(layout, "Host address", hostAddress);
		AddRow(layout, "Host port", hostPort);
		AddRow(layout, "Panel firmware", panelFirmware);
		var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
		var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
		layout.Controls.Add(ok);
		layout.Controls.Add(cancel);
		AcceptButton = ok;
		CancelButton = cancel;
		Controls.Add(layout);
		AutoSize = true;
		AutoSizeMode = AutoSizeMode.GrowAndShrink;
	}

	private static void AddRow(TableLayoutPanel layout, string caption, Control control)
	{
		layout.Controls.Add(new Label { Text = caption, AutoSize = true, Anchor = AnchorStyles.Left });
		layout.Controls.Add(control);
	}

	internal string GetPanelName()
	{
		return panelName.Text;
	}

	internal int GetAddressHostPanel()
	{
		return (int)hostAddress.Value;
	}

	internal int GetPortHostPanel()
	{
		return (int)hostPort.Value;
	}

	internal string GetPanelFirmware()
	{
		return panelFirmware.Text;
	}
}
