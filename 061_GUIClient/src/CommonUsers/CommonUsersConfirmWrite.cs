/*
 * Shows the devices about to be written in a dialog with name, account, site and owner columns.
 * The owner column is filled at construction and refreshed on every timer tick (the designer sets
 * a 1000 ms interval) from the session's map of occupied panels. The user confirms or cancels with
 * the OK and Cancel buttons.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using RalroLin.Api;


namespace GUIClient.CommonUsers
{
	internal partial class CommonUsersConfirmWrite : Form
	{
		private readonly IRunningPlugins plugins;
		private readonly IApplicationSession appSession;

		internal CommonUsersConfirmWrite(IRunningPlugins plugins, IApplicationSession appSession, IEnumerable<CommonUserTaskDevice> devices)
		{
			this.plugins = plugins;
			this.appSession = appSession;

			InitializeComponent();

			// Each row keeps its device in Tag, so that UpdateOwnerColumn can look up the device's
			// panel id.
			listView.Items.AddRange(devices.Select(i => CreateListViewItem(i)).ToArray());
			UpdateOwnerColumn();
		}

		private static ListViewItem CreateListViewItem(CommonUserTaskDevice device)
		{
			// The subitems line up after the item text: index 1 is the account, index 2 the site
			// and index 3 the owner, which starts empty.
			return new ListViewItem(device.DeviceName) {
				Tag = device,
				SubItems = {
					device.Account ?? string.Empty,
					device.SiteName ?? string.Empty,
					string.Empty  // Owner
				}
			};
		}

		private void UpdateOwnerColumn()
		{
			var panels = appSession.GetOccupiedPanelsList();

			try {
				// BeginUpdate and EndUpdate sit around the loop, and the finally keeps the list
				// redrawing even if a lookup throws.
				listView.BeginUpdate();

				foreach (ListViewItem i in listView.Items) {
					var item = i.Tag as CommonUserTaskDevice;
					IOwnerPanel panel;
					string owner = string.Empty;

					// An owner is shown only when the panel is found, is not null and has a
					// non-blank owner. Otherwise the cell is reset to empty, so an owner who has
					// left disappears on the next tick.
					if (panels.TryGetValue(item.GetDevice(plugins).Id, out panel) && panel != null && !string.IsNullOrWhiteSpace(panel.Owner)) {
						owner = panel.Owner;
					}

					i.SubItems[3].Text = owner;
				}
			}
			finally {
				listView.EndUpdate();
			}
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			UpdateOwnerColumn();
		}
	}
}
