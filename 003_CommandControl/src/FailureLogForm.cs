/*
 * Lists failure records in a virtual-mode ListView whose rows come from the records list.
 * UpdateDeviceFlags appends a record for each two-value update whose subscription is neither Begin
 * nor End, then grows VirtualListSize. The list then pulls each row through OnRetrieveVirtualItem,
 * and ResetView empties both the records and the view. The fourth column is owner-drawn with the
 * embedded result image. The operation stored by UpdateViewSetting supplies the handler and
 * identifiers that RunAction sends on a button click, and CanRemove shows the form as a modal
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using BraleNix.Config;
using BraleNix.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

internal sealed class FailureLogForm : Form, ColumnSettings
{
	private readonly IUdFailureLog failureLog;
	/// <summary>
	/// Backing store for the virtual list; its Count must match recordList.VirtualListSize, because
	/// OnRetrieveVirtualItem indexes it by row number.
	/// </summary>
	private readonly List<SensorRecord> records = new List<SensorRecord>();
	private readonly Image resultImage;
	/// <summary>
	/// Set through Data or UpdateViewSetting; RunAction reads it on every click, so it must be set
	/// before the action button is used.
	/// </summary>
	private DeviceOperation operation;
	private ActionDispatcher dispatcher;
	private IContainer components;
	private Button actionButton;
	private Button okButton;
	private ListView recordList;
	private ColumnHeader firstColumn;
	private ColumnHeader secondColumn;
	private ColumnHeader resultColumn;
	private ColumnHeader thirdColumn;

	public FailureLogForm(IUdFailureLog log)
	{
		failureLog = log;

		InitializeComponent();

		dispatcher = new ActionDispatcher(this);

		// The result image is loaded once from an embedded resource. Image.FromStream needs the
		// stream to stay open for the image's lifetime, so the image is copied into a Bitmap
		// before the stream is disposed.
		using (var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(ResourceStrings.aze(366792077)))
		using (var image = Image.FromStream(stream))
		{
			resultImage = new Bitmap(image);
		}

		// The button is wired to the explicit interface method, so clicks take the same RunAction
		// path as interface callers; RunAction recognises this sender and sends code 6.
		actionButton.Click += ((ColumnSettings)this).RunAction;
	}

	private IUdFailureLog GetFailureLog()
	{
		return failureLog;
	}

	/// <summary>
	/// Builds a non-virtual row from a record and inserts it at rowIndex; the item's own subitem
	/// plus the three added ones give four cells, one per column.
	/// </summary>
	private void InsertRecord(int rowIndex, SensorRecord row)
	{
		void insert()
		{
			var item = new ListViewItem { UseItemStyleForSubItems = false };

			item.SubItems.Add(new ListViewItem.ListViewSubItem(item, string.Empty));
			item.SubItems.Add(new ListViewItem.ListViewSubItem(item, string.Empty));
			item.SubItems.Add(new ListViewItem.ListViewSubItem(item, string.Empty));

			item.SubItems[0].Text = row.o;
			item.SubItems[1].Text = row.s;
			item.SubItems[2].Text = row.a;
			// Result text is "T" when r1 is set, otherwise "F" when r0 is set, otherwise empty, so
			// r1 wins when both are set.
			item.SubItems[3].Text = row.r1 ? "T" : row.r0 ? "F" : "";

			switch (row.t)
			{
				case 1:
					item.BackColor = Color.FromArgb(0x5F, Color.Yellow);
					break;

				case 2:
					item.BackColor = Color.FromArgb(0x5F, Color.OrangeRed);
					break;
			}

			recordList.Items.Insert(rowIndex, item);
		}

		ControlExtensions2.InvokeSafely(recordList, insert);
	}

	/// <summary>
	/// Checked rows get the image at the cell's left edge, stretched to the cell height; unchecked
	/// rows get it at natural size, centred horizontally. For a 100-pixel cell and a 16-pixel
	/// image, X moves by 42; for 101 pixels, 42.5 rounds to the even 42 under Convert.ToInt32.
	/// </summary>
	private void DrawResultImage(DrawListViewSubItemEventArgs args)
	{
		void draw()
		{
			var bounds = args.Bounds;

			var isChecked = args.Item.Checked;

			switch (isChecked)
			{
				case true:
					bounds.Width = resultImage.Width;
					args.Graphics.DrawImage(resultImage, bounds);
					break;
				case false:
					bounds.X += Convert.ToInt32((bounds.Width - resultImage.Width) / 2.0);
					bounds.Width = resultImage.Width;
					bounds.Height = resultImage.Height;
					args.Graphics.DrawImage(resultImage, bounds);
					break;
			}
		}

		ControlExtensions2.InvokeSafely(this, draw);
	}

	private void OnDrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs args)
	{
		// With OwnerDraw on, headers are drawn only if DrawDefault is set, so this keeps the
		// system header look.
		args.DrawDefault = true;
	}

	private void OnDrawSubItem(object sender, DrawListViewSubItemEventArgs args)
	{
		// Only the result column (index 3) is painted by hand, background first so the image lands
		// on a cleared cell; every other cell uses default drawing.
		if (args.ColumnIndex != 3)
		{
			args.DrawDefault = true;
		}
		else
		{
			args.DrawBackground();

			DrawResultImage(args);
		}
	}

	/// <summary>
	/// The virtual list calls this for each row it needs to show, and the row is rebuilt from
	/// records on each call, so a changed record appears on the next redraw.
	/// </summary>
	private void OnRetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs args)
	{
		void retrieve()
		{
			var item = new ListViewItem
			{
				UseItemStyleForSubItems = false,
				SubItems =
					{
						new ListViewItem.ListViewSubItem(),
						new ListViewItem.ListViewSubItem(),
						new ListViewItem.ListViewSubItem(),
						new ListViewItem.ListViewSubItem()
					}
			};

			// ItemIndex stays below VirtualListSize, which UpdateDeviceFlags and ClearRecords keep
			// equal to records.Count.
			var record = records[args.ItemIndex];

			item.SubItems[0].Text = record.o;
			item.SubItems[1].Text = record.s;
			item.SubItems[2].Text = record.a;

			// Kind 2 differs from 0 and 1 only by greying the result cell when r0 is set;
			// UseItemStyleForSubItems is false so that cell keeps its own colour.
			switch (record.t)
			{
				case 0:
				case 1:
					item.SubItems[3].Text = record.r1 ? "T" : record.r0 ? "F" : "";
					break;
				case 2:
					item.SubItems[3].Text = record.r1 ? "T" : record.r0 ? "F" : "";

					if (record.r0)
					{
						item.SubItems[3].BackColor = Color.LightGray;
					}

					break;
			}

			// Kinds 1 and 2 get a translucent tint (alpha 0x5F); kind 0 and any other value keep
			// the default background.
			switch (record.t)
			{
				case 1:
					item.BackColor = Color.FromArgb(0x5F, Color.Yellow);
					break;
				case 2:
					item.BackColor = Color.FromArgb(0x5F, Color.OrangeRed);
					break;
			}

			args.Item = item;
		}

		ControlExtensions2.InvokeSafely(this, retrieve);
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

	void ColumnSettings.UpdateDeviceFlags(object[] values)
	{
		void addRecord()
		{
			// Updates that do not carry exactly a subscription code and a text are ignored.
			if (2 != values.Length)
			{
				return;
			}

			// values[0] must be a boxed int, because unboxing any other type throws
			// InvalidCastException.
			var subscription = (EventSubscription)(int)values[0];
			var text = (string)values[1];

			switch (subscription)
			{
				// Begin and End markers add no row.
				case EventSubscription.Begin:
				case EventSubscription.End:
					break;

				default:
					records.Add(new SensorRecord(subscription, text));

					// Raising VirtualListSize after the Add is what makes the new row appear; the
					// list then fetches it through OnRetrieveVirtualItem.
					recordList.VirtualListSize = records.Count;

					break;
			}
		}

		ControlExtensions2.InvokeSafely(this, addRecord);
	}

	void ColumnSettings.UpdatePermissionAccess()
	{
	}

	void ColumnSettings.CloseView()
	{
		ControlExtensions2.InvokeSafely(this, Close);
	}

	void ColumnSettings.UpdateObjectIdentifier(int rowIndex)
	{
		void updateOk()
		{
			// A row index of -1 means nothing is selected, which disables OK.
			okButton.Enabled = rowIndex != -1;
		}

		ControlExtensions2.InvokeSafely(this, updateOk);
	}

	void ColumnSettings.RefreshView()
	{
	}

	void ColumnSettings.UpdateLanguageIdentifier(short value)
	{
	}

	void ColumnSettings.ResetView()
	{
		ControlExtensions2.InvokeSafely(this, ClearRecords);
	}

	void ColumnSettings.RunAction(object sender, EventArgs args)
	{
		if (operation.Action == null)
		{
			return;
		}

		var action = operation.Action;

		// A click on actionButton sends 6 as the operation code; any other sender sends 0.
		action?.Invoke(
			this,
			new EventUdDevicePerformOperationParameters(
				operation.DeviceIdentifier,
				operation.DeviceType,
				operation.CommandIdentifier,
				null,
				sender == actionButton ? 6 : 0,
				new object[] { }));
	}

	void ColumnSettings.UpdateStationIdentifier(int value)
	{
	}

	void ColumnSettings.UpdateViewSetting(
		IUdContext context,
		int deviceType,
		int commandIdentifier,
		EventHandler<EventUdDevicePerformOperationParameters> action)
	{
		SetData(
			new DeviceOperation(ControlExtensions2.GetDeviceIdentifier(context), deviceType, commandIdentifier, action));
	}

	bool ColumnSettings.CanRemove(IWin32Window owner)
	{
		void showModal()
		{
			// ShowDialog throws on a form that is already visible, so a shown form is hidden first
			// and shown again after the dialog closes.
			var wasVisible = Visible;

			if (wasVisible)
			{
				Hide();
			}

			Focus();

			ShowDialog(owner);

			if (wasVisible)
			{
				Show();
			}
		}

		ControlExtensions2.InvokeSafely(this, showModal);

		// The dialog's result is not read, and the method returns false in every case.
		return false;
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			// components is never assigned in this class, so the null-conditional skips it; child
			// controls are disposed by the base Form through Controls.
			components?.Dispose();
		}

		base.Dispose(disposing);
	}

	/// <summary>
	/// Builds a four-column details list with owner drawing and virtual mode. Those two settings
	/// are why the DrawColumnHeader, DrawSubItem and RetrieveVirtualItem handlers are wired, and
	/// virtual mode cannot supply rows without the last one. okButton is also the CancelButton and
	/// returns OK, so Escape closes the dialog with DialogResult.OK.
	/// </summary>
	private void InitializeComponent()
	{
		var resources = new ComponentResourceManager(typeof(FailureLogForm));

		recordList =
			new ListView();

		firstColumn =
			new ColumnHeader();

		secondColumn =
			new ColumnHeader();

		thirdColumn =
			new ColumnHeader();

		resultColumn =
			new ColumnHeader();

		actionButton =
			new Button();

		okButton =
			new Button();

		this.SuspendLayout();

		resources.ApplyResources(
			recordList,
			ResourceStrings.aze(366793209));

		recordList.Columns.AddRange(
			new[]
			{
				firstColumn,
				secondColumn,
				thirdColumn,
				resultColumn
			});

		recordList.FullRowSelect =
			true;

		recordList.HeaderStyle =
			ColumnHeaderStyle.Nonclickable;

		recordList.MultiSelect =
			false;

		recordList.Name =
			ResourceStrings.aze(366793209);

		recordList.OwnerDraw =
			true;

		recordList.ShowGroups =
			false;

		recordList.UseCompatibleStateImageBehavior =
			false;

		recordList.View =
			View.Details;

		recordList.VirtualMode =
			true;

		recordList.DrawColumnHeader +=
			OnDrawColumnHeader;

		recordList.DrawSubItem +=
			OnDrawSubItem;

		recordList.RetrieveVirtualItem +=
			OnRetrieveVirtualItem;

		resources.ApplyResources(
			firstColumn,
			ResourceStrings.aze(366793198));

		resources.ApplyResources(
			secondColumn,
			ResourceStrings.aze(366793174));

		resources.ApplyResources(
			thirdColumn,
			ResourceStrings.aze(366793150));

		resources.ApplyResources(
			resultColumn,
			ResourceStrings.aze(366793127));

		resources.ApplyResources(
			actionButton,
			ResourceStrings.aze(366793097));

		actionButton.Name =
			ResourceStrings.aze(366793097);

		actionButton.UseVisualStyleBackColor =
			true;

		resources.ApplyResources(
			okButton,
			ResourceStrings.aze(366794251));

		okButton.DialogResult =
			DialogResult.OK;

		okButton.Name =
			ResourceStrings.aze(366794251);

		okButton.UseVisualStyleBackColor =
			true;

		resources.ApplyResources(
			this,
			ResourceStrings.aze(366775240));

		AutoScaleMode =
			AutoScaleMode.Font;

		CancelButton =
			okButton;

		Controls.Add(
			okButton);

		Controls.Add(
			actionButton);

		Controls.Add(
			recordList);

		MaximizeBox =
			false;

		MinimizeBox =
			false;

		Name =
			ResourceStrings.aze(366793077);

		SizeGripStyle =
			SizeGripStyle.Hide;

		this.ResumeLayout(
			false);
	}

	private void ClearRecords()
	{
		records.Clear();

		// Dropping VirtualListSize to 0 together with the list stops the view from requesting rows
		// that records no longer holds.
		recordList.VirtualListSize = 0;
	}
}
