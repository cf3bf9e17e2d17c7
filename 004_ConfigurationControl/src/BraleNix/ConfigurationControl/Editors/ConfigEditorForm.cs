// Written: the dialog FunctionDisplayEditor opens to edit the function of a row (after EvteTix 012's FunctionConfigurationForm,
// in small): the function, its code, its number and its two channel sets; for FAULT_EVT rows also the row's period and a check
// against the row's other functions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BraleNix.ConfigurationControl.Functions;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Edits a function record. The values come from a ParameterBag in FunctionDisplayEditor's order: the PropBag, the device
/// lists, the function, the property's attribute lookup and the FAULT_EVT flag; with the flag set, the row's period, its
/// other functions and the panel's function assignments follow.
/// </summary>
internal sealed class ConfigEditorForm : Form
{
	/// <summary>
	/// Two 32-bit words of channels, numbered from 1.
	/// </summary>
	private const int ChannelCount = 64;

	private readonly IUdFailureLog failureLog;
	private readonly Type functionType;
	private readonly List<FunctionData> otherFunctions;
	private readonly ComboBox functionBox = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 220 };
	private readonly NumericUpDown modeBox = new NumericUpDown { Minimum = 0, Maximum = int.MaxValue, Width = 100 };
	private readonly NumericUpDown numberBox = new NumericUpDown { Minimum = 0, Maximum = int.MaxValue, Width = 100 };
	private readonly CheckedListBox channelList = new CheckedListBox { CheckOnClick = true, Width = 150, Height = 200 };
	private readonly CheckedListBox extraChannelList = new CheckedListBox { CheckOnClick = true, Width = 150, Height = 200 };
	private FunctionData data;

	internal ConfigEditorForm(IUdFailureLog failureLog, ParameterBag parameters)
	{
		this.failureLog = failureLog;
		PropBag propBag = parameters.Get<PropBag>(0);
		Func<string, string> attribute = parameters.Get<Func<string, string>>(3);
		data = parameters.Get<FunctionData>(2) ?? new FunctionData();
		bool faultEvent = parameters.Get<bool>(4);
		// The function names are the property's FUNCTION type when it names one, else the event type the grid shows.
		string typeName = attribute("FUNCTION");
		functionType = propBag.TypeMaker.GetDefType(string.IsNullOrEmpty(typeName) ? "AbnormalEventType" : typeName);
		otherFunctions = faultEvent ? parameters.Get<List<FunctionData>>(6) : new List<FunctionData>();

		Text = propBag.AdditionlData.tableName;
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		ShowInTaskbar = false;
		ClientSize = new Size(560, 360);

		TableLayoutPanel fields = new TableLayoutPanel { Dock = DockStyle.Top, AutoSize = true, ColumnCount = 2, Padding = new Padding(8) };
		AddRow(fields, "Function", functionBox);
		AddRow(fields, "Code", modeBox);
		AddRow(fields, "Number", numberBox);
		if (faultEvent)
		{
			AdditionalRecord period = parameters.Get<AdditionalRecord>(5);
			AddRow(fields, "Period", new Label { AutoSize = true, Text = period == null ? string.Empty : period.ToString() });
		}
		FlowLayoutPanel channels = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(8) };
		channels.Controls.Add(channelList);
		channels.Controls.Add(extraChannelList);
		FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
		Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
		Button okay = new Button { Text = "OK", DialogResult = DialogResult.OK };
		okay.Click += OkayClick;
		buttons.Controls.Add(cancel);
		buttons.Controls.Add(okay);
		Controls.Add(channels);
		Controls.Add(fields);
		Controls.Add(buttons);
		AcceptButton = okay;
		CancelButton = cancel;

		if (functionType != null)
		{
			functionBox.Items.AddRange(Enum.GetNames(functionType));
			functionBox.SelectedItem = Enum.GetName(functionType, data.Function);
		}
		modeBox.Value = Math.Max(0, data.Mode);
		numberBox.Value = Math.Max(0, data.DeviceIndex);
		FillChannels(channelList, data.AllAreas);
		FillChannels(extraChannelList, new BitArray(new[] { data.DeviceIndex2, data.DeviceIndex3 }));
	}

	/// <summary>
	/// The edited function.
	/// </summary>
	internal FunctionData GetFunction()
	{
		return data;
	}

	/// <summary>
	/// Writes what the dialog keeps besides the function. EvteTix's door-group schedule grid belongs to a function type
	/// BraleNix's FunctionType does not have, so this dialog keeps none and writes nothing more.
	/// </summary>
	internal void SaveExtras()
	{
	}

	private void OkayClick(object sender, EventArgs e)
	{
		FunctionData edited = new FunctionData();
		if (functionType != null && functionBox.SelectedItem != null)
			edited.Function = (int)Enum.Parse(functionType, (string)functionBox.SelectedItem);
		edited.Mode = (int)modeBox.Value;
		edited.DeviceIndex = (int)numberBox.Value;
		edited.AllAreas = ReadChannels(channelList);
		int[] extra = new int[2];
		ReadChannels(extraChannelList).CopyTo(extra, 0);
		edited.DeviceIndex2 = extra[0];
		edited.DeviceIndex3 = extra[1];

		// A FAULT_EVT row holds each function with the same code and number once.
		foreach (FunctionData other in otherFunctions)
		{
			if (other.Function == edited.Function && other.Mode == edited.Mode && other.DeviceIndex == edited.DeviceIndex)
			{
				if (failureLog.LogOn)
					failureLog.Write(string.Format("ConfigEditorForm: function {0} ({1}, {2}) is already set on the row", edited.Function, edited.Mode, edited.DeviceIndex));
				MessageBox.Show(this, "This function is already set on the row.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
				DialogResult = DialogResult.None;
				return;
			}
		}
		data = edited;
	}

	private static void AddRow(TableLayoutPanel panel, string caption, Control control)
	{
		panel.Controls.Add(new Label { AutoSize = true, Text = caption, Anchor = AnchorStyles.Left });
		panel.Controls.Add(control);
	}

	private static void FillChannels(CheckedListBox list, BitArray bits)
	{
		for (int i = 0; i < ChannelCount; i++)
			list.Items.Add(i + 1, bits[i]);
	}

	private static BitArray ReadChannels(CheckedListBox list)
	{
		BitArray bits = new BitArray(ChannelCount);
		for (int i = 0; i < ChannelCount; i++)
			bits[i] = list.GetItemChecked(i);
		return bits;
	}
}
