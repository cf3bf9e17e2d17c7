using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using UdPluginApi.Utilities;

using ZalvaRel.Configuration;
using IXRIREL.Config;

using IXRIREL.Utilities;

/// <summary>
/// This form edits the time range settings of the devices on a loop
/// </summary>
internal sealed class DeviceOptionsForm : Form
{
	#region Constructors

	/// <summary>
	/// Create a new instance of DeviceOptionsForm
	/// </summary>
	/// <param name="log">Logs script activity</param>
	/// <param name="dbCommand">Allows the DbManager to be used</param>
	/// <param name="panelId">Identify the panel</param>
	/// <param name="loopId">Identify the loop</param>
	/// <param name="tMaker">Identifies the types of available devices</param>
	public DeviceOptionsForm(IUdFailureLog log, IDbCommand dbCommand, int panelId, int loopId, TypeMaker tMaker)
	{
		// Kept before InitializeComponent so the log is set before any designer-wired handler can
		// run.
		usedLog = log;
		//
		// The InitializeComponent() call is required for Windows Forms designer support.
		//
		InitializeComponent();
		tMakerValue = tMaker;
		dbCommandValue = dbCommand;
		panelIdValue = panelId;
		loopIdValue = loopId;

		// Collect the item types of the loop
		ItemTypeSet deviceFamily = default;
		// ItemTypeSet is a value type here; its fields are filled in one by one and the whole copy
		// is passed to the schedule panel.
		deviceFamily.ItemType = tMaker.GetDefType("DeviceFamilyType");

		// The cast to int[] only holds while the family enum has int as its underlying type.
		int[] deviceFamilyTypes = (int[])Enum.GetValues(deviceFamily.ItemType);
		deviceFamily.ItemTypes = new Type[deviceFamilyTypes.Length];
		for (int i = 0; i < deviceFamilyTypes.Length; ++i)
		{
			// Each family value is mapped to a type through its name in EventSrcType, so both
			// enums must share the same numeric values for every family.
			deviceFamily.ItemTypes[i] = tMaker.GetDefType(Enum.GetName(typeof(IXRIREL.Utilities.EventSrcType), deviceFamilyTypes[i]));
		}

		deviceFamily.BaseType = tMaker.GetDefType("LoopMapping");

		// Get the device lists for each item type
		deviceFamily.ItemGroups = BuildPhaseLists(deviceFamily.ItemTypes);

		// Add the panel that lets the user edit each time range
		schedulePanel = new ScheduleListPanel(
			dbCommand,
			deviceFamily,
			LoadRangeSettings()
			);
		// The panel reports its valid state through this callback, so OK is only enabled while the
		// panel says its entries are valid.
		schedulePanel.ChangedHandler = new ScheduleListPanel.StateChangedHandler(SetOkEnabled);

		// Fill docking takes effect once the panel is inside phaseEditPanel.
		phaseEditPanel.Controls.Add(schedulePanel);
		schedulePanel.Dock = DockStyle.Fill;
	}

	#endregion

	#region Publics

	/// <summary>
	/// Get the device types of the loop
	/// </summary>
	/// <returns>Device types</returns>
	public Type[] GetDeviceTypes()
	{
		return FilterUtility.BuildDeviceTypes(tMakerValue);
	}

	/// <summary>
	/// Get the device lists of the loop
	/// </summary>
	/// <returns>List[Type] of list[Devices]</returns>
	public List<List<ItemData>> GetDeviceLists()
	{
		return FilterUtility.BuildDeviceLists(dbCommandValue, panelIdValue, loopIdValue, new Func<string, string>(CultureResources.GetString), tMakerValue);
	}

	#endregion

	#region Privates

