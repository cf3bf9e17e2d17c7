/*
 * A WinForms plugin control that shows a panel's devices in a status grid, shows log records from
 * the panel in a second grid, and turns menu and toolbar actions into operation requests.
 * IPluginControl.Show reads the panel's model, firmware and definitions from the database, fills
 * each device's location ranges and record list, builds the type maker and then calls InitControl,
 * which creates the log grid, device menus and list modes. Commands and log operations leave
 * through PerformOperationHandler with PluginId, a device kind, an operation number, the selected
 * status rows and extra parameters. Incoming changes arrive through UpdateState, UpdateDeviceFlags
 * and UpdateTime, and log items become rows at the top of dtLog. The fields deviceType,
 * locationType and filterPeripheralsList hold the current view, and each UpdateStatusControl call
 * rewrites them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Drawing.Text;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using UdPluginApi.Data;
using UdPluginApi.Events;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using Classic.Utilities;
using ZalvaRel.Configuration;
using Classic.Config;
using Classic.Utilities.Configuration;

namespace Classic.CommandControl
{
	/// <summary>
	/// PluginControl.
	/// </summary>
	public partial class CommandControl : UserControl, IPluginControl
	{
		#region Private fields

		/// <summary>
		/// Backing table for the log grid, which binds to it in AddLogColumns; AddRow inserts each
		/// new record at position 0, so the newest record is listed first.
		/// </summary>
		DataTable dtLog = new DataTable();

		DataGridView dgvLog;
		/// <summary>
		/// Grid index of the visible Description column, which shows the "Other" text, as returned
		/// by AddColumn.
		/// </summary>
		int NextRecordIndexColumn;
		/// <summary>
		/// Grid index of the hidden DetailedDescription column; the copy-row menu item reads this
		/// cell from each selected row.
		/// </summary>
		int DetailColumnIndex;
		/// <summary>
		/// Enum types built by typeMaker in Init; UpdateDataNewRow passes them to Enum.GetName to
		/// turn the numeric codes of a log record into names.
		/// </summary>
		Type typeSystemEvent;
		Type typeSystemEventSource;
		Type typeSystemEventCategory;
		/// <summary>
		/// Year of the most recent log record that carried a real year; AddRow gives it to records
		/// stamped with year 1900. It stays null until such a record arrives.
		/// </summary>
		int? lastYear;
		/// <summary>
		/// Set false while a device command menu or the log options menu is open and true again
		/// when it closes.
		/// </summary>
		bool menuClosed = true;
		ViewRouter viewRouter = new ViewRouter();
		readonly TimeMenuBuilder userTimeMenu = new TimeMenuBuilder();
		readonly DurationMenuBuilder liveLogDurationMenu = new DurationMenuBuilder();
		List<StatusDeviceData> statusDeviceDataList;
		/// <summary>
		/// Wraps the live-log tool strip together with a check list of locations; InitControl
		/// creates it once and later calls reuse it.
		/// </summary>
		CheckListHost lists;
		/// <summary>
		/// Device kind currently shown in the status grid; UpdateStatusControl and the device
		/// selection combo box change it.
		/// </summary>
		ATSDevices deviceType;
		ListMode locationType;
		/// <summary>
		/// The three list modes offered to the user, filled by InitControl in the order Enable,
		/// Seperated, All.
		/// </summary>
		ModeMenuItem[] modeItems = new ModeMenuItem[3];
		IStatusControl statusControl;
		/// <summary>
		/// Id of the first non-IO device in the list given to InitControl; -1 means none has been
		/// seen, and once set it keeps its value on later InitControl calls.
		/// </summary>
		int defaultDeviceType = -1;
		DateTimePicker userDate;
		CheckBox userTimeFromSystem;
		DateTimePicker userTime;
		bool liveLogInUse;
		/// <summary>
		/// Indexes of the records added to the status grid by the last UpdateStatusControl pass,
		/// sent to the panel as the filter for operation 2.
		/// </summary>
		readonly List<int> filterPeripheralsList = new List<int>();
		/// <summary>
		/// Text of the live log setting read from the database in Show; LiveLogTooOld searches it
		/// for the listed version strings.
		/// </summary>
		string LiveOpsversion = string.Empty;
		TypeMaker typeMaker;
		/// <summary>
		/// Command menu for each non-IO device kind, built by AddCommandsMenu; a value can be null
		/// when the user may neither run commands nor edit options.
		/// </summary>
		Dictionary<ATSDevices, ContextMenuStrip> deviceItems = new Dictionary<ATSDevices, ContextMenuStrip>();

		/// <summary>
		/// Set only at the end of a successful InitControl; selection handlers return at once while
		/// it is false.
		/// </summary>
		bool initDataComplet = false;

		#endregion


		#region Public fields

		public Action<string> LogUserName;
		public EventHandler<EventUdDeviceFlagsChangedParameters> UpdateSelectedFlagsHandler;
		/// <summary>
		/// Outgoing channel for every command and log operation of this control; when it is null,
		/// PerformOperation and deviceCommand_Clicked send nothing.
		/// </summary>
		public EventHandler<EventUdDevicePerformOperationParameters> PerformOperationHandler;
		public EventHandler<EventUdDeviceLog> DeviceLogHandler;

		#endregion


		#region Private read-only fields

		private readonly IUdFailureLog FailureLog;
		private readonly IUdDbConnectionFactory ConnectionFactory;

		#endregion


		#region Private fields

		private int PluginId;
		private DeviceConfigReader XmlBasicProperties;
		private XmlLocationParser instanceXmlLocation;
		/// <summary>
		/// Permission check supplied by the host; InitControl and AddCommandsMenu use it to hide
		/// the log menu, the options entry and device commands.
		/// </summary>
		private readonly Predicate<UdPermissionType> m_isAuthorized;

		#endregion



		public CommandControl(
			IUdFailureLog failureLog, 
			IUdDbConnectionFactory dbConnectionFactory,
			Predicate<UdPermissionType> isAuthorized
			)
		{
			FailureLog = failureLog;
			ConnectionFactory = dbConnectionFactory;

			// InitializeComponent must run before InitializeUserTimeControl, because the latter
			// adds its pickers to setTimeToolStripMenuItem, which is created there.
			InitializeComponent();
			this.InitializeUserTimeControl();
			m_isAuthorized = isAuthorized;
		}


		#region Init control

		/// <summary>
		/// Requires typeMaker, which Show assigns before it calls InitControl; the log table
		/// columns are defined before AddLogColumns binds the grid to the table.
		/// </summary>
		private void Init()
		{
			typeSystemEvent = typeMaker.GetDefType("SystemEvent");
			typeSystemEventSource = typeMaker.GetDefType("SystemEventSource");
			typeSystemEventCategory = typeMaker.GetDefType("SystemEventCategory");

			this.dgvLog = new DataGridView();
			this.InitLogData();
			this.InitDataGrid();
			this.AddLogColumns();
		}

		#endregion

		/// <summary>
		/// Places the read-only, full-row-select log grid in panel3 and gives it the clear and copy
		/// context menu.
		/// </summary>
		private void InitDataGrid()
		{
			this.dgvLog.Dock = DockStyle.Fill;
			this.dgvLog.AllowUserToAddRows = false;
			this.dgvLog.AllowUserToDeleteRows = false;
			this.dgvLog.AllowUserToResizeRows = false;
			this.dgvLog.ReadOnly = true;
			this.dgvLog.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dgvLog.ContextMenuStrip = this.contextMenuData;
			this.panel3.Controls.Add(this.dgvLog);
		}

		/// <summary>
		/// Defines the table that AddRow fills: a time, the event and source codes, four
		/// tag/parameter pairs, a detail text and the derived Object, SystemEventCategory and Other
		/// text columns.
		/// </summary>
		private void InitLogData()
		{
			this.dtLog.Columns.Add("LogDateTime", typeof(DateTime));
			this.dtLog.Columns.Add("SystemEventCategory", typeof(string));
			this.dtLog.Columns.Add("Object", typeof(string));
			this.dtLog.Columns.Add("Other", typeof(string));

			this.dtLog.Columns.Add("System Event", typeof(int));
			this.dtLog.Columns.Add("System Event Source", typeof(int));

			this.dtLog.Columns.Add("Tag_1", typeof(int));
			this.dtLog.Columns.Add("Tag_1_Param", typeof(int));
			this.dtLog.Columns.Add("Tag_2", typeof(int));
			this.dtLog.Columns.Add("Tag_2_Param", typeof(int));
			this.dtLog.Columns.Add("Tag_3", typeof(int));
			this.dtLog.Columns.Add("Tag_3_Param", typeof(int));
			this.dtLog.Columns.Add("Tag_4", typeof(int));
			this.dtLog.Columns.Add("Tag_4_Param", typeof(int));

			this.dtLog.Columns.Add("DetailedDescription", typeof(string));
		}

		/// <summary>
		/// Only the time, Object and Description columns are visible; the codes, tags and detail
		/// text stay hidden but remain in each row for the copy command and for UpdateDataNewRow.
		/// </summary>
		private void AddLogColumns()
		{
			this.dgvLog.Columns.Clear();

			this.dgvLog.AddColumn(CultureResources.GetString("LogDateTime"), typeof(DateTime), "LogDateTime", true);
			this.dgvLog.AddColumn(CultureResources.GetString("Object"), typeof(string), "Object", true);
			NextRecordIndexColumn = this.dgvLog.AddColumn(CultureResources.GetString("Description"), typeof(string), "Other", true);
			this.dgvLog.AddColumn(CultureResources.GetString(string.Empty), typeof(int), "System Event", false);
			this.dgvLog.AddColumn(CultureResources.GetString(string.Empty), typeof(int), "System Event Source", false);
			this.dgvLog.AddColumn(CultureResources.GetString(string.Empty), typeof(int), "Tag_1", false);
			this.dgvLog.AddColumn(CultureResources.GetString(string.Empty), typeof(int), "Tag_1_Param", false);
			this.dgvLog.AddColumn(CultureResources.GetString(string.Empty), typeof(int), "Tag_2", false);
			this.dgvLog.AddColumn(CultureResources.GetString(string.Empty), typeof(int), "Tag_2_Param", false);
			this.dgvLog.AddColumn(CultureResources.GetString(string.Empty), typeof(int), "Tag_3", false);
			this.dgvLog.AddColumn(CultureResources.GetString(string.Empty), typeof(int), "Tag_3_Param", false);
			this.dgvLog.AddColumn(CultureResources.GetString(string.Empty), typeof(int), "Tag_4", false);
			this.dgvLog.AddColumn(CultureResources.GetString(string.Empty), typeof(int), "Tag_4_Param", false);
			this.dgvLog.AddColumn(CultureResources.GetString(string.Empty), typeof(int), "SystemEventCategory", false);
			DetailColumnIndex = this.dgvLog.AddColumn(CultureResources.GetString(string.Empty), typeof(string), "DetailedDescription", false);

			this.dgvLog.MultiSelect = true;
			this.dgvLog.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.dgvLog.ShowEditingIcon = false;
			this.dgvLog.ShowRowErrors = false;
			this.dgvLog.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.AllCells;
			this.dgvLog.AllowUserToResizeColumns = true;
			this.dgvLog.Font = new System.Drawing.Font(new FontFamily(GenericFontFamilies.SansSerif), 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));

			this.dgvLog.ReadOnly = true;
			this.dgvLog.DataSource = this.dtLog;
		}

		/// <summary>
		/// Maps the positions of the incoming record array to table columns: 0 source, 1 event, 2
		/// time, 3 to 6 tags 3 and 4 with their parameters, 7 detail text, 8 to 11 tags 1 and 2
		/// with their parameters.
		/// </summary>
		private void AddRow(EventUdDeviceControlViewChangedParameters e)
		{
			DataRow newRow = this.dtLog.NewRow();
			object[] objArray = (object[])e.ObjectValue;

			DateTime dateTime = (DateTime)objArray[2];
			// Year 1900 marks a time without a year. Such a time takes the year of the last record
			// that had a real year or, before any such record, the current year, so a record
			// stamped 1900 that follows one from year Y is shown in year Y.
			if (dateTime.Year == 1900)
			{
				if (!this.lastYear.HasValue)
				{
					dateTime = new DateTime(DateTime.Now.Year, dateTime.Month, dateTime.Day,
															dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);
				}
				else
				{
					dateTime = new DateTime(this.lastYear.Value, dateTime.Month, dateTime.Day,
															dateTime.Hour, dateTime.Minute, dateTime.Second, dateTime.Millisecond);
				}
			}
			else
			{
				this.lastYear = dateTime.Year;
			}
			newRow["LogDateTime"] = dateTime;
			newRow["System Event"] = objArray[1];
			newRow["System Event Source"] = objArray[0];
			newRow["Tag_1"] = objArray[8];
			newRow["Tag_1_Param"] = objArray[9];
			newRow["Tag_2"] = objArray[10];
			newRow["Tag_2_Param"] = objArray[11];
			newRow["DetailedDescription"] = objArray[7];
			newRow["Tag_3"] = objArray[3];
			newRow["Tag_3_Param"] = objArray[4];
			newRow["Tag_4"] = objArray[5];
			newRow["Tag_4_Param"] = objArray[6];

			this.UpdateDataNewRow(newRow);

			// Inserting at index 0 keeps the newest record at the top of the grid.
			this.dtLog.Rows.InsertAt(newRow, 0);
		}

		/// <summary>
		/// Builds the Description text from the four tag pairs: each tag code above 0 becomes
		/// "Name=Param, " using the SystemEventCategory enum, and the detail text is appended after
		/// ", ".
		/// </summary>
		private void UpdateDataNewRow(DataRow row)
		{
			// The "Object" text is the SystemEventSource name of the source code, and the category
			// text is the SystemEvent name of the event code.
			row["Object"] = System.Convert.ToString(Enum.GetName(this.typeSystemEventSource, (int)row["System Event Source"]));
			row["SystemEventCategory"] = System.Convert.ToString(Enum.GetName(this.typeSystemEvent, (int)row["System Event"]));

			string arrayTags = string.Empty;

			for (int i = 1; i < 5; i++)
			{
				if (System.Convert.ToInt32(row["Tag_" + i.ToString()]) > 0)
				{
					string nameTag = Enum.GetName(this.typeSystemEventCategory, System.Convert.ToInt32(row["Tag_" + i.ToString()]));
					string valueTag = System.Convert.ToString(row["Tag_" + i.ToString() + "_Param"]);
					arrayTags += String.Format("{0}={1}, ", nameTag, valueTag);
				}
			}

			arrayTags += ", " + row["DetailedDescription"].ToString();

			// Only trailing commas and spaces are removed, so with one tag named A with parameter
			// 10 and an empty detail text, "A=10, , " becomes "A=10".
			arrayTags = arrayTags.TrimEnd(new char[] { ',', ' ' });
			row["Other"] = arrayTags;
		}

		// delete  all log date
		private void clearLogToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try { this.dtLog.Rows.Clear(); }
			catch (Exception ex)
			{
				if (FailureLog.LogOn)
					FailureLog.Write(String.Format("Clear Log Error", ex));
			}
		}

		// copy seleted value row in log
		private void copyLogRowToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Copies the hidden detail text of each selected row, one per line; the final line
			// break is trimmed, and the clipboard data is kept after the application exits.
			string copyDataRow = string.Empty;
			foreach (DataGridViewRow row in this.dgvLog.SelectedRows)
			{
				copyDataRow += Convert.ToString(row.Cells[this.DetailColumnIndex].Value) + Environment.NewLine;
			}
			copyDataRow = copyDataRow.TrimEnd(Environment.NewLine.ToCharArray());
			Clipboard.SetDataObject(copyDataRow, true);
		}

		/// <summary>
		/// Adds extra operation parameters for two device kinds; for any other kind, or a command
		/// number these helpers do not handle, the array is empty.
		/// </summary>
		private object[] GetFilterParameters(ATSDevices deviceType, int action)
		{
			List<object> parameters = new List<object>();
			switch (deviceType)
			{
				case ATSDevices.KeyCardReader2:
					GetLogInitParameters(parameters, action);
					break;
				case ATSDevices.LiveLog:
					GetLiveLogInitParameters(parameters, action);
					break;
			}
			return parameters.ToArray();
		}

		/// <summary>
		/// Command 3 of this device kind carries the minutes chosen in the user time menu, narrowed
		/// to a short.
		/// </summary>
		private void GetLogInitParameters(IList<object> parameters, int action)
		{
			if (action == 3)
			{
				parameters.Add((short)this.userTimeMenu.GetMinutes());
			}
		}

		/// <summary>
		/// Command 2 of the live log device carries the duration menu's minutes-mode flag followed
		/// by its display index.
		/// </summary>
		private void GetLiveLogInitParameters(IList<object> parameters, int action)
		{
			if (action == 2)
			{
				parameters.Add(this.liveLogDurationMenu.IsMinutesMode());
				parameters.Add(this.liveLogDurationMenu.GetDisplayIndex());
			}
		}

		/// <summary>
		/// Wired to the set-index menu item: the index typed in txtIndexLog goes out as Log
		/// operation 1. Empty or non-numeric text makes Convert.ToInt32 throw, and that case is
		/// logged when logging is on.
		/// </summary>
		private void setTimeToolStripMenuItem_Click(object sender, EventArgs e)
		{

			try
			{
				int ixLocationOption = Convert.ToInt32(this.txtIndexLog.Text);
				this.PerformOperation(ATSDevices.Log, 1, ixLocationOption);
			}
			catch (Exception)
			{
				if (FailureLog.LogOn)
					FailureLog.Write(String.Format("Reset Time Error", e));
			}
		}
		private void enableLiveLogToolStripMenuItem_Click(object sender, EventArgs e)
		{

			try
			{
				// The enable item is disabled before the request is sent; InitControl sets it from
				// liveLogInUse again.
				this.enableLiveLogToolStripMenuItem.Enabled = false;
				this.PerformOperation(ATSDevices.Log, 5, 0);
			}
			catch (Exception)
			{
				if (FailureLog.LogOn)
					FailureLog.Write(String.Format("Enable LiveLog Error", e));
			}
		}
		// set time
		private void txtTime_DropDown(object sender, EventArgs e)
		{
			// txtTime holds the text written by UpdateTime with the current culture, and
			// Convert.ToDateTime reads it back with the same culture, so the pickers open on the
			// displayed panel time.
			if (txtTime.Text == string.Empty)
				return;
			userDate.Value = Convert.ToDateTime(txtTime.Text);
			userTime.Value = Convert.ToDateTime(txtTime.Text);
		}
		/// <summary>
		/// Combines the date part of the date picker with the hour, minute and second of the time
		/// picker, dropping milliseconds, and sends the result as Log operation 0; the SendTo item
		/// of the set-time menu calls it.
		/// </summary>
		private void userTime_ValueChanged(object sender, EventArgs e)
		{
			DateTime d = userDate.Value;
			DateTime t = userTime.Value;
			DateTime dt = new DateTime(d.Year, d.Month, d.Day, t.Hour, t.Minute, t.Second);
			try
			{
				this.PerformOperation(ATSDevices.Log, 0, dt);
			}
			catch (Exception)
			{
				if (FailureLog.LogOn)
					FailureLog.Write(String.Format("Set Time Error", e));
			}
		}
		private void setApplicationOptionsToolStripMenuItem_Click(object sender, EventArgs e)
		{
			// Sends the minutes from the user time menu as Log operation 3.
			int earliestTime = this.userTimeMenu.GetMinutes();
			try
			{
				this.PerformOperation(ATSDevices.Log, 3, earliestTime);
			}
			catch (Exception)
			{
				if (FailureLog.LogOn)
					FailureLog.Write(String.Format("Set Log Application Options Error", e));
			}
		}
		private void stopLiveLogToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				this.PerformOperation(ATSDevices.Log, 4, 0);
			}
			catch (Exception)
			{
				if (FailureLog.LogOn)
					FailureLog.Write(String.Format("Stop LiveLog Error", e));
			}
		}
		private void disableLogToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				this.PerformOperation(ATSDevices.Log, 6, 0);
			}
			catch (Exception)
			{
				if (FailureLog.LogOn)
					FailureLog.Write(String.Format("Disable Log Error", e));

			}
		}
		private void copyLogToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				this.PerformOperation(ATSDevices.Log, 7, 0);
			}
			catch (Exception)
			{
				if (FailureLog.LogOn)
					FailureLog.Write(String.Format("Copy Log Error", e));
			}
		}
		private void reviewCurrentLogDataToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.ReviewData(SetOperation.ReviewCurrent);
		}
		private void reviewAllDataToolStripMenuItem_Click(object sender, EventArgs e)
		{
			this.ReviewData(SetOperation.ReviewAll);
		}

		/// <summary>
		/// When the live-on button is enabled and the live-off button is not, the dialog asks
		/// first; on OK, Log operation 8 is sent and the buttons swap before the review, while on
		/// cancel nothing is sent. In any other button state the review is sent at once.
		/// </summary>
		private void ReviewData(SetOperation operation)
		{
			if (liveOnToolStripButton.Enabled && !liveOnOffToolStripButton.Enabled)
			{
				using (RunLiveLogDialog dlg = new RunLiveLogDialog())
				{
					if (dlg.ShowDialog() == DialogResult.OK)
					{
						this.PerformOperation(ATSDevices.Log, 8, 0);
						liveOnToolStripButton.Enabled = false;
						liveOnOffToolStripButton.Enabled = true;
						this.PerformOperation(ATSDevices.Log, (int)operation);
					}
				}
			}
			else
				this.PerformOperation(ATSDevices.Log, (int)operation);
		}

		/// <summary>
		/// Runs once Show has loaded the device data, and again on later calls; any exception,
		/// including an empty device list reaching statusDeviceDataList[0], is logged and shown,
		/// and the method returns false.
		/// </summary>
		public bool InitControl(List<StatusDeviceData> statusDeviceDataList, Types types, PanelVersion panelVersion)
		{
			try
			{
				this.miLogDev.Visible = m_isAuthorized(UdPermissionType.DeviceManagement);
				this.tsmiSetOptions.Visible = m_isAuthorized(UdPermissionType.Options);
				this.statusDeviceDataList = statusDeviceDataList;
				// The status grid and log grid are created only on the first call; later calls
				// reuse them.
				if (this.statusControl == null)
					this.CreateStatusControl(null);
				if (this.dgvLog == null)
					this.Init();
				Image imgPass = EmbeddedResourceLoader.LoadBitmap
												(this.GetType(), "Classic.Control.Images.PassindicatorImage.bmp");

				Image imgFail = EmbeddedResourceLoader.LoadBitmap
												(this.GetType(), "Classic.Control.Images.FailindicatorImage.bmp");

				Image imgAlert = EmbeddedResourceLoader.LoadBitmap
													(this.GetType(), "Classic.Control.Images.WaitingindicatorImage.bmp");

				this.statusControl.SetStatusImages(imgPass, imgFail, imgAlert);

				if (this.lists == null)
					this.lists = new CheckListHost(this.ucToolStripLiveLog);
				List<DeviceMenuItem> treeItems = new List<DeviceMenuItem>();
				// Clears the IO indicator panel and the per-kind menus before rebuilding them, so
				// a repeated call does not keep entries from the previous list.
				this.deviceSelectListBox.Controls.Clear();
				this.deviceItems.Clear();
				for (int i = 0; i < statusDeviceDataList.Count; i++)
				{
					// IO entries become labelled status indicators; every other kind gets a
					// selection item and a command menu. Two entries with the same Id make
					// deviceItems.Add throw.
					if (statusDeviceDataList[i].Id == (int)ATSDevices.IO)
						this.AddDeviceStatus(statusDeviceDataList[i], CultureResources.GetString("IO"));
					else
					{
						DeviceMenuItem item = new DeviceMenuItem(statusDeviceDataList[i].Id, statusDeviceDataList[i].Name);
						treeItems.Add(item);

						ContextMenuStrip menu = AddCommandsMenu
								((ATSDevices)statusDeviceDataList[i].Id, statusDeviceDataList[i].CommandList);
						this.deviceItems.Add((ATSDevices)statusDeviceDataList[i].Id, menu);

						if (this.defaultDeviceType == -1)
							this.defaultDeviceType = statusDeviceDataList[i].Id;
					}
				}
				this.lists.SetDeviceItems(treeItems);
				this.modeItems[2] = new ModeMenuItem(ListMode.All, CultureResources.GetString("UserLocation"));
				this.modeItems[1] = new ModeMenuItem(ListMode.Seperated, CultureResources.GetString("ConfigurationLocation"));
				// Index 0 holds the Enable mode, which matches the initial locationType set just
				// below.
				this.modeItems[0] = new ModeMenuItem(ListMode.Enable, CultureResources.GetString("ConfiguredUsers"));
				this.lists.SetModeItems(this.modeItems);
				this.locationType = ListMode.Enable;
				this.lists.SetMin(null);
				this.lists.SetMax(null);

				// The location check list is first filled from the first entry of the list,
				// whatever its kind.
				this.RefreshStatusControl(statusDeviceDataList[0]);
				this.lists.SetCheckListVisible(false);
				this.enableLiveLogToolStripMenuItem.Enabled = this.liveLogInUse;
				DeviceStatusForm.LoadSavedStatus(statusDeviceDataList);
				// Shows the default device kind, which also sets deviceType; the following
				// deviceItems lookup throws when that kind has no menu entry, for example when
				// every entry was IO and the kind is still -1.
				this.UpdateStatusControl((ATSDevices)this.defaultDeviceType, this.locationType, null);
				this.timer.Enabled = true;
				// Each call adds another user time item to the current log data menu.
				this.currentLogDataToolStripMenuItem.DropDownItems.Add(this.userTimeMenu.CreateMenuItem());
				this.statusControl.SetContextMenu(this.deviceItems[this.deviceType]);
				// From here on, the selection handlers act on events.
				this.initDataComplet = true;
				// The router receives the delegate held in PerformOperationHandler at this moment;
				// assigning the field again later does not change what the router holds.
				this.viewRouter.Initialize(PerformOperationHandler);

				return true;
			}
			catch (Exception ex)
			{
				if (this.FailureLog.LogOn)
					this.FailureLog.Write(String.Format("Init Control Error: statusDataSetList = {0} types = {1} panelVersion = {2} e = {3}", statusDeviceDataList, types, panelVersion, ex));
				MessageBox.Show(ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Returns null when the user may neither run commands nor edit options. Commands appear
		/// only with the DeviceManagement permission and a non-empty list, and the Options entry
		/// only with the Options permission.
		/// </summary>
		private ContextMenuStrip AddCommandsMenu(ATSDevices deviceKind, List<IdName> commandList)
		{
			ContextMenuStrip commandMenu;
			bool containsCommands = m_isAuthorized(UdPermissionType.DeviceManagement) ? (commandList != null && commandList.Count > 0) : false;
			bool options = m_isAuthorized(UdPermissionType.Options);

			if (containsCommands == false && options == false)
				return null;

			commandMenu = new ContextMenuStrip();
			// The device kind is stored on the menu, and item.Owner.Tag is that same menu, so
			// deviceCommand_Clicked reads the kind back from the clicked item's owner; each
			// command item keeps its IdName.
			commandMenu.Tag = deviceKind;
			commandMenu.Opening += this.deviceCommandsDropdown_Opening;
			commandMenu.Opened += this.deviceCommandsDropdown_Opened;
			commandMenu.Closed += this.deviceCommandsDropdown_Closed;

			if (containsCommands)
			{
				foreach (IdName idName in commandList)
				{
					ToolStripItem menuItem = commandMenu.Items.Add(idName.Name, null, new EventHandler(this.deviceCommand_Clicked));
					menuItem.Owner.Tag = deviceKind;
					menuItem.Tag = idName;
				}

				switch (deviceKind)
				{
					case ATSDevices.KeyCardReader2:
						commandMenu.Items.Add(new ToolStripSeparator());
						commandMenu.Items.Add(this.userTimeMenu.CreateMenuItem());
						break;
					case ATSDevices.LiveLog:
						commandMenu.Items.Add(new ToolStripSeparator());
						commandMenu.Items.Add(this.liveLogDurationMenu.CreateMenuItem());
						break;
					// For other kinds a separator is added only when an Options entry will follow
					// the commands.
					default:
						if (options)
							commandMenu.Items.Add(new ToolStripSeparator());
						break;
				}

			}
			if (options)
			{
				// The Options entry has no Tag, so deviceCommands_Opening leaves it enabled even
				// when no row is selected.
				commandMenu.Items.Add(CultureResources.GetString("Options"), null, new EventHandler(this.options_Clicked));
			}

			return commandMenu;
		}

		private void deviceCommandsDropdown_Opening(object sender, CancelEventArgs e)
		{
			this.deviceCommands_Opening(sender);
		}

		private void deviceCommandsDropdown_Opened(object sender, EventArgs e)
		{
			this.menuClosed = false;
		}

		private void deviceCommandsDropdown_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			this.menuClosed = true;
		}

		/// <summary>
		/// Builds one request from the clicked menu item: the device kind from the menu, the
		/// command from the item's IdName, the extra parameters from GetFilterParameters and the
		/// selected status rows.
		/// </summary>
		private void deviceCommand_Clicked(object sender, EventArgs e)
		{
			int deviceKind, commandId;
			int[] rows_indexes;
			 
			ToolStripItem menuItem = sender as ToolStripItem;
			try
			{
				if (PerformOperationHandler != null)
				{
					deviceKind = (int)menuItem.Owner.Tag;
					commandId = (menuItem.Tag as IdName).Id;
					object[] parameters = GetFilterParameters((ATSDevices)deviceKind, commandId);

					rows_indexes = statusControl.GetSelectedRows();

					// For device kind 2 with command 1 or 2 the selected record numbers pass
					// through LiveLog_SelectedIndexCorrection before they are sent.
					if ((deviceKind == 2) && (commandId == 1 || commandId == 2))
					{
						rows_indexes = LiveLog_SelectedIndexCorrection(rows_indexes);
					}

					EventUdDevicePerformOperationParameters param = new EventUdDevicePerformOperationParameters(
							this.PluginId,
							deviceKind,
							commandId,
							rows_indexes,
							0,
							parameters
					);

					PerformOperationHandler(null, param);
				}
			}
			catch (Exception ex)
			{
				if (this.FailureLog.LogOn)
					this.FailureLog.Write(String.Format("Device Command fault: {0}", ex));
				MessageBox.Show(ex.Message);
			}

		}

		//check if the live log is in use
		private bool DBLog_isLiveLog_InUse()
		{
			using (IDbConnection conn = this.ConnectionFactory.CreateConnection())
			{
				using (IDbCommand cmd = conn.CreateCommand())
				{

					string SQLStatement1 = String.Format(@"SELECT Value FROM [dbo].[PerformDeviceOperationScript]
               WHERE DeviceKindId=2 AND CommandId=1 AND NodeId={0}", PluginId);
					int response = (int)DBMgr.GetSingleValuesArray(cmd, SQLStatement1)[0];
					switch (response)
					{
						case 1:
						case 2:
							return true;
						default:
							return false;
					}
				}
			}
		}

		//get the live log version in use as string
		private string DBLog_isLiveLog_InUse_String()
		{
			using (IDbConnection conn = this.ConnectionFactory.CreateConnection())
			{
				using (IDbCommand cmd = conn.CreateCommand())
				{

					string SQLStatement1 = String.Format(@"SELECT Value FROM [dbo].[PerformDeviceOperationScript]
				 WHERE DeviceKindId=2 AND CommandId=1 AND NodeId={0}", PluginId);
					return (DBMgr.GetSingleValuesArray(cmd, SQLStatement1)[0]).ToString();

				}
			}
		}

		//subtract 1 from each record number if the live log firmware is too old
		private int[] LiveLog_SelectedIndexCorrection(int[] selected_rows_index)
		{
			int[] new_selected_rows_index = (int[])selected_rows_index.Clone();
			if (LiveLogTooOld() == true)
			{
				for (int i = 0; i < new_selected_rows_index.Length; i++)
				{
					new_selected_rows_index[i] = (new_selected_rows_index[i]) - 1;
				}
			}
			return new_selected_rows_index;
		}

		//determine if the live log firmware version is one of the excluded versions
		private bool LiveLogTooOld()
		{
			List<string> fw_verion_to_exclude = new List<string>();
			fw_verion_to_exclude.Add("6.0");
			fw_verion_to_exclude.Add("6.0.1");
			fw_verion_to_exclude.Add("5.2");
			fw_verion_to_exclude.Add("5.2.1");
			fw_verion_to_exclude.Add("6.1");

			//that string contains any of these
			foreach (string i in fw_verion_to_exclude)
			{
				if (LiveOpsversion.Contains(i))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Performs an operation.
		/// </summary>
		/// <param name="deviceType">A <see cref="ATSDevices"/> device type.</param>
		/// <param name="operation">A <see cref="System.Int32"/> operation.</param>
		/// <param name="parameters">A <see cref="System.Object"/> array of parameters.</param>
		private void PerformOperation(ATSDevices deviceType, int operation, params object[] parameters)
		{
			try
			{
				if (this.PerformOperationHandler != null)
					this.PerformOperationHandler(null, new EventUdDevicePerformOperationParameters(
							this.PluginId, (int)deviceType, operation, statusControl.GetSelectedRows() ?? new int[] { }, 0, parameters));
			}
			catch (Exception ex)
			{
				if (this.FailureLog.LogOn)
					this.FailureLog.Write(String.Format("Perform Operation Error : deviceType = {0} operation = {1} parameters = {2} e = {3}", deviceType, operation, parameters, ex));
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Returns the entity definitions for the node's panel model and firmware version, or null
		/// for a null node.
		/// </summary>
		private String LoadDeviceDefinitions(DeviceItemData node)
		{
			if (node == null)
				return null;
			return PanelModelData.ValueOf((PanelModel)node.Model).GetEntitiesDefinition(node.FwVersion);
		}

		/// <summary>
		/// Only devices that name a database table get their record list loaded.
		/// </summary>
		private void LoadStatusDeviceDataList(List<StatusDeviceData> statusDeviceDataList, XmlBasicPropertyParser inherited)
		{
			foreach (StatusDeviceData statusDeviceData in statusDeviceDataList)
				if (statusDeviceData.TableName != null)
					LoadDeviceList(statusDeviceData, inherited);
		}

		/// <summary>
		/// Returns null for kinds other than Relay, Input and AccessDoor. Otherwise it maps a
		/// display name to each location range in the parsed location schema. Entries that produce
		/// the same name make Add throw.
		/// </summary>
		private Dictionary<String, DeviceLocation> LoadDeviceLocationMap(String deviceKind, int nodeId, bool skipEmpty)
		{
			DeviceLocation[] locations;
			int i, j;

			Dictionary<String, DeviceLocation> locationMap = new Dictionary<String, DeviceLocation>();

			locations = null;
			if (deviceKind.Equals("Relay", StringComparison.InvariantCultureIgnoreCase))
				locations = this.instanceXmlLocation.Get("Relay_XML_Schema");
			else if (deviceKind.Equals("Input", StringComparison.InvariantCultureIgnoreCase))
				locations = this.instanceXmlLocation.Get("Input_XML_Schema");
			else if (deviceKind.Equals("AccessDoor", StringComparison.InvariantCultureIgnoreCase))
				locations = this.instanceXmlLocation.Get("AccessDoor_XML_Schema");
			else
				return null;

			bool foundEntry = false;
			// Normal and Expansion locations become one range each; hosted and field connections
			// become one range per connected device number, from 1 to DeviceNo.
			for (i = 0; i < locations.Length; i++)
			{
				switch (locations[i].Location)
				{
					case ELocation.Normal:
						{
							DeviceLocation location = new DeviceLocation
							(
									locations[i].Location,
									0,
									locations[i].ItemsCount,
									locations[i].StartGlobalNo,
									0
							);
							locationMap.Add(CultureResources.GetString("Normal"), location);
							break;
						}
					case ELocation.Expansion:
						{
							DeviceLocation location = new DeviceLocation
							(
									locations[i].Location,
									0,
									locations[i].ItemsCount,
									locations[i].StartGlobalNo,
									0
							);
							locationMap.Add(CultureResources.GetString("Expansion"), location);
							break;
						}
					case ELocation.HostedConnection:
						{
							// Reads the host number and name of each active external device of
							// this node, sorted by host number.
							StringBuilder whereClause = new StringBuilder("Status & 1 = 1");
							whereClause.Append(" AND NodeId = ");
							whereClause.Append(nodeId.ToString());
							String sqlHost = SqlCommandBuilder.BuildSelectSQLCommand
							(
									"ExternalDevicesView",
									"HostDeviceNo, HostName",
									whereClause.ToString(),
									"HostDeviceNo"
							);
							List<object[]> hostedConnections;
							using (IDbConnection conn = this.ConnectionFactory.CreateConnection())
							{
								using (IDbCommand cmd = conn.CreateCommand())
								{
									hostedConnections = DBMgr.GetArray(cmd, sqlHost);
								}
							}
							// Connection j starts (j - 1) * ItemsCount items after StartGlobalNo:
							// with ItemsCount 8 and StartGlobalNo 17, connection 3 covers numbers
							// from 33, and its second range starts at SecondGlobalNo + 16.
							for (j = 1; j <= locations[i].DeviceNo; j++)
							{
								String hostName = String.Empty;
								foreach (object[] hostedConnection in hostedConnections)
								{
									int deviceNo = Convert.ToInt32(hostedConnection[0], CultureInfo.InvariantCulture);
									if (j == deviceNo)
									{
										foundEntry = true;
										hostName = hostedConnection[1].ToString();
										break;
									}
								}


								// With skipEmpty true, which is how LoadDeviceList calls it, every
								// connection number gets an entry and the host name stays empty
								// when no external device matches.
								if (foundEntry | skipEmpty)
								{
									DeviceLocation location = new DeviceLocation
									(
											locations[i].Location,
											j,
											locations[i].ItemsCount,
											(j - 1) * locations[i].ItemsCount + locations[i].StartGlobalNo,
											locations[i].SecondGlobalNo + (j - 1) * locations[i].ItemsCount
									);

									String locationName = String.Format(CultureResources.GetString("HostedConnections"), j, hostName);
									locationMap.Add(locationName, location);
									// Reset after each entry so that a match for one connection
									// number does not carry over to the next.
									foundEntry = false;
								}
							}
						}
						break;

					case ELocation.FieldObjectConnection:
						{
							StringBuilder whereClause = new StringBuilder("Status & 1 = 1");
							whereClause.Append(" AND NodeId = ");
							whereClause.Append(nodeId.ToString());
							String sqlField = SqlCommandBuilder.BuildSelectSQLCommand
							(
									"ExternalDevicesView",
									"DeviceNo, Name",
									whereClause.ToString(),
									"DeviceNo"
							);
							List<object[]> filedObjectConnections;
							using (IDbConnection conn = this.ConnectionFactory.CreateConnection())
							{
								using (IDbCommand cmd = conn.CreateCommand())
								{
									// Same pattern as the hosted case, but with device numbers and
									// names, and without a second range.
									filedObjectConnections = DBMgr.GetArray(cmd, sqlField);
								}
							}

							for (j = 1; j <= locations[i].DeviceNo; j++)
							{

								String deviceName = String.Empty;
								foreach (object[] filedObjectConnection in filedObjectConnections)
								{
									int deviceNo = Convert.ToInt32(filedObjectConnection[0], CultureInfo.InvariantCulture);

									if (j == deviceNo)
									{
										foundEntry = true;
										deviceName = filedObjectConnection[1].ToString();
										break;
									}
								}

								if (foundEntry | skipEmpty)
								{
									DeviceLocation location = new DeviceLocation
										(
												locations[i].Location,
												j,
												locations[i].ItemsCount,
												locations[i].StartGlobalNo + (j - 1) * locations[i].ItemsCount,
												0
										);
									String locationName = String.Format(CultureResources.GetString("FieldObjectConnections"), j, deviceName);
									locationMap.Add(locationName, location);
									foundEntry = false;
								}
							}
						}
						break;
					default:
						break;

				}
			}
			return locationMap;
		}

		/// <summary>
		/// Fills deviceData with one record per index from 1 to the device count in the
		/// definitions, and with location ranges numbered from 1 in the map's enumeration order.
		/// </summary>
		private void LoadDeviceList(StatusDeviceData deviceData, XmlBasicPropertyParser dataSet)
		{
			String deviceTypeName;
			deviceData.DeviceList = new List<RecordData>();

			deviceTypeName = Enum.GetName(typeof(ATSDevices), deviceData.Id);
			Dictionary<String, DeviceLocation> locationsMap = this.LoadDeviceLocationMap(deviceTypeName, this.PluginId, true);

			if (locationsMap != null)
			{
				deviceData.LocationList = new List<LocationData>();
				int locationId = 1;
				foreach (KeyValuePair<String, DeviceLocation> location in locationsMap)
				{
					LocationData locationData = new LocationData();
					locationData.Id = locationId;
					locationData.Min = location.Value.StartGlobalNo;
					// A range holds ItemsCount numbers from its start: a start of 17 with 8 items
					// gives Min 17 and Max 24.
					locationData.Max = location.Value.StartGlobalNo + location.Value.ItemsCount - 1;
					// A second range is set only when SecondGlobalNo is above 0; otherwise Min2
					// and Max2 stay at their defaults.
					if (location.Value.SecondGlobalNo > 0)
					{
						locationData.Min2 = location.Value.SecondGlobalNo;
						locationData.Max2 = location.Value.SecondGlobalNo + location.Value.ItemsCount - 1;
					}
					locationData.Name = location.Key.ToString();
					deviceData.LocationList.Add(locationData);
					locationId++;
				}
			}
			IDictionary<int, String> indexNameMap;
			// Logic blocks take their names from the calendar query; other kinds take them from
			// their own table.
			if (deviceData.Id == (int)ATSDevices.LogicBlock)
				indexNameMap = this.GetCalendarNameMap();
			else
				indexNameMap = this.GetDbDeviceTableInfo(deviceData);

			String xmlName;

			int deviceTypeCount;
			dataSet.GetDeviceData(deviceTypeName, out xmlName, out deviceTypeCount);

			deviceData.Min = 1;
			deviceData.Max = deviceTypeCount;

			for (int i = 1; i <= deviceTypeCount; i++)
			{
				String deviceName;
				// A record is enabled exactly when its index was returned by the name query;
				// records that are absent get an empty name.
				bool deviceEnable = indexNameMap.TryGetValue(i, out deviceName);

				RecordData recordData = new RecordData();
				recordData.Index = i;
				recordData.Name = deviceName ?? String.Empty;
				recordData.Enable = deviceEnable;
				recordData.Show = true;

				deviceData.DeviceList.Add(recordData);
			}
		}

		/// <summary>
		/// Reads the index and name columns named by deviceData from its table for rows of this
		/// node that have bit 1 of Status set; an index returned twice makes Add throw.
		/// </summary>
		private IDictionary<int, String> GetDbDeviceTableInfo(StatusDeviceData deviceData)
		{
			using (IDbConnection conn = this.ConnectionFactory.CreateConnection())
			{
				using (IDbCommand cmd = conn.CreateCommand())
				{
					String sql = String.Format
									  (@"
                    SELECT {0},{1}
                    FROM {2}
                    WHERE Status & 1  = 1
                        AND NodeId = {3}
                    ", deviceData.IndexField, deviceData.NameField, deviceData.TableName, this.PluginId);

					List<object[]> otherDeivesdeTables = DBMgr.GetArray(cmd, sql);

					Dictionary<int, String> deviceEnabledNamesMap = new Dictionary<int, String>();
					foreach (object[] deivecTableInfo in otherDeivesdeTables)
					{
						var id = (int)deivecTableInfo[0];
						var name = deivecTableInfo[1].ToString();

						deviceEnabledNamesMap.Add(id, name);
					}
					return deviceEnabledNamesMap;
				}
			}
		}

		/// <summary>
		/// Builds a display name for each calendar number from the query and columns named by
		/// string resources, with the node id as a parameter.
		/// </summary>
		private IDictionary<int, String> GetCalendarNameMap()
		{
			using (IDbConnection connection = this.ConnectionFactory.CreateConnection())
			{
				using (IDbCommand command = connection.CreateCommand())
				{
					command.CommandText = StringResources.Get(492853048);
					command.AddParameter("@NodeId", DbType.Int32).Value = this.PluginId;

					using (IDataReader reader = command.ExecuteReader())
					{
						int CalendarNoIndex = reader.GetOrdinal("CalendarNo");
						int NameIndex = reader.GetOrdinal("Name");
						int[] infoIndexes = new int[]
						{
							reader.GetOrdinal(StringResources.Get(492851616)),
							reader.GetOrdinal(StringResources.Get(492851625)),
							reader.GetOrdinal(StringResources.Get(492851614)),
							reader.GetOrdinal(StringResources.Get(492851591)),
							reader.GetOrdinal(StringResources.Get(492851596)),
							reader.GetOrdinal(StringResources.Get(492851573)),
							reader.GetOrdinal(StringResources.Get(492851578)),
							reader.GetOrdinal(StringResources.Get(492851555))
						};

						var calendarNameMap = new Dictionary<int, String>();
						while (reader.Read())
						{
							var CalendarNo = reader.GetInt32(CalendarNoIndex);
							var Name = reader.IsDBNull(NameIndex) ? String.Empty : reader.GetString(NameIndex);

							// text and numeric values alternate in the information columns
							var arrayOfObject = new string[infoIndexes.Length];
							// Information columns at even positions are read as strings and those
							// at odd positions as integers; a null value stays null.
							for (int i = 0; i < infoIndexes.Length; i++)
							{
								if (reader.IsDBNull(infoIndexes[i]))
									arrayOfObject[i] = null;
								else if (i % 2 == 0)
									arrayOfObject[i] = reader.GetString(infoIndexes[i]);
								else
									arrayOfObject[i] = reader.GetInt32(infoIndexes[i]).ToString();
							}
							// Values that are null or blank are skipped: "A", 3 and six nulls give
							// "A, 3", shown as "A, 3 (Name)"; with nothing left the plain Name is
							// used.
							var join4LogicBlockInfo = String.Join(", ", arrayOfObject.Where(p => !String.IsNullOrWhiteSpace(p)));

							var deviceInfo = !String.IsNullOrWhiteSpace(join4LogicBlockInfo)
									? String.Format("{0} ({1})", join4LogicBlockInfo, Name).Trim()
									: Name;
							calendarNameMap.Add(CalendarNo, deviceInfo);
						}
						return calendarNameMap;
					}
				}
			}
		}


		/// <summary>
		/// Updates the device flags.
		/// </summary>
		/// <param name="deviceType">A <see cref="ATSDevices"/> device type.</param>
		/// <param name="deviceIndex">A <see cref="System.Int32"/> device index.</param>
		/// <param name="deviceFlags">A dictionary of device flags.</param>
		public void UpdateDeviceFlags(ATSDevices deviceType, int deviceIndex, IDictionary<String, bool> deviceFlags)
		{
			try
			{
				// Runs on the UI thread through Invoke when called from another thread. Controls
				// whose name equals the device index are searched among all children, and each is
				// marked active for the first true flag whose key matches its Tag, ignoring case;
				// false flags change nothing here.
				MethodInvoker updateFlags = delegate()
				{
					Control[] resultControls = this.deviceSelectListBox.Controls.Find(deviceIndex.ToString(), true);
					foreach (Control control in resultControls)
					{
						foreach (KeyValuePair<String, Boolean> pair in deviceFlags)
						{
							if (pair.Key.Equals(control.Tag.ToString(), StringComparison.CurrentCultureIgnoreCase) && pair.Value == true)
							{
								StatusIndicator indicator = control as StatusIndicator;
								if (indicator != null)
									indicator.MarkActive();
								control.Refresh();
								break;
							}
						}
					}
				};
				if (this.InvokeRequired)
					this.Invoke(updateFlags);
				else
					updateFlags.Invoke();
			}
			catch (Exception ex)
			{

				if (this.FailureLog.LogOn)
					this.FailureLog.Write(String.Format("Update Device Flags Error: deviceType = {0} deviceIndex = {1} deviceFlags = {2} e = {3}", deviceType, deviceIndex, deviceFlags, ex));

				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Updates the time.
		/// </summary>
		/// <param name="timeSpan">A <see cref="System.TimeSpan"/> time.</param>
		/// <param name="startMonth">A <see cref="System.Int32"/> start month.</param>
		/// <param name="startWeek">A <see cref="System.Int32"/> start week.</param>
		/// <param name="endMonth">A <see cref="System.Int32"/> end month.</param>
		/// <param name="endWeek">A <see cref="System.Int32"/> end week.</param>
		/// <param name="utc">A <see cref="System.Int32"/> utc.</param>
		public void UpdateTime(TimeSpan timeSpan, int startMonth, int startWeek, int endMonth, int endWeek, int utc)
		{
			// Shows the local clock plus the panel offset, written with the current culture;
			// txtTime_DropDown parses this text back.
			DateTime dl = System.DateTime.Now.Add(timeSpan);
			txtTime.Text = Convert.ToString(dl);
		}

		/// <summary>
		/// Cancelleds the specified reason.
		/// </summary>
		/// <param name="reason">A <see cref="System.Exception"/> reason.</param>
		public void Cancelled(Exception reason)
		{
			
		}

		/// <summary>
		/// Builds the set-time menu: the system-time check box at the top, then the date picker,
		/// the time picker and a SendTo item that sends the chosen time. The pickers start disabled
		/// because the check box starts checked.
		/// </summary>
		private void InitializeUserTimeControl()
		{
			this.userTimeFromSystem = new CheckBox();
			this.userTimeFromSystem.Text = Resources2.GetTitleText();
			this.userTimeFromSystem.Checked = true;
			this.userTimeFromSystem.CheckedChanged += ch_CheckedChanged;
			this.userTimeFromSystem.BackColor = Color.Transparent;

			this.userDate = new DateTimePicker();
			this.userDate.Format = DateTimePickerFormat.Short;
			this.userDate.ShowUpDown = true;
			this.userDate.Enabled = false;
			ToolStripControlHost opTimeDate = new ToolStripControlHost(this.userDate);
			opTimeDate.Name = "opTimeDate";
			this.setTimeToolStripMenuItem.DropDownItems.Add(opTimeDate);

			this.userTime = new DateTimePicker();
			this.userTime.Format = DateTimePickerFormat.Time;
			this.userTime.ShowUpDown = true;
			this.userTime.Enabled = false;
			ToolStripControlHost opTime = new ToolStripControlHost(this.userTime);
			opTime.Name = "opTime";
			this.setTimeToolStripMenuItem.DropDownItems.Add(opTime);

			this.setTimeToolStripMenuItem.DropDownItems.Insert(0, new ToolStripControlHost(this.userTimeFromSystem));
			this.setTimeToolStripMenuItem.DropDownItems.Add(CultureResources.GetString("SendTo")).Click += new System.EventHandler(this.userTime_ValueChanged);

		}

		/// <summary>
		/// The pickers can be edited only while the system-time box is unchecked; checking it
		/// reloads them with the current time.
		/// </summary>
		private void miSendTime_Click()
		{

			var value = this.userTimeFromSystem.Checked;

			this.userTime.Enabled = !value;
			this.userDate.Enabled = !value;

			if (value == true)
			{
				this.LoadCurrentTime();
			}
		}
		/// <summary>
		/// Called from the one-second timer while the system-time box is checked, so the pickers
		/// follow the clock.
		/// </summary>
		private void LoadCurrentTime()
		{
			DateTime dateTime = DateTime.Now;

			this.userDate.Value = dateTime;
			this.userTime.Value = dateTime;
		}

		/// <summary>
		/// Adds a title label and one indicator per status, with the status Id as Tag;
		/// UpdateDeviceFlags and EnableControlTree compare flag keys with that Tag. This variant
		/// marks every indicator active at once.
		/// </summary>
		private void AddIODeviceStatus(StatusDeviceData statusDeviceData)
		{
			Label label = new Label();
			label.Text = CultureResources.GetString("IO");
			label.AutoSize = true;
			this.deviceSelectListBox.Controls.Add(label);
			foreach (StatusData statusData in statusDeviceData.DeviceStatusList)
			{
				StatusIndicator indicator = new StatusIndicator();
				indicator.Text = statusData.Name;
				indicator.Tag = statusData.Id;
				this.deviceSelectListBox.Controls.Add(indicator);
				indicator.MarkActive();
			}
		}

		private void AddDeviceStatus(StatusDeviceData statusDeviceData, string title)
		{
			Label label = new Label();
			label.Text = title;
			label.AutoSize = true;
			this.deviceSelectListBox.Controls.Add(label);
			foreach (StatusData statusData in statusDeviceData.DeviceStatusList)
			{
				StatusIndicator indicator = new StatusIndicator();
				indicator.Text = statusData.Name;
				indicator.Tag = statusData.Id;
				this.deviceSelectListBox.Controls.Add(indicator);
			}
		}

		/// <summary>
		/// The status grid lives in the first panel of splitLogControl3, next to the log grid in
		/// the second.
		/// </summary>
		private void CreateStatusControl(ContextMenuStrip menu)
		{
			this.statusControl = StatusGrid.Create(this.FailureLog, menu);
			this.splitLogControl3.Panel1.Controls.Add(this.statusControl as Control);
		}

		private void AddOtherDeviceStatus(StatusDeviceData statusDeviceData)
		{
			Label label = new Label();
			label.Text = CultureResources.GetString(StringResources.Get(492851397));
			label.AutoSize = true;
			this.deviceSelectListBox.Controls.Add(label);
			foreach (StatusData statusData in statusDeviceData.DeviceStatusList)
			{
				StatusIndicator indicator = new StatusIndicator();
				indicator.Text = statusData.Name;
				indicator.Tag = statusData.Id;
				this.deviceSelectListBox.Controls.Add(indicator);
			}
		}

		/// <summary>
		/// Fills the location check list from the device's ranges, using an empty list and marking
		/// locations unavailable when the device has none.
		/// </summary>
		private void RefreshStatusControl(StatusDeviceData statusDeviceData)
		{
			List<LocationItemData> locationItems = new List<LocationItemData>();
			if (statusDeviceData.LocationList != null)
			{
				foreach (LocationData location in statusDeviceData.LocationList)
				{
					locationItems.Add(new LocationItemData(location.Id, 0, location.Name));
				}
				this.lists.SetLocationsAvailable(true);
			}
			else
				this.lists.SetLocationsAvailable(false);
			this.lists.GetCheckList().UpdateList(locationItems);
		}

		/// <summary>
		/// Returns the first entry with the given kind, or null when there is no list or no match.
		/// </summary>
		private StatusDeviceData GetStatusDeviceData(ATSDevices deviceKind)
		{
			if (this.statusDeviceDataList == null)
				return null;
			foreach (StatusDeviceData statusDeviceData in this.statusDeviceDataList)
			{
				if (statusDeviceData.Id == (int)deviceKind)
				{
					return statusDeviceData;
				}
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the status grid for one device kind and sends the shown record indexes to the
		/// panel. deviceType changes even when the kind has no data, and returning early for
		/// missing data or a missing record list skips the request.
		/// </summary>
		private void UpdateStatusControl(ATSDevices deviceKind, ListMode locationKind, StatusDeviceData itemFilter)
		{

			this.filterPeripheralsList.Clear();
			this.deviceType = deviceKind;

			StatusDeviceData statusDeviceData = GetStatusDeviceData(deviceKind);
			if (statusDeviceData == null)
				return;

			this.statusControl.InitControl(true);

			this.statusControl.AddTextColumn(CultureResources.GetString("IndexHead"), "Index");

			foreach (StatusData statusData in statusDeviceData.DeviceStatusList)
			{
				if (statusData.Show == true)
					this.statusControl.AddStatusColumn(statusData.Name, statusData.Id);
			}
			List<int> disableIndexList = new List<int>();
			if (statusDeviceData.DeviceList == null)
				return;

			foreach (RecordData recordData in statusDeviceData.DeviceList)
			{
				// In Seperated mode a record is shown when it lies inside the filter's Min to Max
				// and, if the filter has locations, inside the first or second range of one of
				// them. With Min 1, Max 40 and one location of 17 to 24, only records 17 to 24 are
				// shown; an unset second range of 0 to 0 matches no index, since indexes start at
				// 1.
				if (locationKind == ListMode.Seperated)
				{
					recordData.Show = false;
					if (itemFilter != null && recordData.Index >= itemFilter.Min && recordData.Index <= itemFilter.Max)
					{
						if (itemFilter.LocationList == null)
						{
							recordData.Show = true;
						}
						else
						{
							for (int locationItem = 0; locationItem < itemFilter.LocationList.Count; locationItem++)
							{
								LocationData location = itemFilter.LocationList[locationItem];
								if ((recordData.Index >= location.Min && recordData.Index <= location.Max)
										|| (recordData.Index >= location.Min2 && recordData.Index <= location.Max2))
								{
									recordData.Show = true;
									break;
								}
							}
						}
					}

					if (recordData.Show == true)
					{
						this.statusControl.AddImageRow(AddNumbersToTree(recordData, statusDeviceData.LocationList), recordData.Index);
						this.filterPeripheralsList.Add(recordData.Index);
					}
				}
				else if (locationKind == ListMode.Enable)
				{
					if (recordData.Enable)
					{
						recordData.Show = true;
						this.statusControl.AddImageRow(AddNumbersToTree(recordData, statusDeviceData.LocationList), recordData.Index);
						this.filterPeripheralsList.Add(recordData.Index);
					}
					else
						recordData.Show = false;
				}
				else if (locationKind == ListMode.All)
				{
					recordData.Show = true;
					this.statusControl.AddImageRow(AddNumbersToTree(recordData, statusDeviceData.LocationList), recordData.Index);
					this.filterPeripheralsList.Add(recordData.Index);
				}
			}
			this.statusControl.SetRowsToDisable(disableIndexList.ToArray());
			// The shown indexes go out as Log operation 2, for example "17;18;19;".
			this.PerformOperation(ATSDevices.Log, 2, this.GetStrFilterPeripherals(this.filterPeripheralsList));
		}

		/// <summary>
		/// Labels a record as "index : location name" using the first location whose first or
		/// second range holds it, and uses the record's own text when no range matches or there are
		/// no locations.
		/// </summary>
		private string AddNumbersToTree(RecordData recordData, List<LocationData> locationsData)
		{
			if (locationsData == null)
			{
				return recordData.ToString();
			}
			foreach (LocationData locationData in locationsData)
			{
				if ((recordData.Index >= locationData.Min && recordData.Index <= locationData.Max)
						|| (recordData.Index >= locationData.Min2 && recordData.Index <= locationData.Max2))
				{
					return String.Format("{0} : {1} {2}", recordData.Index, locationData.Name, recordData.Name);
				}
			}
			return recordData.ToString();
		}
		/// <summary>
		/// Resets every status indicator directly in the given collection; other controls are left
		/// alone.
		/// </summary>
		private void DisableControlTree(Control.ControlCollection controlsCollection)
		{
			foreach (Control control in controlsCollection)
			{
				StatusIndicator statusRowControl = control as StatusIndicator;
				if (statusRowControl != null)
				{
					statusRowControl.ResetState();
				}
			}
		}

		/// <summary>
		/// Each indicator takes the state of the first flag whose key matches its Tag, ignoring
		/// case: true marks it active and false inactive, and with no matching key it keeps its
		/// state.
		/// </summary>
		private void EnableControlTree(Control.ControlCollection controlsCollection, IDictionary<String, bool> deviceFlags)
		{
			foreach (Control control in controlsCollection)
			{
				StatusIndicator statusRowControl = control as StatusIndicator;
				if (statusRowControl != null)
				{
					foreach (KeyValuePair<String, Boolean> pair in deviceFlags)
					{
						if (pair.Key.Equals(statusRowControl.Tag.ToString(), StringComparison.CurrentCultureIgnoreCase))
						{
							if (pair.Value == true)
							{
								statusRowControl.MarkActive();
								statusRowControl.Refresh();
								break;
							}
							else
							{
								statusRowControl.MarkInactive();
								statusRowControl.Refresh();
								break;
							}
						}
					}
				}
			}
		}
		void CommandControl_Load(object sender, EventArgs e)
		{
			this.helpProvider.HelpNamespace = Classic.Utilities.Extensions.HelpFilePath;
		}
		/// <summary>
		/// The selected device item sets the shown device kind before the view is rebuilt.
		/// </summary>
		void viewListToolStripComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			ToolStripComboBox comboBox = sender as ToolStripComboBox;

			DeviceMenuItem item = comboBox.SelectedItem as DeviceMenuItem;
			this.deviceType = (ATSDevices)item.GetDeviceId();
			this.UpdateStatusControl();

		}

		/// <summary>
		/// Does nothing until InitControl finishes. Reapplying the list mode rebuilds the grid for
		/// the new kind, and the menu lookup throws for a kind without a menu entry, such as IO;
		/// the exception is logged and shown. Finally the host is told the selected device kind
		/// with index 0 and no flags.
		/// </summary>
		private void UpdateStatusControl()
		{
			try
			{
				if (initDataComplet == false)
					return;
				foreach (StatusDeviceData statusData in statusDeviceDataList)
				{
					if (statusData.Id == (int)this.deviceType)
					{
						this.RefreshStatusControl(statusData);
						break;
					}
				}
				this.SetListMode(this.lists.GetMode());
				this.statusControl.SetContextMenu(this.deviceItems[this.deviceType]);
				if (this.statusControl == null)
					this.CreateStatusControl(null);

				this.PerformOperation(ATSDevices.Log, 2, this.GetStrFilterPeripherals(this.filterPeripheralsList));

				if (UpdateSelectedFlagsHandler != null)
					UpdateSelectedFlagsHandler(null, new EventUdDeviceFlagsChangedParameters(this.PluginId, (int)this.deviceType, 0, null));
			}
			catch (Exception ex)
			{
				if (FailureLog.LogOn)
					FailureLog.Write(String.Format("Dewice Select Change: {0} ", ex));
				MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Writes each index followed by a semicolon: [3, 5, 9] gives "3;5;9;", and an empty list
		/// gives an empty string.
		/// </summary>
		private string GetStrFilterPeripherals(List<int> filterPeripheralsList)
		{
			StringBuilder sb = new StringBuilder();
			foreach (int i in filterPeripheralsList)
			{
				sb.Append(i.ToString());
				sb.Append(';');
			}

			return sb.ToString();
		}

		public void UpdateDeviceFlags(object sender, EventUdDeviceFlagsChangedParameters args)
		{
			this.UpdateDeviceFlags((ATSDevices)args.DeviceType, args.DeviceIndex, args.DeviceFlags);
		}

		public void UpdateLiveLog(object sender, EventUdDeviceLiveLogChangedParameters args)
		{
		}

		public void UpdateTime(object sender, EventUdDeviceTimeChangedParameters args)
		{
			try
			{
				this.UpdateTime(args.TimeSpan, args.StartMonth, args.StartWeek, args.EndMonth, args.EndWeek, args.Utc);
			}
			catch { }
		}

		/// <summary>
		/// The router sees every change first; only log view items also become rows in the log
		/// grid, and any exception here is dropped.
		/// </summary>
		public void UpdateState(object sender, EventUdDeviceControlViewChangedParameters args)
		{
			try
			{
				this.viewRouter.RouteViewChange(this, args);
				if (args.ViewAction == ControlViewAction.SetLogViewItem && ((object[])args.ObjectValue).Length >= 11)
				{
					this.AddRow(args);
				}
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Ignored until InitControl finishes; afterwards a new mode rebuilds the grid through
		/// SetListMode.
		/// </summary>
		void plTreeToolStrip_SelectedItemChanged(object sender, EventArgs e)
		{
			if (initDataComplet == false)
				return;
			ModeMenuItem item = (sender as ToolStripComboBox).SelectedItem as ModeMenuItem;
			this.SetListMode(item.GetMode());
		}

		/// <summary>
		/// Builds a filter for Seperated mode. A null item list gives only the Min to Max range, so
		/// every record in it is shown; an empty list sets both bounds to 0, so no record matches;
		/// otherwise the checked items are matched by Id to the current device's locations.
		/// </summary>
		private StatusDeviceData GetStatusDeviceData(int min, int max, LocationItemData[] itemList)
		{
			StatusDeviceData statusDeviceData = new StatusDeviceData();
			statusDeviceData.Min = min;
			statusDeviceData.Max = max;

			if (itemList == null)
				return statusDeviceData;
			if (itemList.Length == 0)
			{
				statusDeviceData.Min = 0; // for zero peripherals
				statusDeviceData.Max = 0;
				return statusDeviceData;
			}
			statusDeviceData.LocationList = new List<LocationData>();
			StatusDeviceData statusDeviceDataL = GetStatusDeviceData(this.deviceType);
			foreach (LocationItemData item in itemList)
			{
				foreach (LocationData location in statusDeviceDataL.LocationList)
				{
					if (item.Id == location.Id)
					{
						statusDeviceData.LocationList.Add(location);
					}
				}
			}
			return statusDeviceData;
		}

		/// <summary>
		/// None disables the filter, All and Enable hide the check list, and Seperated shows it
		/// with every location checked and the range reset to the device's Min and Max, for example
		/// 1 to 64 for a device with 64 records.
		/// </summary>
		private void SetListMode(ListMode mode)
		{
			StatusDeviceData statusDeviceData = null;
			this.locationType = mode;
			this.lists.SetFilterEnabled(true);
			if (this.locationType == ListMode.None)
			{
				this.lists.SetFilterEnabled(false);
			}
			else if (this.locationType == ListMode.All || this.locationType == ListMode.Enable)
			{
				this.lists.SetCheckListVisible(false);
			}
			else if (this.locationType == ListMode.Seperated)
			{
				this.lists.SetCheckListVisible(true);
				this.lists.GetCheckList().ChangeSelectedList(CheckState.Checked);

				for (int i = 0; i < statusDeviceDataList.Count; i++)
				{
					if (statusDeviceDataList[i].Id == (int)this.deviceType)
					{
						this.lists.SetMin(statusDeviceDataList[i].Min);
						this.lists.SetMax(statusDeviceDataList[i].Max);
						break;
					}
				}
				statusDeviceData = this.GetStatusDeviceData(this.lists.GetMin().Value, this.lists.GetMax().Value,
																		this.lists.GetCheckedItems());
			}
			this.UpdateStatusControl(this.deviceType, this.locationType, statusDeviceData);
		}

		// allows only digits
		void txtIndexLog_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Lets through only digits and backspace (character 8); it is wired to the two record
			// number boxes of the live-log strip.
			if (!Char.IsDigit(e.KeyChar) && e.KeyChar != 8)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// Only Seperated mode has a filter; a missing Min becomes 1 and a missing Max takes Min,
		/// so unset bounds give the range 1 to 1.
		/// </summary>
		private StatusDeviceData GetStatusDeviceData()
		{
			if (this.locationType == ListMode.Seperated)
			{
				LocationItemData[] itemList = this.lists.GetCheckedItems();
				if (!this.lists.GetMin().HasValue)
				{
					this.lists.SetMin(1);
				}
				if (!this.lists.GetMax().HasValue)
				{
					this.lists.SetMax(this.lists.GetMin());
				}
				return GetStatusDeviceData(this.lists.GetMin().Value, this.lists.GetMax().Value, itemList);
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the status grid with the current mode and the bounds and checks now entered by
		/// the user.
		/// </summary>
		void refreshButton_Click(object sender, EventArgs e)
		{
			StatusDeviceData statusDeviceData = GetStatusDeviceData();
			this.UpdateStatusControl(this.deviceType, this.locationType, statusDeviceData);
		}

		private void tsmiSetOptions_Click(object sender, EventArgs e)
		{
			this.ShowEditDevice(ATSDevices.InputCollection);
		}

		void btnEdit_StatusChange(object sender, EventArgs e)
		{

			System.Windows.Forms.MethodInvoker myDelegate = new System.Windows.Forms.MethodInvoker(RefreshFlags);
			if (this.InvokeRequired)
				this.Invoke((Delegate)myDelegate);
			else
				myDelegate.Invoke();
		}

		/// <summary>
		/// Either dialog result takes the device list back from the form, but only OK rebuilds the
		/// grid with it.
		/// </summary>
		private void ShowEditDevice(ATSDevices deviceKind)
		{

			if (this.statusDeviceDataList == null)
				return;
			DeviceStatusForm fn = new DeviceStatusForm(this.statusDeviceDataList, deviceKind);
			fn.StartPosition = FormStartPosition.CenterParent;
			if (fn.ShowDialog() == DialogResult.OK)
			{
				this.statusDeviceDataList = fn.GetWorkingDevices();


				StatusDeviceData statusDeviceData = this.GetStatusDeviceData();
				this.UpdateStatusControl(this.deviceType, this.locationType, statusDeviceData);

			}
			else
				this.statusDeviceDataList = fn.GetWorkingDevices();

		}

		private bool HasSelectedRows()
		{
			return this.statusControl.GetSelectedRows() != null;
		}

		/// <summary>
		/// With no selection, only items carrying a Tag are disabled, that is the command items;
		/// the Options entry and separators stay enabled. With a selection, every item is enabled.
		/// </summary>
		private void deviceCommands_Opening(object sender)
		{
			ContextMenuStrip menu = sender as ContextMenuStrip;

			bool rowsSelected = this.HasSelectedRows();
			if (rowsSelected == false)
			{
				foreach (ToolStripItem menuItem in menu.Items)
				{
					if (menuItem.Tag != null)
						menuItem.Enabled = false;
				}
			}
			else
			{
				foreach (object menuItem in menu.Items)
				{
					(menuItem as ToolStripItem).Enabled = true;
				}
			}
		}

		private void options_Clicked(object sender, EventArgs e)
		{
			this.ShowEditDevice(this.deviceType);
		}

		public void UpdateFlags()
		{
		}

		private void miStateInfo_Click(object sender, EventArgs e)
		{
			if (this.userTimeFromSystem.Checked)
			{
				LoadCurrentTime();
			}

		}

		/// <summary>
		/// PluginId is set first because every query below filters on it. The location parser must
		/// exist before LoadStatusDeviceDataList, whose location map reads it, and typeMaker before
		/// InitControl, whose Init reads it. The live log values are read before the control
		/// definition is checked, and a missing definition throws NotSupportedException with the
		/// firmware version in the message.
		/// </summary>
		Control IPluginControl.Show(int pluginId, String layout)
		{
			PluginId = pluginId;
			Dock = DockStyle.Fill;
			DeviceItemData devNode;

			using (IDbConnection conn = ConnectionFactory.CreateConnection())
			{
				using (IDbCommand cmd = conn.CreateCommand())
				{
					devNode = PanelModelData.GetPanelData(cmd, pluginId);
				}
			}

			String controlDef = PanelModelData.ValueOf((PanelModel)devNode.Model).GetControlDefinition(devNode.FwVersion);
			liveLogInUse = DBLog_isLiveLog_InUse();
			LiveOpsversion = DBLog_isLiveLog_InUse_String();

			if (controlDef == null)
				throw new System.NotSupportedException(String.Format(CultureInfo.CurrentCulture,
				StringResources.Get(492851235), devNode.FwVersion));

			XmlBasicProperties = new DeviceConfigReader(controlDef);

			XmlBasicPropertyParser instanceXmlBasicInterfaceProperties = new XmlBasicPropertyParser(
					LoadDeviceDefinitions(devNode), PanelModelData.xmlNameSpacePrefix, PanelModelData.xmlEntityNameSpace);

			instanceXmlLocation = PanelModelData.GetLocationDevice(devNode,
					PanelModelData.xmlNameSpacePrefix, PanelModelData.xmlLocationNameSpace);

			this.LoadStatusDeviceDataList(XmlBasicProperties.GetDevices(), instanceXmlBasicInterfaceProperties);

			typeMaker = PanelModelData.GetTypeMaker(FailureLog,
							devNode, this.instanceXmlLocation,
									PanelModelData.xmlNameSpacePrefix, PanelModelData.xmlTypesNameSpace);

			Types types = new Types();
			types.AtsTimeZone = new Classic.Utilities.AtsTimeZoneInfo(
					1, 3, 4, 9, 4);
			types.EventTypeEnum = typeMaker.GetDefType("SystemEvent");
			types.EventSourceEnum = typeMaker.GetDefType("SystemEventSource");
			types.EventCategoryEnum = typeMaker.GetDefType("SystemEventCategory");
			types.EventDetailEnum = typeMaker.GetDefType("ErrorDetail");
			InitControl(XmlBasicProperties.GetDevices(), types,
					 new PanelVersion(devNode.FwVersion, String.Empty));

			return this;
		}

		private void dropDownLogOptions_DropDownClosed(object sender, EventArgs e)
		{
			this.menuClosed = true;
		}

		private void dropDownLogOptions_DropDownOpened(object sender, EventArgs e)
		{
			this.menuClosed = false;
		}

		public void Start()
		{
		}

		public void Stop()
		{
		}

		private void btnSetOptions_MouseClick(object sender, EventArgs e)
		{

		}

		/// <summary>
		/// Both live buttons share this handler: On sends Log operation 8 and Off sends operation
		/// 9, and the buttons swap so that exactly one of them is enabled, which is the state
		/// ReviewData tests.
		/// </summary>
		private void statusToolStripButton_Click(object sender, System.EventArgs e)
		{
			ToolStripButton b = sender as ToolStripButton;

			try
			{
				if (b == liveOnToolStripButton)
				{
					this.PerformOperation(ATSDevices.Log, 8, 0);
					liveOnToolStripButton.Enabled = false;
					liveOnOffToolStripButton.Enabled = true;
				}
				else
				{
					this.PerformOperation(ATSDevices.Log, 9, 0);
					liveOnToolStripButton.Enabled = true;
					liveOnOffToolStripButton.Enabled = false;
				}

			}
			catch (Exception)
			{
				if (FailureLog.LogOn)
					FailureLog.Write(String.Format("startToolStripButton_Click: {0}", e));
			}
		}

		private void ch_CheckedChanged(object sender, EventArgs e)
		{
			miSendTime_Click();
		}

		private void RefreshFlags()
		{
			UpdateFlags();
		}

		#region dispose

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Component Designer generated code

		/// <summary>
		/// Besides layout, this wires the menu, toolbar and combo box handlers; note that the
		/// set-index item calls setTimeToolStripMenuItem_Click and the one-second timer calls
		/// miStateInfo_Click.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandControl));
			this.splitLogControl2 = new System.Windows.Forms.SplitContainer();
			this.panelInformation = new System.Windows.Forms.Panel();
			this.deviceSelectListBox = new System.Windows.Forms.FlowLayoutPanel();
			this.panelDevChanged = new System.Windows.Forms.Panel();
			this.labelTime = new System.Windows.Forms.Label();
			this.txtTime = new System.Windows.Forms.TextBox();
			this.menuStripTree = new System.Windows.Forms.MenuStrip();
			this.miLogDev = new System.Windows.Forms.ToolStripMenuItem();
			this.miLogIndex = new System.Windows.Forms.ToolStripMenuItem();
			this.txtIndexLog = new System.Windows.Forms.ToolStripTextBox();
			this.miSetLogIndex = new System.Windows.Forms.ToolStripMenuItem();
			this.setTimeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.currentLogDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.setApplicationOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.stopLiveLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.enableLiveLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.disableLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.reviewCurrentLogDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.reviewAllDataToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.tsmiSetOptions = new System.Windows.Forms.ToolStripMenuItem();
			this.panelTreeView = new System.Windows.Forms.Panel();
			this.splitLogControl3 = new System.Windows.Forms.SplitContainer();
			this.panel3 = new System.Windows.Forms.Panel();
			this.plToolStris_1 = new System.Windows.Forms.ToolStrip();
			this.liveOnToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.liveOnOffToolStripButton = new System.Windows.Forms.ToolStripButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.ucToolStripLiveLog = new System.Windows.Forms.ToolStrip();
			this.liveLogOptionLabel = new System.Windows.Forms.ToolStripLabel();
			this.eventSourceComboBox = new System.Windows.Forms.ToolStripComboBox();
			this.eventTypeToolStripComboBox = new System.Windows.Forms.ToolStripComboBox();
			this.recordsStartLabelToolStrip = new System.Windows.Forms.ToolStripLabel();
			this.recordsStartTextToolStrip = new System.Windows.Forms.ToolStripTextBox();
			this.recordsDisplayLabelToolStrip = new System.Windows.Forms.ToolStripLabel();
			this.recordsDisplayNumToolStrip = new System.Windows.Forms.ToolStripTextBox();
			this.refreshLifeLogToolStripBtn = new System.Windows.Forms.ToolStripButton();
			this.splitLogControl1 = new System.Windows.Forms.SplitContainer();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.statusStrip = new System.Windows.Forms.StatusStrip();
			this.helpProvider = new System.Windows.Forms.HelpProvider();
			this.contextMenuData = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.clearLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.copyLogRowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			((System.ComponentModel.ISupportInitialize)(this.splitLogControl2)).BeginInit();
			this.splitLogControl2.Panel1.SuspendLayout();
			this.splitLogControl2.Panel2.SuspendLayout();
			this.splitLogControl2.SuspendLayout();
			this.panelInformation.SuspendLayout();
			this.panelDevChanged.SuspendLayout();
			this.menuStripTree.SuspendLayout();
			this.panelTreeView.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitLogControl3)).BeginInit();
			this.splitLogControl3.Panel2.SuspendLayout();
			this.splitLogControl3.SuspendLayout();
			this.plToolStris_1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.ucToolStripLiveLog.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitLogControl1)).BeginInit();
			this.splitLogControl1.Panel1.SuspendLayout();
			this.splitLogControl1.SuspendLayout();
			this.contextMenuData.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitLogControl2
			// 
			resources.ApplyResources(this.splitLogControl2, "splitLogControl2");
			this.splitLogControl2.Name = "splitLogControl2";
			// 
			// splitLogControl2.Panel1
			// 
			resources.ApplyResources(this.splitLogControl2.Panel1, "splitLogControl2.Panel1");
			this.splitLogControl2.Panel1.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.splitLogControl2.Panel1.Controls.Add(this.panelInformation);
			this.splitLogControl2.Panel1.Controls.Add(this.panelDevChanged);
			this.splitLogControl2.Panel1.Controls.Add(this.menuStripTree);
			// 
			// splitLogControl2.Panel2
			// 
			this.splitLogControl2.Panel2.Controls.Add(this.panelTreeView);
			this.splitLogControl2.Panel2.Controls.Add(this.panel2);
			// 
			// panelInformation
			// 
			resources.ApplyResources(this.panelInformation, "panelInformation");
			this.panelInformation.Controls.Add(this.deviceSelectListBox);
			this.panelInformation.Name = "panelInformation";
			// 
			// deviceSelectListBox
			// 
			resources.ApplyResources(this.deviceSelectListBox, "deviceSelectListBox");
			this.deviceSelectListBox.BackColor = System.Drawing.SystemColors.Window;
			this.deviceSelectListBox.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.deviceSelectListBox.Name = "deviceSelectListBox";
			// 
			// panelDevChanged
			// 
			this.panelDevChanged.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelDevChanged.Controls.Add(this.labelTime);
			this.panelDevChanged.Controls.Add(this.txtTime);
			resources.ApplyResources(this.panelDevChanged, "panelDevChanged");
			this.panelDevChanged.Name = "panelDevChanged";
			// 
			// labelTime
			// 
			resources.ApplyResources(this.labelTime, "labelTime");
			this.labelTime.Name = "labelTime";
			// 
			// txtTime
			// 
			this.txtTime.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.txtTime, "txtTime");
			this.txtTime.Name = "txtTime";
			this.txtTime.ReadOnly = true;
			// 
			// menuStripTree
			// 
			this.menuStripTree.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.miLogDev,
			this.tsmiSetOptions});
			this.menuStripTree.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			resources.ApplyResources(this.menuStripTree, "menuStripTree");
			this.menuStripTree.Name = "menuStripTree";
			// 
			// miLogDev
			// 
			this.miLogDev.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.miLogIndex,
			this.setTimeToolStripMenuItem,
			this.currentLogDataToolStripMenuItem,
			this.enableLiveLogToolStripMenuItem,
			this.disableLogToolStripMenuItem,
			this.copyLogToolStripMenuItem,
			this.reviewCurrentLogDataToolStripMenuItem,
			this.reviewAllDataToolStripMenuItem});
			this.miLogDev.Name = "miLogDev";
			resources.ApplyResources(this.miLogDev, "miLogDev");
			this.miLogDev.DropDownClosed += new System.EventHandler(this.dropDownLogOptions_DropDownClosed);
			this.miLogDev.DropDownOpened += new System.EventHandler(this.dropDownLogOptions_DropDownOpened);
			// 
			// miLogIndex
			// 
			this.miLogIndex.BackColor = System.Drawing.SystemColors.Control;
			this.miLogIndex.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.txtIndexLog,
			this.miSetLogIndex});
			this.miLogIndex.Name = "miLogIndex";
			resources.ApplyResources(this.miLogIndex, "miLogIndex");
			// 
			// txtIndexLog
			// 
			this.txtIndexLog.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtIndexLog.Name = "txtIndexLog";
			resources.ApplyResources(this.txtIndexLog, "txtIndexLog");
			// 
			// miSetLogIndex
			// 
			this.miSetLogIndex.Name = "miSetLogIndex";
			resources.ApplyResources(this.miSetLogIndex, "miSetLogIndex");
			this.miSetLogIndex.Click += new System.EventHandler(this.setTimeToolStripMenuItem_Click);
			// 
			// setTimeToolStripMenuItem
			// 
			this.setTimeToolStripMenuItem.Name = "setTimeToolStripMenuItem";
			resources.ApplyResources(this.setTimeToolStripMenuItem, "setTimeToolStripMenuItem");
			this.setTimeToolStripMenuItem.DropDownOpening += new System.EventHandler(this.txtTime_DropDown);
			// 
			// currentLogDataToolStripMenuItem
			// 
			this.currentLogDataToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.setApplicationOptionsToolStripMenuItem,
			this.stopLiveLogToolStripMenuItem});
			this.currentLogDataToolStripMenuItem.Name = "currentLogDataToolStripMenuItem";
			resources.ApplyResources(this.currentLogDataToolStripMenuItem, "currentLogDataToolStripMenuItem");
			// 
			// setApplicationOptionsToolStripMenuItem
			// 
			this.setApplicationOptionsToolStripMenuItem.Name = "setApplicationOptionsToolStripMenuItem";
			resources.ApplyResources(this.setApplicationOptionsToolStripMenuItem, "setApplicationOptionsToolStripMenuItem");
			this.setApplicationOptionsToolStripMenuItem.Click += new System.EventHandler(this.setApplicationOptionsToolStripMenuItem_Click);
			// 
			// stopLiveLogToolStripMenuItem
			// 
			this.stopLiveLogToolStripMenuItem.Name = "stopLiveLogToolStripMenuItem";
			resources.ApplyResources(this.stopLiveLogToolStripMenuItem, "stopLiveLogToolStripMenuItem");
			this.stopLiveLogToolStripMenuItem.Click += new System.EventHandler(this.stopLiveLogToolStripMenuItem_Click);
			// 
			// enableLiveLogToolStripMenuItem
			// 
			this.enableLiveLogToolStripMenuItem.Name = "enableLiveLogToolStripMenuItem";
			resources.ApplyResources(this.enableLiveLogToolStripMenuItem, "enableLiveLogToolStripMenuItem");
			this.enableLiveLogToolStripMenuItem.Click += new System.EventHandler(this.enableLiveLogToolStripMenuItem_Click);
			// 
			// disableLogToolStripMenuItem
			// 
			this.disableLogToolStripMenuItem.Name = "disableLogToolStripMenuItem";
			resources.ApplyResources(this.disableLogToolStripMenuItem, "disableLogToolStripMenuItem");
			this.disableLogToolStripMenuItem.Click += new System.EventHandler(this.disableLogToolStripMenuItem_Click);
			// 
			// copyLogToolStripMenuItem
			// 
			this.copyLogToolStripMenuItem.Name = "copyLogToolStripMenuItem";
			resources.ApplyResources(this.copyLogToolStripMenuItem, "copyLogToolStripMenuItem");
			this.copyLogToolStripMenuItem.Click += new System.EventHandler(this.copyLogToolStripMenuItem_Click);
			// 
			// reviewCurrentLogDataToolStripMenuItem
			// 
			this.reviewCurrentLogDataToolStripMenuItem.Name = "reviewCurrentLogDataToolStripMenuItem";
			resources.ApplyResources(this.reviewCurrentLogDataToolStripMenuItem, "reviewCurrentLogDataToolStripMenuItem");
			this.reviewCurrentLogDataToolStripMenuItem.Click += new System.EventHandler(this.reviewCurrentLogDataToolStripMenuItem_Click);
			// 
			// reviewAllDataToolStripMenuItem
			// 
			this.reviewAllDataToolStripMenuItem.Name = "reviewAllDataToolStripMenuItem";
			resources.ApplyResources(this.reviewAllDataToolStripMenuItem, "reviewAllDataToolStripMenuItem");
			this.reviewAllDataToolStripMenuItem.Click += new System.EventHandler(this.reviewAllDataToolStripMenuItem_Click);
			// 
			// tsmiSetOptions
			// 
			this.tsmiSetOptions.Name = "tsmiSetOptions";
			resources.ApplyResources(this.tsmiSetOptions, "tsmiSetOptions");
			this.tsmiSetOptions.Click += new System.EventHandler(this.tsmiSetOptions_Click);
			// 
			// panelTreeView
			// 
			this.panelTreeView.Controls.Add(this.splitLogControl3);
			resources.ApplyResources(this.panelTreeView, "panelTreeView");
			this.panelTreeView.Name = "panelTreeView";
			// 
			// splitLogControl3
			// 
			resources.ApplyResources(this.splitLogControl3, "splitLogControl3");
			this.splitLogControl3.Name = "splitLogControl3";
			// 
			// splitLogControl3.Panel2
			// 
			this.splitLogControl3.Panel2.Controls.Add(this.panel3);
			this.splitLogControl3.Panel2.Controls.Add(this.plToolStris_1);
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Name = "panel3";
			// 
			// plToolStris_1
			// 
			this.plToolStris_1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.liveOnToolStripButton,
			this.liveOnOffToolStripButton});
			resources.ApplyResources(this.plToolStris_1, "plToolStris_1");
			this.plToolStris_1.Name = "plToolStris_1";
			// 
			// liveOnToolStripButton
			// 
			resources.ApplyResources(this.liveOnToolStripButton, "liveOnToolStripButton");
			this.liveOnToolStripButton.Name = "liveOnToolStripButton";
			this.liveOnToolStripButton.Click += new System.EventHandler(this.statusToolStripButton_Click);
			// 
			// liveOnOffToolStripButton
			// 
			resources.ApplyResources(this.liveOnOffToolStripButton, "liveOnOffToolStripButton");
			this.liveOnOffToolStripButton.Name = "liveOnOffToolStripButton";
			this.liveOnOffToolStripButton.Click += new System.EventHandler(this.statusToolStripButton_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.ucToolStripLiveLog);
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Name = "panel2";
			// 
			// ucToolStripLiveLog
			// 
			resources.ApplyResources(this.ucToolStripLiveLog, "ucToolStripLiveLog");
			this.ucToolStripLiveLog.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.liveLogOptionLabel,
			this.eventSourceComboBox,
			this.eventTypeToolStripComboBox,
			this.recordsStartLabelToolStrip,
			this.recordsStartTextToolStrip,
			this.recordsDisplayLabelToolStrip,
			this.recordsDisplayNumToolStrip,
			this.refreshLifeLogToolStripBtn});
			this.ucToolStripLiveLog.Name = "ucToolStripLiveLog";
			this.helpProvider.SetShowHelp(this.ucToolStripLiveLog, ((bool)(resources.GetObject("ucToolStripLiveLog.ShowHelp"))));
			// 
			// liveLogOptionLabel
			// 
			this.liveLogOptionLabel.Name = "liveLogOptionLabel";
			resources.ApplyResources(this.liveLogOptionLabel, "liveLogOptionLabel");
			// 
			// eventSourceComboBox
			// 
			this.eventSourceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.eventSourceComboBox.Margin = new System.Windows.Forms.Padding(3);
			this.eventSourceComboBox.Name = "eventSourceComboBox";
			this.eventSourceComboBox.Padding = new System.Windows.Forms.Padding(1);
			resources.ApplyResources(this.eventSourceComboBox, "eventSourceComboBox");
			this.eventSourceComboBox.SelectedIndexChanged += new System.EventHandler(this.viewListToolStripComboBox_SelectedIndexChanged);
			this.eventSourceComboBox.Click += new System.EventHandler(this.btnSetOptions_MouseClick);
			// 
			// eventTypeToolStripComboBox
			// 
			this.eventTypeToolStripComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.eventTypeToolStripComboBox.Margin = new System.Windows.Forms.Padding(3);
			this.eventTypeToolStripComboBox.Name = "eventTypeToolStripComboBox";
			resources.ApplyResources(this.eventTypeToolStripComboBox, "eventTypeToolStripComboBox");
			this.eventTypeToolStripComboBox.SelectedIndexChanged += new System.EventHandler(this.plTreeToolStrip_SelectedItemChanged);
			// 
			// recordsStartLabelToolStrip
			// 
			this.recordsStartLabelToolStrip.Name = "recordsStartLabelToolStrip";
			resources.ApplyResources(this.recordsStartLabelToolStrip, "recordsStartLabelToolStrip");
			// 
			// recordsStartTextToolStrip
			// 
			this.recordsStartTextToolStrip.Margin = new System.Windows.Forms.Padding(3);
			resources.ApplyResources(this.recordsStartTextToolStrip, "recordsStartTextToolStrip");
			this.recordsStartTextToolStrip.Name = "recordsStartTextToolStrip";
			this.recordsStartTextToolStrip.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtIndexLog_KeyPress);
			// 
			// recordsDisplayLabelToolStrip
			// 
			this.recordsDisplayLabelToolStrip.Name = "recordsDisplayLabelToolStrip";
			resources.ApplyResources(this.recordsDisplayLabelToolStrip, "recordsDisplayLabelToolStrip");
			// 
			// recordsDisplayNumToolStrip
			// 
			this.recordsDisplayNumToolStrip.Margin = new System.Windows.Forms.Padding(3);
			resources.ApplyResources(this.recordsDisplayNumToolStrip, "recordsDisplayNumToolStrip");
			this.recordsDisplayNumToolStrip.Name = "recordsDisplayNumToolStrip";
			this.recordsDisplayNumToolStrip.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtIndexLog_KeyPress);
			// 
			// refreshLifeLogToolStripBtn
			// 
			this.refreshLifeLogToolStripBtn.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			resources.ApplyResources(this.refreshLifeLogToolStripBtn, "refreshLifeLogToolStripBtn");
			this.refreshLifeLogToolStripBtn.Name = "refreshLifeLogToolStripBtn";
			this.refreshLifeLogToolStripBtn.Click += new System.EventHandler(this.refreshButton_Click);
			// 
			// splitLogControl1
			// 
			resources.ApplyResources(this.splitLogControl1, "splitLogControl1");
			this.splitLogControl1.Name = "splitLogControl1";
			// 
			// splitLogControl1.Panel1
			// 
			this.splitLogControl1.Panel1.Controls.Add(this.splitLogControl2);
			// 
			// splitLogControl1.Panel2
			// 
			this.splitLogControl1.Panel2.BackColor = System.Drawing.SystemColors.ButtonFace;
			this.splitLogControl1.Panel2Collapsed = true;
			// 
			// timer
			// 
			this.timer.Interval = 1000;
			this.timer.Tick += new System.EventHandler(this.miStateInfo_Click);
			// 
			// statusStrip
			// 
			resources.ApplyResources(this.statusStrip, "statusStrip");
			this.statusStrip.Name = "statusStrip";
			// 
			// contextMenuData
			// 
			this.contextMenuData.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.clearLogToolStripMenuItem,
			this.copyLogRowToolStripMenuItem});
			this.contextMenuData.Name = "contextMenuData";
			this.helpProvider.SetShowHelp(this.contextMenuData, ((bool)(resources.GetObject("contextMenuData.ShowHelp"))));
			resources.ApplyResources(this.contextMenuData, "contextMenuData");
			// 
			// clearLogToolStripMenuItem
			// 
			this.clearLogToolStripMenuItem.Name = "clearLogToolStripMenuItem";
			resources.ApplyResources(this.clearLogToolStripMenuItem, "clearLogToolStripMenuItem");
			this.clearLogToolStripMenuItem.Click += new System.EventHandler(this.clearLogToolStripMenuItem_Click);
			// 
			// copyLogRowToolStripMenuItem
			// 
			this.copyLogRowToolStripMenuItem.Name = "copyLogRowToolStripMenuItem";
			resources.ApplyResources(this.copyLogRowToolStripMenuItem, "copyLogRowToolStripMenuItem");
			this.copyLogRowToolStripMenuItem.Click += new System.EventHandler(this.copyLogRowToolStripMenuItem_Click);
			// 
			// CommandControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.splitLogControl1);
			this.Controls.Add(this.statusStrip);
			this.helpProvider.SetHelpKeyword(this, resources.GetString("$this.HelpKeyword"));
			this.helpProvider.SetHelpNavigator(this, ((System.Windows.Forms.HelpNavigator)(resources.GetObject("$this.HelpNavigator"))));
			this.Name = "CommandControl";
			this.helpProvider.SetShowHelp(this, ((bool)(resources.GetObject("$this.ShowHelp"))));
			this.Load += new System.EventHandler(this.CommandControl_Load);
			this.splitLogControl2.Panel1.ResumeLayout(false);
			this.splitLogControl2.Panel1.PerformLayout();
			this.splitLogControl2.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitLogControl2)).EndInit();
			this.splitLogControl2.ResumeLayout(false);
			this.panelInformation.ResumeLayout(false);
			this.panelDevChanged.ResumeLayout(false);
			this.panelDevChanged.PerformLayout();
			this.menuStripTree.ResumeLayout(false);
			this.menuStripTree.PerformLayout();
			this.panelTreeView.ResumeLayout(false);
			this.splitLogControl3.Panel2.ResumeLayout(false);
			this.splitLogControl3.Panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.splitLogControl3)).EndInit();
			this.splitLogControl3.ResumeLayout(false);
			this.plToolStris_1.ResumeLayout(false);
			this.plToolStris_1.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			this.ucToolStripLiveLog.ResumeLayout(false);
			this.ucToolStripLiveLog.PerformLayout();
			this.splitLogControl1.Panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.splitLogControl1)).EndInit();
			this.splitLogControl1.ResumeLayout(false);
			this.contextMenuData.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.SplitContainer splitLogControl1;
		private System.Windows.Forms.SplitContainer splitLogControl2;
		private System.Windows.Forms.Panel panelTreeView;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label labelTime;
		private System.Windows.Forms.TextBox txtTime;
		private System.Windows.Forms.MenuStrip menuStripTree;
		private System.Windows.Forms.ToolStripMenuItem miLogDev;
		private System.Windows.Forms.ToolStripMenuItem miLogIndex;
		private System.Windows.Forms.Panel panelDevChanged;
		private System.Windows.Forms.Panel panelInformation;
		private System.Windows.Forms.ToolStripMenuItem setTimeToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem tsmiSetOptions;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.ToolStripTextBox txtIndexLog;
		private System.Windows.Forms.ToolStripMenuItem miSetLogIndex;
		private System.Windows.Forms.FlowLayoutPanel deviceSelectListBox;
		private System.Windows.Forms.SplitContainer splitLogControl3;
		private System.Windows.Forms.StatusStrip statusStrip;
		private System.Windows.Forms.HelpProvider helpProvider;
		private System.Windows.Forms.ToolStripMenuItem currentLogDataToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem setApplicationOptionsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem stopLiveLogToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem enableLiveLogToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem disableLogToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyLogToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem clearLogToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem copyLogRowToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip contextMenuData;
		private System.Windows.Forms.ToolStrip ucToolStripLiveLog;
		private System.Windows.Forms.ToolStripLabel liveLogOptionLabel;
		private System.Windows.Forms.ToolStripComboBox eventSourceComboBox;
		private System.Windows.Forms.ToolStripComboBox eventTypeToolStripComboBox;
		private System.Windows.Forms.ToolStripLabel recordsStartLabelToolStrip;
		private System.Windows.Forms.ToolStripTextBox recordsStartTextToolStrip;
		private System.Windows.Forms.ToolStripLabel recordsDisplayLabelToolStrip;
		private System.Windows.Forms.ToolStripTextBox recordsDisplayNumToolStrip;
		private System.Windows.Forms.ToolStripButton refreshLifeLogToolStripBtn;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.ToolStrip plToolStris_1;
		private System.Windows.Forms.ToolStripButton liveOnToolStripButton;
		private System.Windows.Forms.ToolStripButton liveOnOffToolStripButton;
		private System.Windows.Forms.ToolStripMenuItem reviewCurrentLogDataToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem reviewAllDataToolStripMenuItem;

		#endregion

		private sealed partial class CheckListHost
		{
			private readonly ToolStrip toolStrip;
			private readonly ToolStripCheckList checkList = new ToolStripCheckList();

			public CheckListHost(ToolStrip toolStrip)
			{
				this.toolStrip = toolStrip;
				// The host builds its check list with itself and adds it to the wrapped tool strip
				// as soon as it is constructed.
				AddHostedControl(this.checkList);
			}
		}
	}
}
