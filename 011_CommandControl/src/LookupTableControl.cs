/*
 * A dialog that lists short-keyed text items in a combo box and reports the chosen key when one of
 * three buttons is clicked. The host drives it through the explicit ICommandExecutor members.
 * Execute with CommandArgs, or with a context, stores the target device and handler; PrepareQuery
 * and Resume fill the list, and Stop closes the form. UI work from these calls is passed to
 * UiThreadHelper.Invoke. A button click calls the stored Action with the device, type and command
 * identifiers, an action number chosen by the button, and the selected key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using EvteTix.Utilities;
using UdPluginApi.Events;
using UdPluginApi.Framework;

internal sealed partial class LookupTableControl : Form, ICommandExecutor
{
	/// <summary>
	/// The source of the combo box entries, read each time PopulateItems runs. The key is what gets
	/// reported; the string is what gets shown.
	/// </summary>
	private readonly ICollection<KeyValuePair<short, string>> items;

	/// <summary>
	/// Set by Execute(CommandArgs). Button clicks read its Action and identifiers.
	/// </summary>
	private CommandArgs args;

	private DeviceListPresenter presenter;

	private IContainer components;

	private Label modelLabel;

	private ComboBox modelComboBox;

	private Button programButton;

	private Button maintenanceButton;

	private Button closeButton;

	internal LookupTableControl(ICollection<KeyValuePair<short, string>> items)
	{
		InitializeComponent();
		this.items = items;
		presenter = new DeviceListPresenter(this);
		programButton.Click += new EventHandler(((ICommandExecutor)this).Execute);
		maintenanceButton.Click += new EventHandler(((ICommandExecutor)this).Execute);
		closeButton.Click += new EventHandler(((ICommandExecutor)this).Execute);
	}

	private static string FormatItem(KeyValuePair<short, string> item)
	{
		// The combo box shows only the item's string, not its key.
		return item.Value;
	}

	private short GetSelectedKey()
	{
		int selectedIndex = modelComboBox.SelectedIndex;
		if (selectedIndex >= 0)
		{
			return ((Wrapper<KeyValuePair<short, string>>)modelComboBox.Items[selectedIndex]).Item.Key;
		}
		// Returns -1 when nothing is selected, for example right after PopulateItems has cleared
		// the list.
		return -1;
	}

	private void OnSelectedIndexChanged(object sender, EventArgs e)
	{
		// Every selection change calls SelectDefault(true) on the UI thread.
		SelectDefault(true);
	}

	private void SelectDefault(bool enabled)
	{
		Action action = new Action(new ToggleClosure { enabled = enabled, owner = this }.Apply);
		UiThreadHelper.Invoke(this, action);
	}

	CommandArgs ICommandExecutor.Execute()
	{
		// Returns the stored args, which hold their default until Execute(CommandArgs) has run.
		return args;
	}

	void ICommandExecutor.Execute(CommandArgs commandArgs)
	{
		args = commandArgs;
	}

	void ICommandExecutor.Execute(object[] parameters)
	{
	}

	void ICommandExecutor.Execute(int code, object parameter)
	{
	}

	void ICommandExecutor.Execute(int code, object[] parameters, byte[] data)
	{
	}

	void ICommandExecutor.Execute(object parameter)
	{
	}

	void ICommandExecutor.PrepareQuery()
	{
		Action action = new Action(PopulateItems);
		UiThreadHelper.Invoke(this, action);
	}

	void ICommandExecutor.Stop()
	{
		UiThreadHelper.Invoke(this, new Action(Close));
	}

	void ICommandExecutor.Execute(int value)
	{
		Action action = new Action(new ChangeClosure { owner = this, value = value }.Apply);
		UiThreadHelper.Invoke(this, action);
	}

	void ICommandExecutor.Pause()
	{
	}

	void ICommandExecutor.Execute(short code)
	{
	}

	/// <summary>
	/// Refills the list, which drops any selection, and then calls SelectDefault(true).
	/// </summary>
	void ICommandExecutor.Resume()
	{
		((ICommandExecutor)this).PrepareQuery();
		SelectDefault(true);
	}

	void ICommandExecutor.Execute(object sender, EventArgs e)
	{
		// Clicks reach the handler only when the stored args has an Action.
		if (args.Action == null)
		{
			return;
		}
		EventHandler<EventUdDevicePerformOperationParameters> action = args.Action;
		if (action != null)
		{
			// A sender that is none of the three buttons keeps action 0.
			int udControlActions = 0;
			if (sender == (object)programButton)
			{
				udControlActions = 3;
			}
			else if (sender == (object)maintenanceButton)
			{
				udControlActions = 4;
			}
			else if (sender == (object)closeButton)
			{
				udControlActions = 1;
			}
			// The selected key, or -1 if there is no selection, is sent as the single parameter,
			// and channels are null.
			short selectedItem = GetSelectedKey();
			object[] parameters = new object[1] { selectedItem };
			action(this, new EventUdDevicePerformOperationParameters(args.DeviceIdentifier, args.DeviceType, args.CommandIdentifier, (int[])null, udControlActions, parameters));
		}
	}

	void ICommandExecutor.PrepareQuery(int code)
	{
	}

	/// <summary>
	/// Builds CommandArgs from the context identifier, device type, command id and handler, then
	/// stores it the same way Execute(CommandArgs) does.
	/// </summary>
	void ICommandExecutor.Execute(IUdContext context, int deviceType, int commandId, EventHandler<EventUdDevicePerformOperationParameters> handler)
	{
		((ICommandExecutor)this).Execute(new CommandArgs(UiThreadHelper.GetIdentifier(context), deviceType, commandId, handler));
	}

	void ICommandExecutor.Execute(IWin32Window window)
	{
		Action action = new Action(new WindowClosure { owner = this, ownerWindow = window }.Apply);
		UiThreadHelper.Invoke(this, action);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Creates the label, the combo box and three buttons, and applies their layout and text from
	/// the form's resources by name. closeButton is the CancelButton and has DialogResult.Cancel,
	/// so Esc clicks it, and on a modal form it closes the dialog.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(LookupTableControl));
		modelLabel = new Label();
		modelComboBox = new ComboBox();
		programButton = new Button();
		maintenanceButton = new Button();
		closeButton = new Button();
		SuspendLayout();
		resources.ApplyResources(modelLabel, StringResolver.GetString(1527017331));
		modelLabel.Name = StringResolver.GetString(1527017331);
		modelComboBox.FormattingEnabled = true;
		resources.ApplyResources(modelComboBox, StringResolver.GetString(1527017229));
		modelComboBox.Name = StringResolver.GetString(1527017229);
		modelComboBox.SelectedIndexChanged += OnSelectedIndexChanged;
		resources.ApplyResources(programButton, StringResolver.GetString(1527017256));
		programButton.Name = StringResolver.GetString(1527017256);
		programButton.UseVisualStyleBackColor = true;
		resources.ApplyResources(maintenanceButton, StringResolver.GetString(1527017279));
		maintenanceButton.Name = StringResolver.GetString(1527017279);
		maintenanceButton.UseVisualStyleBackColor = true;
		closeButton.DialogResult = DialogResult.Cancel;
		resources.ApplyResources(closeButton, StringResolver.GetString(1527015903));
		closeButton.Name = StringResolver.GetString(1527015903);
		closeButton.UseVisualStyleBackColor = true;
		resources.ApplyResources(this, StringResolver.GetString(1527011157));
		AutoScaleMode = AutoScaleMode.Font;
		CancelButton = closeButton;
		Controls.Add(closeButton);
		Controls.Add(maintenanceButton);
		Controls.Add(programButton);
		Controls.Add(modelComboBox);
		Controls.Add(modelLabel);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = StringResolver.GetString(1527016660);
		ResumeLayout(false);
		PerformLayout();
	}

	private void PopulateItems()
	{
		try
		{
			// BeginUpdate stops redraw while the list is rebuilt. EndUpdate in finally restores it
			// even if adding an item throws.
			modelComboBox.BeginUpdate();
			modelComboBox.Items.Clear();
			// Clearing Text as well removes the old selection shown in the edit part of the combo
			// box.
			modelComboBox.Text = string.Empty;
			foreach (KeyValuePair<short, string> item in items)
			{
				// Each pair is wrapped with FormatItem so the list shows the string, while
				// GetSelectedKey unwraps the key.
				modelComboBox.Items.Add(new Wrapper<KeyValuePair<short, string>>(item, new Wrapper<KeyValuePair<short, string>>.Formater(FormatItem)));
			}
		}
		finally
		{
			modelComboBox.EndUpdate();
		}
	}

	private sealed partial class ChangeClosure
	{
		/// <summary>
		/// Holds the captured owner and value for ChangeClosure.Apply, which Execute(int) runs
		/// through UiThreadHelper.
		/// </summary>
		public LookupTableControl owner;

		public int value;
	}

	private sealed partial class WindowClosure
	{
		/// <summary>
		/// Holds the captured owner and window for WindowClosure.Apply, which Execute(IWin32Window)
		/// runs through UiThreadHelper.
		/// </summary>
		public LookupTableControl owner;

		public IWin32Window ownerWindow;
	}

	private sealed partial class ToggleClosure
	{
		/// <summary>
		/// Holds the captured flag and owner for ToggleClosure.Apply, which SelectDefault runs.
		/// </summary>
		public bool enabled;

		public LookupTableControl owner;
	}
}