	/// <summary>
	/// Read the stored time range settings of the loop
	/// </summary>
	/// <returns>List of time range settings</returns>
	private List<RangeSettings> LoadRangeSettings()
	{
		List<RangeSettings> rangeList = new List<RangeSettings>();
		// Entries are read in slot order and reading stops at the first slot whose start hour is
		// null, so a gap hides every later slot even when it holds data.
		foreach (string rangeSql in selectSqlFormats)
		{
			string newSql = string.Format(rangeSql, panelIdValue, loopIdValue);
			// Each query is expected to return at least one row; an empty result throws when row 0
			// is read.
			List<object[]> rows = DBMgr.GetArray(dbCommandValue, newSql);
			if (rows[0][0] == DBNull.Value)
			{
				break;
			}

			RangeSettings settings = new RangeSettings();
			settings.StartHour = (int)rows[0][0];
			// A null column is read as -1, the same marker OkClickHandler writes back as an empty
			// value.
			settings.StartMinute = (rows[0][1] == DBNull.Value) ? -1 : (int)rows[0][1];
			settings.EndHour = (rows[0][2] == DBNull.Value) ? -1 : (int)rows[0][2];
			// A four-column row has no end minute, so EndMinute keeps its default and the fourth
			// column is the enabled flag; five-column rows carry all four time parts.
			if (rows[0].Length == 4)
			{
				settings.IsEnabled = (bool)rows[0][3];
			}
			else
			{
				settings.EndMinute = (rows[0][3] == DBNull.Value) ? -1 : (int)rows[0][3];
				settings.IsEnabled = (bool)rows[0][4];
			}
			rangeList.Add(settings);
		}
		return rangeList;
	}

	/// <summary>
	/// Enable or disable the OK button
	/// </summary>
	/// <param name="enabled">True to enable the button</param>
	private void SetOkEnabled(bool enabled)
	{
		okButton.Enabled = enabled;
	}

	/// <summary>
	/// Build the device lists for the given device types
	/// </summary>
	/// <param name="deviceTypes">Device types</param>
	/// <returns>List[Type] of list[Devices]</returns>
	private List<List<ItemData>> BuildPhaseLists(Type[] deviceTypes)
	{
		return FilterUtility.BuildDeviceLists(deviceTypes, dbCommandValue, panelIdValue, loopIdValue, new Func<string, string>(CultureResources.GetString), tMakerValue);
	}

	/// <summary>
	/// Store the time range settings in the database
	/// </summary>
	/// <param name="sender">Sending source</param>
	/// <param name="e">Event args</param>
	private void OkClickHandler(object sender, EventArgs e)
	{
		try
		{
			List<RangeSettings> entries = schedulePanel.GetEntries();
			string values = string.Empty;
			int entry;
			// entry stays in scope after the loop so the padding below continues from the first
			// unused slot.
			for (entry = 0; entry < entries.Count; ++entry)
			{
				RangeSettings settings = entries[entry];
				string startHour = (settings.StartHour == -1) ? StringTable.qj(-877436898) : settings.StartHour.ToString();
				string startMinute = (settings.StartMinute == -1) ? StringTable.qj(-877436898) : settings.StartMinute.ToString();
				string endHour = (settings.EndHour == -1) ? StringTable.qj(-877435251) : settings.EndHour.ToString();
				string endMinute = (settings.EndMinute == -1) ? StringTable.qj(-877435251) : settings.EndMinute.ToString();

				// Only the first three slots have an end minute and take a separator; the fourth
				// format takes no end minute and ends the list, so it gets no separator.
				if (entry < 3)
				{
					values += string.Format(entryFormats[entry], startHour, startMinute, endHour, endMinute, Convert.ToInt16(settings.IsEnabled));
					values += StringTable.qj(-877435259);
				}
				else
				{
					values += string.Format(entryFormats[entry], startHour, startMinute, endHour, Convert.ToInt16(settings.IsEnabled));
				}
			}

			// Fill the remaining entries with empty settings
			for (int emptyEntry = entry; emptyEntry < 4; ++emptyEntry)
			{
				if (emptyEntry < 3)
				{
					values += string.Format(entryFormats[emptyEntry], StringTable.qj(-877436898), StringTable.qj(-877436898), StringTable.qj(-877435251), StringTable.qj(-877435251), 0);
					values += StringTable.qj(-877435259);
				}
				else
				{
					values += string.Format(entryFormats[emptyEntry], StringTable.qj(-877436898), StringTable.qj(-877436898), StringTable.qj(-877435251), 0);
				}
			}

			// The entry text and the panel and loop ids are placed into the SQL by string
			// formatting, not by parameters.
			values = string.Format(updateSqlFormat, values, panelIdValue, loopIdValue);
			DBMgr.ModifyData(dbCommandValue, values);
		}
		catch (Exception exception)
		{
			if (usedLog.LogOn)
			{
				usedLog.Write(string.Format(StringTable.qj(-877435237), exception));
			}
			// Reports entry count + 1 as the place the failure is shown against.
			string message = string.Format(CultureResources.GetString(StringTable.qj(-877435279)), schedulePanel.GetEntryCount() + 1);
			MessageBox.Show(
				this,
				message,
				CultureResources.GetString(CultureResources.ResourcesConfig.deviceEditorTitle),
				MessageBoxButtons.OK,
				MessageBoxIcon.Error);
			// Marking OK as None tells FormClosingHandler to keep the dialog open after a failed
			// save.
			okButton.DialogResult = DialogResult.None;
		}
	}

