/*
 * Shows sensor-test events as list rows with a progress bar, and sends the user's Start and Close
 * choices back through the operation's handler. Most view updates arrive through the
 * ColumnSettings methods and run through ControlExtensions2.InvokeSafely. UpdateDeviceFlags sets
 * progress from a pair of counts, ResetView clears the list and progress, and
 * UpdateObjectIdentifier swaps which button is enabled. UpdateEvent keeps one row per event code
 * and kind, finding it by a linear scan over items tagged with their NamedEvent. Closing the form
 * also sends Close.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraleNix.CommandControl;
using BraleNix.Config;
using BraleNix.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using EventType = BraleNix.Utilities.EventType;

internal sealed partial class SensorTestForm : Form, ColumnSettings
{
	private DeviceOperation operation;
	private IContainer components;
	private ListView sensorList;
	private Button startButton;
	private Button closeButton;
	private ProgressBar progressBar;
	private ImageList imageList;

	public SensorTestForm()
	{
		InitializeComponent();

		// Rows are ordered by ItemComparer rather than by their text.
		sensorList.ListViewItemSorter = new ItemComparer();

		// Both buttons share one handler, which tells them apart by sender.
		startButton.Click += ((ColumnSettings)this).RunAction;
		closeButton.Click += ((ColumnSettings)this).RunAction;
	}

	/// <summary>
	/// Only Action rows show an image (index 0 in imageList); -1 means no image.
	/// </summary>
	private static int GetImageIndex(EventSubscription subscription)
	{
		switch (subscription)
		{
			case EventSubscription.Begin:
			case EventSubscription.End:
				return -1;
			case EventSubscription.Action:
				return 0;
			default:
				return -1;
		}
	}

	private void OnItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs args)
	{
		// Every selection is undone at once, so the list only displays rows.
		args.Item.Selected = false;
	}

	// The view interface's Data (ColumnSettings), over the two methods below.
	DeviceOperation ColumnSettings.Data { get { return GetData(); } set { SetData(value); } }

	private DeviceOperation GetData()
	{
		return operation;
	}

	private void SetData(DeviceOperation value)
	{
		operation = value;
	}

	void ColumnSettings.UpdateFailureData(int index, object value)
	{
	}

	void ColumnSettings.UpdateCmdResult(int index, object[] values, byte[] data)
	{
	}

	void ColumnSettings.SetControlValue(object value)
	{
	}

	void ColumnSettings.UpdateDeviceFlags(object[] arguments)
	{
		ControlExtensions2.InvokeSafely(
		this,
			delegate
			{
				// Both arguments must be boxed ints; the first over the second, times 100 in
				// decimal, is truncated, so 3 and 8 give 37. A second argument of 0 throws
				// DivideByZeroException.
				progressBar.Value = (int)((decimal)(int)arguments[0] / (int)arguments[1] * 100);
			});
	}

	void ColumnSettings.UpdatePermissionAccess()
	{
		ControlExtensions2.InvokeSafely(
			this,
			delegate
			{
				sensorList.Items.Clear();
			});
	}

	void ColumnSettings.UpdateObjectIdentifier(int value)
	{
		ControlExtensions2.InvokeSafely(
			this,
			delegate
			{
				closeButton.Enabled = true;
				startButton.Enabled = false;
			});
	}

	void ColumnSettings.RefreshView()
	{
		ControlExtensions2.InvokeSafely(
			this,
			delegate
			{
				startButton.Enabled = false;

				MessageBox.Show(
					this,
					CultureResources.GetString(ResourceStrings.aze(366791246)),
					CultureResources.GetString(ResourceStrings.aze(366791212)),
					MessageBoxButtons.OK,
					MessageBoxIcon.Asterisk);
			});
	}

	void ColumnSettings.UpdateLanguageIdentifier(short value)
	{
	}

	void ColumnSettings.ResetView()
	{
		ControlExtensions2.InvokeSafely(
			this,
			delegate
			{
				progressBar.Value = 0;

				startButton.Enabled = false;

				((ColumnSettings)this).UpdatePermissionAccess();
				((ColumnSettings)this).UpdateStationIdentifier(0);
			});
	}

	void ColumnSettings.RunAction(object sender, EventArgs args)
	{
		if (operation.Action == null)
		{
			return;
		}

		// Senders other than the two buttons send nothing.
		if (sender == startButton)
		{
			PerformAction(ServiceActions.Start);
		}
		else if (sender == closeButton)
		{
			PerformAction(ServiceActions.Close);
		}
	}

	void ColumnSettings.UpdateStationIdentifier(int value)
	{
	}

	void ColumnSettings.UpdateViewSetting(IUdContext context, int deviceType, int commandIdentifier, System.EventHandler<EventUdDevicePerformOperationParameters> action)
	{
		SetData(
			new DeviceOperation(ControlExtensions2.GetDeviceIdentifier(context), deviceType, commandIdentifier, action));
	}

	/// <summary>
	/// Shows the form modally on the UI thread and returns true only when it closed with OK. If the
	/// form was visible beforehand, it is hidden for the dialog and shown again afterwards.
	/// </summary>
	bool ColumnSettings.CanRemove(IWin32Window owner)
	{
		var result = false;

		ControlExtensions2.InvokeSafely(
			this,
			delegate
			{
				var wasVisible = Visible;

				if (wasVisible)
				{
					Hide();
				}

				Focus();

				result = DialogResult.OK == ShowDialog(owner);

				if (wasVisible)
				{
					Show();
				}
			});

		return result;
	}

	private void UpdateEvent(short code, EventType kind, string text, EventSubscription subscription)
	{
		// An unknown code and kind pair creates a row and raises progressBar.Maximum to the new
		// row count; a known pair only updates its subscription and image.
		var imageIndex = GetImageIndex(subscription);

		if (!TryFindItem(code, kind, out var item, out var namedEvent))
		{
			var created = new NamedEvent(code, kind, text);

			created.SetSubscription(subscription);

			namedEvent = created;

			item = new ListViewItem(namedEvent.ToString(), imageIndex) { Tag = namedEvent };

			sensorList.Items.Add(item);

			progressBar.Maximum = sensorList.Items.Count;
		}
		else
		{
			namedEvent.SetSubscription(subscription);

			item.ImageIndex = imageIndex;
		}

		if (subscription == EventSubscription.Action)
		{
			// After an Action update the bar shows how many rows have eventKind 0.
			progressBar.Value = EnumerateItems().Count(pair => pair.Key.eventKind == 0);
		}
	}

	private IEnumerable<KeyValuePair<NamedEvent, ListViewItem>> EnumerateItems()
	{
		foreach (ListViewItem item in sensorList.Items)
		{
			// Every item must carry a NamedEvent in Tag, as rows from UpdateEvent do; any other
			// Tag throws InvalidCastException here.
			var namedEvent = (NamedEvent)item.Tag;

			yield return new KeyValuePair<NamedEvent, ListViewItem>(namedEvent, item);
		}
	}

	/// <summary>
	/// Linear scan that returns the first row whose code and kind both match; on no match both out
	/// values are null.
	/// </summary>
	private bool TryFindItem(short code, EventType kind, out ListViewItem item, out NamedEvent namedEvent)
	{
		foreach (var pair in EnumerateItems())
		{
			if (pair.Key.eventCode != code || pair.Key.eventKind != kind)
			{
				continue;
			}

			item = pair.Value;
			namedEvent = pair.Key;

			return true;
		}

		item = null;
		namedEvent = null;

		return false;
	}

	private void PerformAction(ServiceActions action)
	{
		// Nothing is sent while no handler is set; the enum value of the action is the operation
		// code sent.
		operation.Action?.Invoke(
			this,
			new EventUdDevicePerformOperationParameters(
				operation.DeviceIdentifier,
				operation.DeviceType,
				operation.CommandIdentifier,
				null,
				(int)action,
				new object[] { }));
	}

	private void OnFormClosed(object sender, FormClosedEventArgs args)
	{
		// Close is sent whenever the form closes, so closing through closeButton reaches
		// PerformAction(Close) from both RunAction and here.
		PerformAction(ServiceActions.Close);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			components?.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// components owns imageList, so Dispose releases it with the form. closeButton returns Cancel
	/// and is also the CancelButton, so Escape closes the dialog and CanRemove then reports false.
	/// </summary>
	private void InitializeComponent()
	{
		components = new Container();

		var resources = new ComponentResourceManager(
			typeof(SensorTestForm));

		progressBar =
			new ProgressBar();

		closeButton =
			new Button();

		startButton =
			new Button();

		sensorList =
			new ListView();

		imageList =
			new ImageList(components);

		this.SuspendLayout();

		resources.ApplyResources(
			progressBar,
			ResourceStrings.aze(366791374));

		progressBar.Name =
			ResourceStrings.aze(366791374);

		resources.ApplyResources(
			closeButton,
			ResourceStrings.aze(366791353));

		closeButton.DialogResult =
			DialogResult.Cancel;

		closeButton.Name =
			ResourceStrings.aze(366791353);

		closeButton.UseVisualStyleBackColor =
			true;

		resources.ApplyResources(
			startButton,
			ResourceStrings.aze(366791337));

		startButton.Name =
			ResourceStrings.aze(366791337);

		startButton.UseVisualStyleBackColor =
			true;

		resources.ApplyResources(
			sensorList,
			ResourceStrings.aze(366791322));

		sensorList.HeaderStyle =
			ColumnHeaderStyle.None;

		sensorList.HideSelection =
			false;

		sensorList.MultiSelect =
			false;

		sensorList.Name =
			ResourceStrings.aze(366791322);

		sensorList.SmallImageList =
			imageList;

		sensorList.Sorting =
			SortOrder.Ascending;

		sensorList.TabStop =
			false;

		sensorList.UseCompatibleStateImageBehavior =
			false;

		sensorList.View =
			View.List;

		sensorList.ItemSelectionChanged +=
			OnItemSelectionChanged;

		imageList.ImageStream =
			((System.Windows.Forms.ImageListStreamer)(resources.GetObject(ResourceStrings.aze(366785285))));

		imageList.TransparentColor =
		    Color.Transparent;

		imageList.Images.SetKeyName(
			0,
			ResourceStrings.aze(366791294));

		resources.ApplyResources(
			this,
			ResourceStrings.aze(366775240));

		AutoScaleMode =
			AutoScaleMode.Font;

		CancelButton =
			closeButton;

		Controls.Add(
			sensorList);

		Controls.Add(
			startButton);

		Controls.Add(
			closeButton);

		Controls.Add(
			progressBar);

		FormBorderStyle =
			FormBorderStyle.SizableToolWindow;

		MaximizeBox =
			false;

		MinimizeBox =
			false;

		Name =
			ResourceStrings.aze(366791277);

		FormClosed += OnFormClosed;

		this.ResumeLayout(
			false);
	}
}
