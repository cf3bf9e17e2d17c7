using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;

/// <summary>
/// Dialog that lists devices and lets the user select entries to clear.
/// </summary>
internal sealed partial class DeviceSelectionForm : Form, IUserEditView
{
	private readonly IUdFailureLog unhandledFailureLog;
	private FormActionRequest Args;
	private OperationPresenter presenter;
	private IContainer components;
	private Button cancelButton;
	private Button clearButton;
	private CheckBox chkSelectAll;
	internal CheckedListBox DeviceList;

	internal DeviceSelectionForm(IUdFailureLog failureLog)
	{
		unhandledFailureLog = failureLog;
		InitializeComponent();
		presenter = new OperationPresenter(this);
		// Both buttons share one handler, and the sender decides which step is sent.
		cancelButton.Click += new EventHandler(((IUserEditView)this).OnOperationClick);
		clearButton.Click += new EventHandler(((IUserEditView)this).OnOperationClick);
	}

	private int getIndex(short addr)
	{
		// This is a linear search. The first item with the address wins, and -1 means the address
		// is not listed.
		for ( int i = 0; i < DeviceList.Items.Count; i++ )
		{
			if ( ((DeviceItem)DeviceList.Items[i]).GetAddress() == addr )
			{
				return i;
			}
		}
		return -1;
	}

	private void chkSelectAll_CheckedChanged(object sender, EventArgs e)
	{
		for ( int i = 0; i < DeviceList.Items.Count; i++ )
			DeviceList.SetItemChecked(i, chkSelectAll.Checked);
	}

	#region Control Support

	/// <summary>
	/// Gets the device control action parameters.
	/// </summary>
	/// <returns>The device control action parameters.</returns>
	FormActionRequest IUserEditView.GetOperation()
	{
		return Args;
	}

	/// <summary>
	/// Sets the device control action parameters.
	/// </summary>
	/// <param name="value">The device control action parameters.</param>
	void IUserEditView.SetOperation(FormActionRequest value)
	{
		Args = value;
	}

	void IUserEditView.ReceiveIntObject(int step, object parameter)
	{
	}

	/// <summary>
	/// CPM Control entry point
	/// </summary>
	/// <param name="step">The operation step id.</param>
	/// <param name="parameters">Operation parameters</param>
	/// <param name="data">Data buffer.</param>
	void IUserEditView.ReceiveIntArrays(int step, object[] parameters, byte[] data)
	{
	}

	/// <summary>
	/// CPM Control entry point
	/// </summary>
	/// <param name="operationParameter">Operation parameter.</param>
	void IUserEditView.ReceiveObject(object operationParameter)
	{
	}

	/// <summary>
	/// CPM Control entry point
	/// </summary>
	/// <param name="parameters">Operation parameters</param>
	void IUserEditView.ReceiveParams(object[] parameters)
	{
		Action action = delegate
			{
				// The list is replaced, not appended to. Select-all and Clear are reset along with
				// it.
				DeviceList.Items.Clear();
				// If select-all was checked, its CheckedChanged handler runs over the list emptied
				// just above, so it touches no items.
				chkSelectAll.Checked = false;
				clearButton.Enabled = false;

				foreach ( object[] parm in parameters )
				{
					// Each parameter must be an object[] holding a boxed short address and a
					// string name. A boxed int address throws on unboxing.
					DeviceList.Items.Add(new DeviceItem((short)parm[0], (string)parm[1]));
				}
			};
		UiExtensions.InvokeSafely(this, unhandledFailureLog, action);
	}

	void IUserEditView.ResetForm()
	{
	}

	/// <summary>
	/// CPM Control entry point.
	/// </summary>
	void IUserEditView.CloseView()
	{
		UiExtensions.InvokeSafely(this, unhandledFailureLog, new Action(Close));
	}

	/// <summary>
	/// CPM Control entry point
	/// </summary>
	/// <param name="step">The operation step id.</param>
	void IUserEditView.SetOperationKind(int step)
	{
		Action action = delegate
			{
				// Steps 2 and 3 enable Clear, and every other step disables it.
				switch ( step )
				{
					/* DevOpStepWork */
					case 2:
					/* DevOpStepEnd */
					case 3:
						clearButton.Enabled = true;
						break;

					/* DevOpUpdate */
					default:
						clearButton.Enabled = false;
						break;
				}
			};
		UiExtensions.InvokeSafely(this, unhandledFailureLog, action);
	}

	/// <summary>
	/// CPM Control entry point.
	/// </summary>
	void IUserEditView.OnIdle()
	{
		// A refresh from the host disables Clear and closes the form.
		Action action = new Action(DisableAndClose);
		UiExtensions.InvokeSafely(this, unhandledFailureLog, action);
	}

	/// <summary>
	/// CPM Control entry point
	/// </summary>
	/// <param name="addr">The device address.</param>
	void IUserEditView.ReceiveShort(short addr)
	{
		Action action = delegate
			{
				int fltItem = getIndex(addr);
				if ( fltItem < 0 )
					return;
				DeviceList.Items.RemoveAt(fltItem);

				// The selection moves to the item that took the removed one's place, or to the new
				// last item. With 3 items, removing index 2 selects 1. Removing the only item sets
				// -1, which clears the selection.
				if ( fltItem >= DeviceList.Items.Count )
				{
					DeviceList.SelectedIndex = fltItem - 1;
				}
				else
				{
					DeviceList.SelectedIndex = fltItem;
				}
			};
		UiExtensions.InvokeSafely(this, unhandledFailureLog, action);
	}

