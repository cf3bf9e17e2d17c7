using System.Collections.Generic;
using System.Windows.Forms;
using Classic.Utilities;

namespace Classic.CommandControl
{
	partial class CommandControl
	{
		/// <summary>
		/// The device and list-mode selectors of the live-log tool strip, the location check list
		/// hosted on it, and the location range of the separated mode.
		/// </summary>
		private sealed partial class CheckListHost
		{
			private ToolStripControlHost checkListItem;
			private bool locationsAvailable;
			private int? min;
			private int? max;

			private void AddHostedControl(Control control)
			{
				this.checkListItem = new ToolStripControlHost(control);
				this.checkListItem.Visible = false;
				this.toolStrip.Items.Add(this.checkListItem);
			}

			private ToolStripComboBox DeviceCombo
			{
				get { return (ToolStripComboBox)this.toolStrip.Items["eventSourceComboBox"]; }
			}

			private ToolStripComboBox ModeCombo
			{
				get { return (ToolStripComboBox)this.toolStrip.Items["eventTypeToolStripComboBox"]; }
			}

			public void SetDeviceItems(List<DeviceMenuItem> items)
			{
				this.DeviceCombo.Items.Clear();
				this.DeviceCombo.Items.AddRange(items.ToArray());
			}

			public void SetModeItems(ModeMenuItem[] items)
			{
				this.ModeCombo.Items.Clear();
				this.ModeCombo.Items.AddRange(items);
				if (items.Length > 0)
					this.ModeCombo.SelectedIndex = 0;
			}

			public ListMode GetMode()
			{
				ModeMenuItem item = this.ModeCombo.SelectedItem as ModeMenuItem;
				return item == null ? ListMode.None : item.GetMode();
			}

			public void SetMin(int? value)
			{
				this.min = value;
			}

			public void SetMax(int? value)
			{
				this.max = value;
			}

			public int? GetMin()
			{
				return this.min;
			}

			public int? GetMax()
			{
				return this.max;
			}

			public void SetFilterEnabled(bool enabled)
			{
				this.ModeCombo.Enabled = enabled;
				this.checkListItem.Enabled = enabled;
			}

			/// <summary>
			/// The check list shows only while the device has locations.
			/// </summary>
			public void SetCheckListVisible(bool visible)
			{
				this.checkListItem.Visible = visible && this.locationsAvailable;
			}

			public void SetLocationsAvailable(bool available)
			{
				this.locationsAvailable = available;
				if (!available)
					this.checkListItem.Visible = false;
			}

			public ToolStripCheckList GetCheckList()
			{
				return this.checkList;
			}

			public LocationItemData[] GetCheckedItems()
			{
				return this.checkList.GetSelectedItems;
			}
		}
	}

	/// <summary>
	/// An entry of the device selector: the device id and its name.
	/// </summary>
	internal sealed class DeviceMenuItem
	{
		private readonly int id;
		private readonly string name;

		public DeviceMenuItem(int id, string name)
		{
			this.id = id;
			this.name = name;
		}

		public int GetDeviceId()
		{
			return id;
		}

		public override string ToString()
		{
			return name;
		}
	}

	/// <summary>
	/// Asks before the live log is started.
	/// </summary>
	internal sealed class RunLiveLogDialog : Form
	{
		public RunLiveLogDialog()
		{
			var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Right };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Right };
			this.Text = Classic.Config.CultureResources.GetString("RunLiveLog");
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.MinimizeBox = false;
			this.MaximizeBox = false;
			this.ClientSize = new System.Drawing.Size(260, 30);
			this.Controls.Add(ok);
			this.Controls.Add(cancel);
			this.AcceptButton = ok;
			this.CancelButton = cancel;
		}
	}
}
