using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Utilities;

internal sealed partial class OperationDialog : Form, IAsyncControlView
{
	private readonly IUdFailureLog failureLog;
	private IContainer components;
	private ListView lvDropInSensors;
	private ColumnHeader columnIndex;
	private ColumnHeader columnStatus;
	private ColumnHeader columnAvailability;
	private Button buttonReset;
	private Button button1;
	private ColumnHeader columnEstimatedLife;
	/// <summary>
	/// Backing store for the virtual list; RetrieveVirtualItem indexes it directly, so
	/// VirtualListSize must never exceed its count.
	/// </summary>
	private readonly System.Collections.Generic.List<WirelessSensorInfo> data = new System.Collections.Generic.List<WirelessSensorInfo>();
	private readonly Image spinnerImage;
	private OperationRequest dialogState;
	private ItemProvider dropInDisplayUpdater;

	public OperationDialog(IUdFailureLog failureLog)
	{
		this.failureLog = failureLog;

		InitializeComponent();
		dropInDisplayUpdater = new ItemProvider(this);

		// The resource stream is disposed after loading, which suits the GIF here because a
		// multi-frame image may need its source stream later.
		using (var spinnerImageStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("IXRIREL.CommandControl.SpinnerAnimation.gif"))
		{
			spinnerImage = Image.FromStream(spinnerImageStream);
		}

		// Only the reset button is wired here; the OK button closes the dialog through its
		// DialogResult and CancelButton.
		buttonReset.Click += ((IAsyncControlView)this).OnButtonClicked;
	}

	private void UpdateItem(int index, WirelessSensorInfo item)
	{
		UiDispatcher.Invoke(lvDropInSensors, failureLog, () => ShowItem(item));
	}

	private void DrawAvailabilityIndicator(DrawListViewSubItemEventArgs args)
	{
		UiDispatcher.Invoke(this, failureLog, () => PaintAvailabilityIndicator(args));
	}

	private void ListViewDropInSensors_DrawColumnHeader(
		object sender,
		DrawListViewColumnHeaderEventArgs e)
	{
		e.DrawDefault = true;
	}

	private void ListViewDropInSensors_DrawSubItem(
		object sendeer,
		DrawListViewSubItemEventArgs args)
	{
		// Column 3 is the last column added (estimated life), so it is custom-painted; every other
		// cell uses default drawing.
		if (args.ColumnIndex == 3)
		{
			args.DrawBackground();
			DrawAvailabilityIndicator(args);
		}
		else
		{
			args.DrawDefault = true;
		}
	}

	private void ListViewDropInSensors_RetrieveVirtualItem(
		object sender,
		RetrieveVirtualItemEventArgs e)
	{
		UiDispatcher.Invoke(this, failureLog, () =>
		{
			// Throws if the list reports more rows than data holds, which is why ClearItems resets
			// data and VirtualListSize together.
			var state = data[e.ItemIndex];

			var item = new ListViewItem(
				new string[]
				{
				(1 + e.ItemIndex).ToString(),
				state.AvailabilityString,
				state.StatusString,
				UtilityHelpers.GetEstimatedLifeString(state.EstimateLife)
				});

			e.Item = item;
		});
	}

	OperationRequest IAsyncControlView.GetAction()
	{
		return dialogState;
	}

	void IAsyncControlView.SetAction(OperationRequest request)
	{
		dialogState = request;
	}

	void IAsyncControlView.HandleIdentifiedValue(int identifier, object value)
	{
	}

	void IAsyncControlView.HandleBinaryPayload(int identifier, object[] values, byte[] payload)
	{
	}

	void IAsyncControlView.HandleObject(object value)
	{
	}

	void IAsyncControlView.HandleDataArray(object[] items)
	{
		UiDispatcher.Invoke(this, failureLog, () => UpdateItems(items));
	}

	void IAsyncControlView.ResetFields()
	{
	}

	void IAsyncControlView.CloseView()
	{
		UiDispatcher.Invoke(this, failureLog, Close);
	}

	void IAsyncControlView.SetOperationState(int state)
	{
		UiDispatcher.Invoke(this, failureLog, () => ApplyOperationState(state));
	}

	void IAsyncControlView.ClearState()
	{
	}

	void IAsyncControlView.HandleShortValue(short value)
	{
	}

	void IAsyncControlView.ResetForm()
	{
		UiDispatcher.Invoke(this, failureLog, ClearItems);
	}