	/// <summary>
	/// Device operation status indicator.
	/// </summary>
	void IUserEditView.RequestReset()
	{
		Action action = new Action(ClearDevices);
		UiExtensions.InvokeSafely(this, unhandledFailureLog, action);
	}

	/// <summary>
	/// Sends the operation of the clicked button.
	/// </summary>
	/// <param name="sender">The clicked button.</param>
	/// <param name="e">The event arguments.</param>
	void IUserEditView.OnOperationClick(object sender, EventArgs e)
	{
		// Nothing is sent until StartOperation has supplied a handler.
		if ( Args.Action == null )
			return;
		EventHandler<EventUdDevicePerformOperationParameters> handler = Args.Action;
		if ( handler != null )
		{
			List<object> values = new List<object>();
			int step = 0;
			if ( sender == clearButton )
			{
				// Clear sends step 3 with the addresses of all checked items, which may be none.
				step = 3;
				foreach ( DeviceItem item in DeviceList.CheckedItems )
				{
					values.Add(item.GetAddress());
				}
			}
			else if ( sender == cancelButton )
			{
				// Cancel sends step 1 with an empty array. cancelButton is both AcceptButton and
				// CancelButton and carries DialogResult.Cancel, so Enter, Esc or a click closes a
				// modal dialog after this handler runs. Any other sender sends step 0.
				step = 1;
			}
			handler(this, new EventUdDevicePerformOperationParameters(Args.DeviceIdentifier, Args.DeviceType, Args.CommandIdentifier, null, step, values.ToArray()));
		}
	}

	/// <summary>
	/// CPM Control Entry Point
	/// </summary>
	/// <param name="status">Fault status</param>
	void IUserEditView.ResetFormIndex(int status)
	{
	}

	/// <summary>
	/// Called when the device is initialized.
	/// </summary>
	/// <param name="remoteReceiver">The remote receiver.</param>
	/// <param name="deviceType">Type of the device.</param>
	/// <param name="actionIndex">Index of the action.</param>
	/// <param name="controlChanged">The control changed.</param>
	void IUserEditView.StartOperation(IUdContext remoteReceiver, int deviceType, int actionIndex, EventHandler<EventUdDevicePerformOperationParameters> controlChanged)
	{
		((IUserEditView)this).SetOperation(new FormActionRequest(UiExtensions.GetDeviceIdentifier(remoteReceiver), deviceType, actionIndex, controlChanged));
	}

	/// <summary>
	/// Synchronously display a modal dialog navigating application focus to the dialog.
	/// </summary>
	/// <param name="owner">Any object that implements System.Windows.Forms.IWin32Window that represents the top-level window that will own the modal dialog.</param>
	/// <returns><c>true</c> if the dialog was confirmed; otherwise, <c>false</c>.</returns>
	bool IUserEditView.ConfirmWithOwner(IWin32Window owner)
	{
		bool showDialog = false;
		Action display = delegate
			{
				// Only DialogResult.OK counts as confirmed. The captured flag is read after
				// InvokeSafely returns.
				showDialog = ShowDialog(owner) == DialogResult.OK;
			};
		UiExtensions.InvokeSafely(this, unhandledFailureLog, display);
		return showDialog;
	}
	#endregion

	protected override void Dispose(bool disposing)
	{
		if ( disposing && components != null )
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceSelectionForm));
		cancelButton = new Button();
		clearButton = new Button();
		DeviceList = new CheckedListBox();
		chkSelectAll = new CheckBox();
		SuspendLayout();
		// 
		// cancelButton
		// 
		resources.ApplyResources(cancelButton, "cancelButton");
		cancelButton.DialogResult = DialogResult.Cancel;
		cancelButton.Name = "cancelButton";
		cancelButton.UseVisualStyleBackColor = true;
		// 
		// clearButton
		// 
		resources.ApplyResources(clearButton, "clearButton");
		clearButton.Name = "clearButton";
		clearButton.UseVisualStyleBackColor = true;
		// 
		// DeviceList
		// 
		DeviceList.CheckOnClick = true;
		DeviceList.FormattingEnabled = true;
		resources.ApplyResources(DeviceList, "DeviceList");
		DeviceList.Name = "DeviceList";
		// 
		// chkSelectAll
		// 
		resources.ApplyResources(chkSelectAll, "chkSelectAll");
		chkSelectAll.Name = "chkSelectAll";
		chkSelectAll.UseVisualStyleBackColor = true;
		chkSelectAll.CheckedChanged += new EventHandler(chkSelectAll_CheckedChanged);
		// 
		// DeviceSelectionForm
		// 
		AcceptButton = cancelButton;
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Font;
		CancelButton = cancelButton;
		Controls.Add(chkSelectAll);
		Controls.Add(DeviceList);
		Controls.Add(clearButton);
		Controls.Add(cancelButton);
		FormBorderStyle = FormBorderStyle.FixedToolWindow;
		Name = "DeviceSelectionForm";
		ResumeLayout(false);
		PerformLayout();
	}

	private void DisableAndClose()
	{
		clearButton.Enabled = false;
		Close();
	}

	private void ClearDevices()
	{
		DeviceList.Items.Clear();
		chkSelectAll.Checked = false;
		clearButton.Enabled = false;
	}

	/// <summary>
	/// An entry of the device list.
	/// </summary>
	private sealed partial class DeviceItem
	{
		private readonly string name;
		private readonly short address;

		internal DeviceItem(short address, string name)
		{
			this.address = address;
			this.name = name;
		}

		internal short GetAddress() => address;

		public override string ToString()
		{
			return name;
		}
	}
}