	/// <summary>
	/// Keep the form open when the settings could not be stored
	/// </summary>
	/// <param name="sender">Sending source</param>
	/// <param name="e">Closing args</param>
	private void FormClosingHandler(object sender, FormClosingEventArgs e)
	{
		// Cancels only the close that follows a failed save and restores OK, so the next click can
		// close the form again.
		if (okButton.DialogResult == DialogResult.None)
		{
			okButton.DialogResult = DialogResult.OK;
			e.Cancel = true;
		}
	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	/// <param name="disposing">True to dispose managed resources</param>
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// Required method for Designer support
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(DeviceOptionsForm));
		buttonPanel = new Panel();
		cancelButton = new Button();
		okButton = new Button();
		phaseEditPanel = new Panel();
		buttonPanel.SuspendLayout();
		SuspendLayout();
		//
		// buttonPanel
		//
		buttonPanel.Controls.Add(cancelButton);
		buttonPanel.Controls.Add(okButton);
		resources.ApplyResources(buttonPanel, StringTable.qj(-877430424));
		buttonPanel.Name = StringTable.qj(-877430424);
		//
		// cancelButton
		//
		cancelButton.DialogResult = DialogResult.Cancel;
		resources.ApplyResources(cancelButton, StringTable.qj(-877429890));
		cancelButton.Name = StringTable.qj(-877429890);
		cancelButton.UseVisualStyleBackColor = true;
		//
		// okButton
		//
		okButton.DialogResult = DialogResult.OK;
		resources.ApplyResources(okButton, StringTable.qj(-877430461));
		okButton.Name = StringTable.qj(-877430461);
		okButton.UseVisualStyleBackColor = true;
		okButton.Click += new EventHandler(OkClickHandler);
		//
		// phaseEditPanel
		//
		resources.ApplyResources(phaseEditPanel, StringTable.qj(-877430450));
		phaseEditPanel.Name = StringTable.qj(-877430450);
		//
		// DeviceOptionsForm
		//
		AcceptButton = okButton;
		resources.ApplyResources(this, StringTable.qj(-877430519));
		AutoScaleMode = AutoScaleMode.Font;
		CancelButton = cancelButton;
		Controls.Add(phaseEditPanel);
		Controls.Add(buttonPanel);
		FormBorderStyle = FormBorderStyle.FixedToolWindow;
		Name = StringTable.qj(-877435369);
		FormClosing += new FormClosingEventHandler(FormClosingHandler);
		buttonPanel.ResumeLayout(false);
		ResumeLayout(false);
	}

	#endregion

	#region Valiables

	private readonly IUdFailureLog usedLog;

	/// <summary>
	/// Database access
	/// </summary>
	private IDbCommand dbCommandValue;

	/// <summary>
	/// Panel and Loop for the edit
	/// </summary>
	private int panelIdValue, loopIdValue;

	/// <summary>
	/// Panel that shows the time range entries
	/// </summary>
	private ScheduleListPanel schedulePanel;

	/// <summary>
	/// Type maker that contains all of the loop types
	/// </summary>
	private TypeMaker tMakerValue = null;

	/// <summary>
	/// SQL that stores the time range settings
	/// </summary>
	private string updateSqlFormat = StringTable.qj(-877436139);

	/// <summary>
	/// Format of each time range entry
	/// </summary>
	private string[] entryFormats = new string[] { StringTable.qj(-877436188), StringTable.qj(-877436330), StringTable.qj(-877435448), StringTable.qj(-877435462) };

	/// <summary>
	/// SQL that reads each time range entry
	/// </summary>
	private string[] selectSqlFormats = new string[] { StringTable.qj(-877435617), StringTable.qj(-877435734), StringTable.qj(-877435850), StringTable.qj(-877435070) };

	private IContainer components;
	private Panel buttonPanel;
	private Button cancelButton;
	private Button okButton;
	private Panel phaseEditPanel;

	#endregion
}