	void IAsyncControlView.OnButtonClicked(object sender, EventArgs e)
	{
		// Clicks before ConfigureAction are ignored; dialogState is a value copy, so its Action
		// can be null.
		if (dialogState.Action == null)
		{
			return;
		}
		EventHandler<EventUdDevicePerformOperationParameters> action = dialogState.Action;
		if (action != null)
		{
			// Any sender other than the reset button sends 0; the reset button sends 6.
			int write = 0;
			if (sender == buttonReset)
			{
				write = 6;
			}
			action(this, new EventUdDevicePerformOperationParameters(dialogState.DeviceIdentifier, dialogState.DeviceType, dialogState.CommandIdentifier, null, write));
		}
	}

	void IAsyncControlView.ResetToIdentifier(int identifier)
	{
	}

	void IAsyncControlView.ConfigureAction(
		int deviceIdentifier,
		int deviceType,
		int commandIdentifier,
		EventHandler<EventUdDevicePerformOperationParameters> action)
	{
		((IAsyncControlView)this).SetAction(new OperationRequest(deviceIdentifier, deviceType, commandIdentifier, action));
	}

	void IAsyncControlView.ShowOwnerDialog(IWin32Window win32Window)
	{
		UiDispatcher.Invoke(this, failureLog, () =>
		{
			// The result is preset to OK because the form is shown modeless and may close without
			// either button.
			DialogResult = DialogResult.OK;
			Show(win32Window);
			BringToFront();
			Activate();
		});
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && (components != null))
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OperationDialog));
		lvDropInSensors = new System.Windows.Forms.ListView();
		columnIndex = new System.Windows.Forms.ColumnHeader();
		columnStatus = new System.Windows.Forms.ColumnHeader();
		columnAvailability = new System.Windows.Forms.ColumnHeader();
		columnEstimatedLife = new System.Windows.Forms.ColumnHeader();
		buttonReset = new System.Windows.Forms.Button();
		button1 = new System.Windows.Forms.Button();
		SuspendLayout();
		// 
		// lvDropInSensors
		// 
		resources.ApplyResources(lvDropInSensors, "lvDropInSensors");
		lvDropInSensors.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnIndex, columnStatus, columnAvailability, columnEstimatedLife });
		lvDropInSensors.FullRowSelect = true;
		lvDropInSensors.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
		lvDropInSensors.MultiSelect = false;
		lvDropInSensors.Name = "lvDropInSensors";
		lvDropInSensors.OwnerDraw = true;
		lvDropInSensors.ShowGroups = false;
		lvDropInSensors.UseCompatibleStateImageBehavior = false;
		lvDropInSensors.View = System.Windows.Forms.View.Details;
		lvDropInSensors.VirtualMode = true;
		lvDropInSensors.DrawColumnHeader += new System.Windows.Forms.DrawListViewColumnHeaderEventHandler(ListViewDropInSensors_DrawColumnHeader);
		lvDropInSensors.DrawSubItem += new System.Windows.Forms.DrawListViewSubItemEventHandler(ListViewDropInSensors_DrawSubItem);
		lvDropInSensors.RetrieveVirtualItem += new System.Windows.Forms.RetrieveVirtualItemEventHandler(ListViewDropInSensors_RetrieveVirtualItem);
		// 
		// columnIndex
		// 
		resources.ApplyResources(columnIndex, "columnIndex");
		// 
		// columnStatus
		// 
		resources.ApplyResources(columnStatus, "columnStatus");
		// 
		// columnAvailability
		// 
		resources.ApplyResources(columnAvailability, "columnAvailability");
		// 
		// columnEstimatedLife
		// 
		resources.ApplyResources(columnEstimatedLife, "columnEstimatedLife");
		// 
		// buttonReset
		// 
		resources.ApplyResources(buttonReset, "buttonReset");
		buttonReset.Name = "buttonReset";
		buttonReset.UseVisualStyleBackColor = true;
		// 
		// button1
		// 
		resources.ApplyResources(button1, "button1");
		button1.DialogResult = System.Windows.Forms.DialogResult.OK;
		button1.Name = "button1";
		button1.UseVisualStyleBackColor = true;
		// 
		// ActiveDropInSensorsForm
		// 
		resources.ApplyResources(this, "$this");
		AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		CancelButton = button1;
		Controls.Add(button1);
		Controls.Add(buttonReset);
		Controls.Add(lvDropInSensors);
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "ActiveDropInSensorsForm";
		SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
		ResumeLayout(false);
	}

	private void ClearItems()
	{
		data.Clear();
		// Setting the virtual size to 0 stops the list from asking for items that data no longer
		// holds.
		lvDropInSensors.VirtualListSize = 0;
	}
}
