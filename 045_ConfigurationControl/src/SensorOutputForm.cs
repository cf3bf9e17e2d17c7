/*
 * Supplies the property-grid helpers and dialogs for a device configuration editor. Converters
 * translate stored values into text and back: an IPv4 address kept as an Int32, a twelve-digit
 * code, and a host name check. Two UI type editors open modal dialogs from a grid row: a sensor
 * dialog, and a range form whose result is written back with an UPDATE. The static SQL helpers
 * delete or look up TAddDataBasicRecord rows by panel, by the ATSDevices record id and by portal.
 * The two forms keep their own view state in fields and reload or re-bind their lists whenever a
 * combo or date changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing.Design;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using IXRIREL.ConfigurationControl;

internal sealed class IpAddressConverter2 : ZalvaRel.Configuration.StringConverterValidate
{
	public IpAddressConverter2()
	{
	} //IpAddressConverter2

	/// <summary>
	/// Accepts any string; text that is not an address is rejected later, when IPAddress.Parse in
	/// ConvertFrom throws.
	/// </summary>
	public override bool Validate(ZalvaRel.Configuration.PropBag bag, string value)
	{
			return true;
	} //Validate

	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
	{
// A DBNull or missing column value shows as a blank cell rather than 0.0.0.0.
if (value is System.DBNull || value == null)
{
return string.Empty;
}
if (value.ToString() == string.Empty)
{
return string.Empty;
}
else
{
// Convert.ToInt32 accepts a boxed number or a numeric string, so values read from the database in
// either form display the same.
return new System.Net.IPAddress(System.BitConverter.GetBytes(System.Convert.ToInt32(value))).ToString();
}
	} //ConvertTo

	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
// IPAddress.Parse throws FormatException on malformed text, and that exception reaches the
// property grid.
var bytes = System.Net.IPAddress.Parse(value.ToString()).GetAddressBytes();

for (var index = 0; index < bytes.Length; index++)
{
if (bytes[index] > 255)
{
throw new System.FormatException(IXRIREL.Config.CultureResources.GetString("pm_IPaddress_IP_Error_System_FormatException"));
}
}
return System.BitConverter.ToInt32(bytes,0);
	} //ConvertFrom

} //IpAddressConverter2
/// <summary>
/// Accepts only strings of exactly twelve digits and upper-cases text in both directions. For
/// example, "123456789012" passes and "12345" fails.
/// </summary>
internal sealed class UpperCaseConverter : ZalvaRel.Configuration.StringConverterValidate
{
	public UpperCaseConverter()
	{
	} //UpperCaseConverter

	public override bool Validate(ZalvaRel.Configuration.PropBag bag, string value)
	{
			// The anchors make the match cover the whole value, so thirteen digits or a trailing
			// space fail; a null value makes Regex.IsMatch throw.
			return Regex.IsMatch(value, "^(\\d{12})$");
	} //Validate

	public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
	{
			return value.ToString().ToUpper();
	} //ConvertTo

	public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
	{
			return value.ToString().ToUpper();
	} //ConvertFrom

} //UpperCaseConverter
/// <summary>
/// Hosts a ScheduleGridControl and calls LoadPeriod again whenever the selected item, the period
/// type or the date changes, or when the step buttons are clicked.
/// </summary>
internal sealed class SchedulePickerForm : Form
{
	private ScheduleGridControl scheduleGrid;
	private List<ZalvaRel.Configuration.ItemData> items;
	private int selectedIndex;
	private EntryListResolver resolver;
	private PeriodMode periodMode;
	/// <summary>
	/// True while the constructor fills the combos, because assigning SelectedIndex raises
	/// SelectedIndexChanged before scheduleGrid exists.
	/// </summary>
	private bool initializing;
	//Required by the Windows Form Designer
	private IContainer components;

	public SchedulePickerForm(List<ZalvaRel.Configuration.ItemData> itemList, int index, EntryListResolver entryResolver)
	{
		initializing = true;
		//This call is required by the Windows Form Designer.
		InitializeComponent();

		//Add any initialization after the InitializeComponent() call
		this.items = itemList;
		this.selectedIndex = index;
		this.resolver = entryResolver;

		// Items must be added before SelectedIndex is set, and index must lie within itemList, or
		// the combo throws ArgumentOutOfRangeException.
		this.panelCombo.Items.AddRange(itemList.ToArray());
		this.panelCombo.SelectedIndex = index;
		((System.Windows.Forms.ToolStripComboBox)toolStrip.Items["mPeriodTypeTSCB"]).Items.Add(IXRIREL.Config.CultureResources.GetString("pm_Exception_Report_Daily_Text"));
		((System.Windows.Forms.ToolStripComboBox)toolStrip.Items["mPeriodTypeTSCB"]).Items.Add(IXRIREL.Config.CultureResources.GetString("pm_Exception_Report_Monthly_Text"));
		((System.Windows.Forms.ToolStripComboBox)toolStrip.Items["mPeriodTypeTSCB"]).SelectedIndex =0;

		// Created after the combos are filled, which is why the handlers above must return early
		// while initializing is set.
		this.scheduleGrid = new ScheduleGridControl(itemList,index,this.resolver);
		this.gridPanel.Controls.Add(this.scheduleGrid);
		this.scheduleGrid.Dock = DockStyle.Fill;
		// periodMode starts as Weekly whatever the combo shows, and it changes only when the
		// period combo fires after construction.
		this.periodMode = PeriodMode.Weekly;
		this.initializing = false;

		// The first load runs once initializing is cleared, so every later change goes through the
		// handlers.
		this.scheduleGrid.LoadPeriod(this.datePicker.Value,this.periodMode,index);
	} //SchedulePickerForm

	private void OnFormLoad(object sender, System.EventArgs e)
	{
	} //OnFormLoad

	private void OnPanelSelectedIndexChanged(object sender, System.EventArgs e)
	{
if (initializing)
{
return;
}
// The grid is loaded by the ItemData's own index field, not by the combo position, so the two may
// differ.
this.selectedIndex = (((ZalvaRel.Configuration.ItemData)panelCombo.SelectedItem)).index;
scheduleGrid.LoadPeriod(datePicker.Value,periodMode,selectedIndex);
	} //OnPanelSelectedIndexChanged

	private void OnPeriodTypeSelectedIndexChanged(object sender, System.EventArgs e)
	{
if (initializing)
{
return;
}
this.periodMode = ((PeriodMode)(((System.Windows.Forms.ToolStripComboBox)toolStrip.Items["mPeriodTypeTSCB"]).SelectedIndex));

this.scheduleGrid.LoadPeriod(this.datePicker.Value, this.periodMode, this.selectedIndex);
	} //OnPeriodTypeSelectedIndexChanged

	private void OnDateValueChanged(object sender, System.EventArgs e)
	{
if (initializing)
{
return;
}

scheduleGrid.LoadPeriod(this.datePicker.Value,this.periodMode,this.selectedIndex);
	} //OnDateValueChanged

	/// <summary>
	/// Steps the date forward by one week when periodMode is Weekly and by one month otherwise.
	/// Assigning datePicker.Value also raises ValueChanged, which reloads the grid on its own.
	/// </summary>
	private void OnIncreaseClick(object sender, System.EventArgs e)
	{
try
{

if (periodMode == PeriodMode.Weekly)
{
	datePicker.Value = datePicker.Value.AddDays(7);
}
else
{
	// AddMonths clamps the day, so Jan 31 plus one month gives the last day of February.
	datePicker.Value = datePicker.Value.AddMonths(1);
}

}
catch (System.Exception)
{
// A step past the picker's MinDate or MaxDate, or past the DateTime range, throws; the date then
// falls back to the current time.
datePicker.Value = System.DateTime.Now;
}

scheduleGrid.LoadPeriod(datePicker.Value,periodMode,selectedIndex);
	} //OnIncreaseClick

	/// <summary>
	/// Mirrors OnIncreaseClick with negative steps; Mar 31 minus one month gives Feb 28 or 29.
	/// </summary>
	private void OnDecreaseClick(object sender, System.EventArgs e)
	{
			try
			{
				if (periodMode == PeriodMode.Weekly)
				{
					datePicker.Value = datePicker.Value.AddDays(-7);
				}
				else
				{
					datePicker.Value = datePicker.Value.AddMonths(-1);
				}
			}
			catch (System.Exception)
			{
				datePicker.Value = System.DateTime.Now;
			}

			scheduleGrid.LoadPeriod(datePicker.Value, periodMode, selectedIndex);
	} //OnDecreaseClick

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	} //Dispose

	private void InitializeComponent()
	{
		var componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(SchedulePickerForm));
		this.toolStrip = new System.Windows.Forms.ToolStrip();
		this.panelCombo = new System.Windows.Forms.ToolStripComboBox();
		this.periodTypeCombo = new System.Windows.Forms.ToolStripComboBox();
		this.decreaseButton = new System.Windows.Forms.ToolStripButton();
		this.increaseButton = new System.Windows.Forms.ToolStripButton();
		this.datePicker = new System.Windows.Forms.DateTimePicker();
		this.gridPanel = new System.Windows.Forms.Panel();
		this.toolStrip.SuspendLayout();
		this.SuspendLayout();

		//mToolStrip

		this.toolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[]{this.panelCombo,this.periodTypeCombo,this.decreaseButton,this.increaseButton});
		componentResourceManager.ApplyResources(this.toolStrip, "mToolStrip");
		this.toolStrip.Name = "mToolStrip";

		//mSelPanelTSCB

		this.panelCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.panelCombo.Name = "mSelPanelTSCB";
		componentResourceManager.ApplyResources(this.panelCombo, "mSelPanelTSCB");
		this.panelCombo.SelectedIndexChanged += this.OnPanelSelectedIndexChanged;

		//mPeriodTypeTSCB

		this.periodTypeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
		this.periodTypeCombo.Name = "mPeriodTypeTSCB";
		componentResourceManager.ApplyResources(this.periodTypeCombo, "mPeriodTypeTSCB");
		this.periodTypeCombo.SelectedIndexChanged += this.OnPeriodTypeSelectedIndexChanged;

		//mDecreaseToolStripButton

		this.decreaseButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
		componentResourceManager.ApplyResources(this.decreaseButton, "mDecreaseToolStripButton");
		this.decreaseButton.Name = "mDecreaseToolStripButton";
		this.decreaseButton.Click += this.OnDecreaseClick;

		//mIncreaseToolStripButton

		this.increaseButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
		componentResourceManager.ApplyResources(this.increaseButton, "mIncreaseToolStripButton");
		this.increaseButton.Name = "mIncreaseToolStripButton";
		this.increaseButton.Click += this.OnIncreaseClick;

		//mDateTimePicker

		this.datePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
		componentResourceManager.ApplyResources(this.datePicker, "mDateTimePicker");
		this.datePicker.Name = "mDateTimePicker";
		this.datePicker.ValueChanged += this.OnDateValueChanged;

		//mExceptRepCustomDataGV
		componentResourceManager.ApplyResources(this.gridPanel, "mExceptRepCustomDataGV");
		this.gridPanel.Name = "mExceptRepCustomDataGV";

		//Form
		componentResourceManager.ApplyResources(this, "$this");
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.Controls.Add(this.gridPanel);
		this.Controls.Add(this.datePicker);
		this.Controls.Add(this.toolStrip);
		this.Name = "SchedulePickerForm";
		this.Load += new System.EventHandler(this.OnFormLoad);
		this.toolStrip.ResumeLayout(false);
		this.toolStrip.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	} //InitializeComponent

	private System.Windows.Forms.ToolStrip toolStrip;
	private System.Windows.Forms.ToolStripComboBox panelCombo;
	private System.Windows.Forms.ToolStripComboBox periodTypeCombo;
	private System.Windows.Forms.ToolStripButton decreaseButton;
	private System.Windows.Forms.ToolStripButton increaseButton;
	private System.Windows.Forms.DateTimePicker datePicker;
	private System.Windows.Forms.Panel gridPanel;

} //SchedulePickerForm
/// <summary>
/// Static helpers only; the private constructor stops instances being created.
/// </summary>
internal sealed class PanelDeviceSql
{
	private PanelDeviceSql()
	{
	} //PanelDeviceSql

	/// <summary>
	/// Deletes the TAddDataBasicRecord rows for one device, keyed by panel, by the ATSDevices
	/// record id for its type and, except for the portal-user type, by portal. Types not named in
	/// ATSDevices delete nothing.
	/// </summary>
	public static void DeleteDeviceEntries(ZalvaRel.Configuration.TTreeDeviceData device, int portal, System.Data.IDbCommand command)
	{
var deviceType = string.Empty;

// Every DevType that names a DGPTypes member is folded into the single name "DGP" before the
// ATSDevices lookup.
if (System.Enum.IsDefined(typeof(IXRIREL.ConfigurationControl.DGPTypes), device.DevType))
{
deviceType = "DGP";
}
else
{
deviceType = device.DevType;
}

// Enum.IsDefined with a string matches member names exactly and is case-sensitive.
if (Enum.IsDefined(typeof(IXRIREL.Utilities.ATSDevices), deviceType))
{
	string whereClause;
	// The record id is the numeric value of the matched ATSDevices member.
	var recordId = (int)Enum.Parse(typeof(IXRIREL.Utilities.ATSDevices), deviceType);

	// For this type the portal condition is left out, so matching rows are deleted for every
	// portal.
	if (deviceType.Equals("eRmssDefDgpPortalUser", StringComparison.InvariantCultureIgnoreCase))
	{
		whereClause = string.Format("mPanelId = {0} AND mRecordId = {1}", device.PanelId, recordId);
	}
	else
	{
		whereClause = string.Format("mPanelId = {0} AND mRecordId = {1} AND mPortal = {2}", device.PanelId, recordId, portal);
	}

	var sql = ZalvaRel.Configuration.SqlCommandBuilder.BuildDeleteSQLCommand("TAddDataBasicRecord",whereClause);

	ZalvaRel.Configuration.DBMgr.ModifyData(command,sql);
}
	} //DeleteDeviceEntries

	/// <summary>
	/// Returns true only when the lookup yields exactly one value; zero or several matches, or a
	/// type not in ATSDevices, all give false.
	/// </summary>
	public static bool DeviceEntryExists(int panelId, string deviceType, int portal, System.Data.IDbCommand command)
	{
if (Enum.IsDefined(typeof(IXRIREL.Utilities.ATSDevices), deviceType) == true)
{
	var recordId = (int)Enum.Parse(typeof(IXRIREL.Utilities.ATSDevices), deviceType);
	var query = string.Format("mPanelId = {0} AND mRecordId = {1} AND mPortal = {2}", panelId, recordId, portal);

	// check whether the record exists or not
	var values = ZalvaRel.Configuration.DBMgr.GetSingleValuesArray(command, query);
	if (values.Count == 1)
	{
	return true;
	}
	else
	{
	return false;
	}
}
else
{
return false;
}
	} //DeviceEntryExists

	/// <summary>
	/// Same delete as the portal-filtered branch of DeleteDeviceEntries, but without the DGP
	/// mapping; a null type returns without touching the database.
	/// </summary>
	public static void DeleteDeviceEntry(int panelId, string deviceType, int portal, System.Data.IDbCommand command)
	{
			String typeName = string.Empty;
			string whereClause;

			if (deviceType != null)
			{
				typeName = deviceType;
			}
			else
			{
				return;
			}

			if (Enum.IsDefined(typeof(IXRIREL.Utilities.ATSDevices), typeName) == true)
			{
				whereClause = string.Empty;
				var recordId = (int)Enum.Parse(typeof(IXRIREL.Utilities.ATSDevices), typeName);
				whereClause = string.Format("mPanelId = {0} AND mRecordId = {1} AND mPortal = {2}", panelId, recordId, portal);

				var sql = ZalvaRel.Configuration.SqlCommandBuilder.BuildDeleteSQLCommand("TAddDataBasicRecord",whereClause);

				ZalvaRel.Configuration.DBMgr.ModifyData(command,sql);
			}

	} //DeleteDeviceEntry

} //PanelDeviceSql
/// <summary>
/// Modal grid editor that opens a DgpSensorDialog for the selected row, passing the failure log
/// given at construction.
/// </summary>
internal sealed class PropertyValueEditor : ZalvaRel.Configuration.UITypeEditorDisplay
{
	private readonly UdPluginApi.Utilities.IUdFailureLog failureLog;

	internal PropertyValueEditor(UdPluginApi.Utilities.IUdFailureLog log) {
		failureLog = log;
	}

	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	} //GetPaintValueSupported

	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
// With no context the grid gets None and shows no edit button; with a context it gets Modal.
if (context != null)
{
return UITypeEditorEditStyle.Modal;
}
else
{
return UITypeEditorEditStyle.None;
}
	} //GetEditStyle

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
// Without a grid context there is no PropBag to read keys from, so the base editor handles the
// value.
if (context == null || provider == null || context.Instance == null)
{
return base.EditValue(provider,value);
}

var bag = (ZalvaRel.Configuration.PropBag)context.Instance;
var tableData = bag.AdditionlData;
var descriptor = (ZalvaRel.Configuration.PropertySpecDescriptor)context.PropertyDescriptor;

// build dictionary
var keyFields = new Dictionary<string, int>();
// The dialog is keyed by the first key value plus this property's id under the selected field
// name. If both field names are equal, Dictionary.Add throws ArgumentException.
keyFields.Add((string)tableData.keyFieldName, (int)tableData.keyValuesList[0]);
keyFields.Add((string)tableData.selectedFieldName, Convert.ToInt32(descriptor.GetPropId));

// The dialog result is not checked; whatever the dialog stores is its own business, and the grid
// receives the unchanged value.
new DgpSensorDialog(failureLog,keyFields,"mPortalUsersTable",bag.DBCommand,bag.TypeMaker,bag.mOnServiceFun){StartPosition = FormStartPosition.CenterParent}.ShowDialog();

return value;
	} //EditValue

} //PropertyValueEditor
/// <summary>
/// Modal grid editor that edits four schedule times of one record through a RangeSelectionForm,
/// reading them from the database and writing them back.
/// </summary>
internal sealed class ScheduleValueEditor : ZalvaRel.Configuration.UITypeEditorDisplay
{
	public ScheduleValueEditor()
	{
	} //ScheduleValueEditor

	public override bool GetPaintValueSupported(ITypeDescriptorContext context)
	{
		return false;
	} //GetPaintValueSupported

	public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
	{
if (context != null)
{
return UITypeEditorEditStyle.Modal;
}
else
{
return UITypeEditorEditStyle.None;
}
	} //GetEditStyle

	[RefreshProperties(RefreshProperties.All)]
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
	{
		ZalvaRel.Configuration.TTableData tableData;
		RangeSelectionForm rangeForm;

		if (context == null || provider == null || context.Instance == null)
		{
			return base.EditValue(provider, value);
		}

		var bag = (ZalvaRel.Configuration.PropBag)context.Instance;

		tableData = bag.AdditionlData;
		var descriptor = (ZalvaRel.Configuration.PropertySpecDescriptor)context.PropertyDescriptor;

		int armingStart, armingEnd, localControlStart, localControlEnd;

		//On first dialog open pickup defaults from database
		this.ReadScheduleTimes(bag.DBCommand, tableData.tableName, tableData.keyFieldName, (int) tableData.keyValuesList[0],
			out armingStart, out armingEnd, out localControlStart, out localControlEnd);

		// The form is seeded with the four values that ReadScheduleTimes has just read from the
		// database.
		rangeForm = new RangeSelectionForm(bag.TypeMaker, armingStart,armingEnd,localControlStart,localControlEnd);
		rangeForm.StartPosition = FormStartPosition.CenterParent;

		// On OK, the start unit, start subunit, end unit and end subunit go to mArmingStart,
		// mArmingEnd, mLocalControlStart and mLocalControlEnd, in that order.
		if (rangeForm.ShowDialog() == DialogResult.OK)
		{
			//copy back into table
			this.WriteScheduleTimes(bag.DBCommand, tableData.tableName, tableData.keyFieldName, (int)tableData.keyValuesList[0],
				rangeForm.GetStartUnit(), rangeForm.GetStartSubunit(), rangeForm.GetEndUnit(), rangeForm.GetEndSubunit());

			return 5; //time edited ok value
		}
		else
		{
			// Cancel returns the original value and writes nothing.
			return value;
		}
	} //EditValue

	private void ReadScheduleTimes(System.Data.IDbCommand command, string tableName, string keyFieldName, int keyValue, out int armingStart, out int armingEnd, out int localControlStart, out int localControlEnd)
	{
		// keyValue fills both {0} slots. For key 7, table T and key field mPanelId this gives "...
		// FROM T where mRecordId = 7 and mPanelId=7".
		var sql = string.Format("SELECT mArmingStart, mArmingEnd, mLocalControlStart, " + "mLocalControlEnd FROM {1} where mRecordId = {0} and {2}={0}",keyValue,tableName,keyFieldName);
		var rows = ZalvaRel.Configuration.DBMgr.GetArray(command,sql);
		// Only the first row is read; an empty result makes rows[0] throw.
		armingStart = Convert.ToInt32(rows[0][0]);
		armingEnd = Convert.ToInt32(rows[0][1]);
		localControlStart = Convert.ToInt32(rows[0][2]);
		localControlEnd = Convert.ToInt32(rows[0][3]);
	} //ReadScheduleTimes

	private void WriteScheduleTimes(System.Data.IDbCommand command, string tableName, string keyFieldName, int keyValue, int armingStart, int armingEnd, int localControlStart, int localControlEnd)
	{
		// The UPDATE is filtered only by the key field, so every row with that key value gets the
		// same four times.
		var sql = string.Format(
			"UPDATE {0} set mArmingStart = {1},mArmingEnd = {2},mLocalControlStart = {3}," + "mLocalControlEnd={4} where {5}={6}",tableName,armingStart,armingEnd,localControlStart,localControlEnd,keyFieldName,keyValue);

		ZalvaRel.Configuration.DBMgr.ModifyData(command,sql);
	} //WriteScheduleTimes

	/// <summary>
	/// Formats a row as "start/name end/name": columns 0 and 2 are eIO16Election values turned into
	/// names, and columns 1 and 3 are printed as they are. For a row {2,10,3,20} the result is
	/// "10/&lt;name of 2&gt; 20/&lt;name of 3&gt;".
	/// </summary>
	private string FormatValue(object[] row, ZalvaRel.Configuration.TypeMaker typeMaker)
	{
		var startName = Enum.GetName(typeMaker.GetDefType("eIO16Election"),row[0]);
		var endName = Enum.GetName(typeMaker.GetDefType("eIO16Election"),row[2]);
		return string.Format("{0}/{1} {2}/{3}",row[1],startName,row[3],endName);
	} //FormatValue

	/// <summary>
	/// An empty row list shows as an empty string; otherwise only the first row is used.
	/// </summary>
	public override object ToDisplayValue(List<object[]> rows, ZalvaRel.Configuration.TypeMaker typeMaker)
	{
		if (rows.Count > 0)
		{
			return this.FormatValue(rows[0],typeMaker);
		}
		return string.Empty;
	} //ToDisplayValue

} //ScheduleValueEditor
internal struct IdLabelPair
{
	public IdLabelPair(int id, string label)
	{
		Id = id;
		Label = label;
	} //IdLabelPair

	public int Id;
	public string Label;
} //IdLabelPair
/// <summary>
/// Sensor setup dialog with two rows, each pairing an eDGPSensorTypes combo with an address combo.
/// Choosing position 2 disables that row's address combo, and the values travel through
/// mFieldsData.
/// </summary>
internal class SensorOutputForm : IXRIREL.ConfigurationControl.DGP.DGPSensor
{
	/// <summary>
	/// Enum type loaded in FillControls; both type combos are bound to its values.
	/// </summary>
	private System.Type sensorTypes;
	private System.Collections.ArrayList firstAddresses;
	private System.Collections.ArrayList secondAddresses;
	/// <summary>
	/// False until FillControls has created the address lists; until then the type handlers force
	/// position 2 instead of filling lists.
	/// </summary>
	private bool controlsReady;
	// Required designer variable.
	private IContainer components;
	private System.Windows.Forms.Label typeLabel;
	private System.Windows.Forms.ComboBox typeCombo;
	protected System.Windows.Forms.Label outputLabel;
	protected System.Windows.Forms.ComboBox outputCombo;
	
	private System.Windows.Forms.Label valueLabel;
	private System.Windows.Forms.Label secondValueLabel;
	protected System.Windows.Forms.ComboBox valueCombo;
	protected System.Windows.Forms.ComboBox secondValueCombo;

	public SensorOutputForm(UdPluginApi.Utilities.IUdFailureLog failureLog, Dictionary<string, int> keyFields, string tableName, System.Data.IDbCommand command, ZalvaRel.Configuration.TypeMaker typeMaker, System.Action refreshItemGrid) : base(failureLog,command,typeMaker,keyFields,tableName) {
		InitializeComponent();
		mRefreshItemGrid = refreshItemGrid;
	} //SensorOutputForm

	/// <summary>
	/// Disables and hides both rows, then shrinks the form by the span from typeLabel's top to
	/// outputCombo's bottom. For example, Y 40 to Y 70 plus a height of 21 takes 51 pixels off.
	/// </summary>
	protected internal void HideRowControls()
	{
typeLabel.Enabled = false;
outputLabel.Enabled = false;
valueLabel.Enabled = false;
secondValueLabel.Enabled = false;
typeCombo.Enabled = false;
outputCombo.Enabled = false;
valueCombo.Enabled = false;
secondValueCombo.Enabled = false;

typeLabel.Visible = false;
outputLabel.Visible = false;
valueLabel.Visible = false;
secondValueLabel.Visible = false;
typeCombo.Visible = false;
outputCombo.Visible = false;
valueCombo.Visible = false;
secondValueCombo.Visible = false;

var location = this.typeLabel.Location;
var location2 = this.outputCombo.Location;

var top = location.Y;
var bottom = location2.Y + this.outputCombo.Size.Height;
this.Height = this.Height - bottom + top;
	} //HideRowControls

	/// <summary>
	/// Registers the four keys with null values so that FillControls and ReadControlsData can index
	/// them, before the base adds its own keys.
	/// </summary>
	protected override void AddFields()
	{
mFieldsData.Add("mSensor_Type",null);
mFieldsData.Add("mRemote_Address",null);
mFieldsData.Add("mPanel_Status",null);
mFieldsData.Add("mPanel_Address",null);
base.AddFields();
	} //AddFields

	/// <summary>
	/// Refills list in place. Outputs gets the fixed ids 1 to 255 and returns early; PanelUsers
	/// queries TStatus. The callers never pass mode 2.
	/// </summary>
	private void FillAddressList(ItemListMode mode, ref System.Collections.ArrayList list)
	{
list.Clear();

var query = string.Format("mPanelId = {0} ORDER BY mPanelAddress, mDeviceAddress", mKeyFields["mPanelId"]);
var rows = ZalvaRel.Configuration.DBMgr.GetArray(mDbCommand,query);

if (mode == ItemListMode.Outputs)
{
for (var number = 1; number <= 255; number++)
{
var entry = new NamedId(number,number.ToString());
list.Add(entry);
}
return;
}

if (mode == ItemListMode.PanelUsers)
{
// The panel address comes from the first row of the ordered query above, which is the lowest
// mPanelAddress; that query must return at least one row.
query = string.Format("SELECT mPointId FROM TStatus WHERE mPanelId = {0} AND mPanelAddress = {1} AND mDeviceType = 0", mKeyFields["mPanelId"], rows[0][0]);
}

rows = ZalvaRel.Configuration.DBMgr.GetArray(mDbCommand,query);
foreach (var row in rows)
{
var item = new NamedId((int)row[0],row[0].ToString() + " - " + row[1].ToString());
list.Add(item);
}
	} //FillAddressList

	/// <summary>
	/// Binding a DataSource fires this handler before controlsReady is set, and the handler forces
	/// the combo to position 2. That change fires once more, but the second assignment changes
	/// nothing and so does not fire again.
	/// </summary>
	private void OnTypeSelectedIndexChanged(object sender, System.EventArgs e)
	{
if (controlsReady == false)
{
((System.Windows.Forms.ComboBox)sender).SelectedIndex = 2;
valueCombo.SelectedIndex = -1;
valueCombo.Enabled = false;
return;
}
int index = ((System.Windows.Forms.ComboBox)sender).SelectedIndex;
// Positions 0 and 1 map to ItemListMode PanelUsers and Outputs.
if (index < 2)
{
valueCombo.Enabled = true;
FillAddressList((ItemListMode)index,ref firstAddresses);
// Clearing DataSource first makes the combo re-read the same ArrayList instance, which
// FillAddressList has just cleared and refilled.
valueCombo.DataSource = null;
valueCombo.DataSource = firstAddresses;
valueCombo.SelectedIndex = -1;
}
else
{
valueCombo.Text = string.Empty;
valueCombo.SelectedIndex = -1;
valueCombo.Enabled = false;
}
	} //OnTypeSelectedIndexChanged

	private void OnOutputSelectedIndexChanged(object sender, System.EventArgs e)
	{
if (controlsReady == false)
{
((System.Windows.Forms.ComboBox)sender).SelectedIndex = 2;
secondValueCombo.SelectedIndex = -1;
secondValueCombo.Enabled = false;
return;
}
int index = ((System.Windows.Forms.ComboBox)sender).SelectedIndex;
if (index < 2)
{
secondValueCombo.Enabled = true;
FillAddressList((ItemListMode)index,ref secondAddresses);
secondValueCombo.DataSource = null;
secondValueCombo.DataSource = secondAddresses;
secondValueCombo.SelectedIndex = -1;
}
else
{
secondValueCombo.Text = string.Empty;
secondValueCombo.SelectedIndex = -1;
secondValueCombo.Enabled = false;
}
	} //OnOutputSelectedIndexChanged

	/// <summary>
	/// Copies the combo positions and the addresses into mFieldsData. A disabled address combo
	/// leaves the earlier address untouched, and typed text is parsed with int.Parse, so
	/// ValidateInput must run first.
	/// </summary>
	protected override void ReadControlsData()
	{
mFieldsData["mSensor_Type"] = typeCombo.SelectedIndex;
if (valueCombo.Enabled == true)
{
if (valueCombo.SelectedItem != null)
{
var selected = (NamedId)valueCombo.SelectedItem;
mFieldsData["mRemote_Address"] = selected.GetId();
}
else
{
var address = int.Parse(valueCombo.Text);
mFieldsData["mRemote_Address"] = address;
}
}
mFieldsData["mPanel_Status"] = outputCombo.SelectedIndex;
if (secondValueCombo.Enabled == true)
{
if (secondValueCombo.SelectedItem != null)
{
var secondSelected = (NamedId)secondValueCombo.SelectedItem;
mFieldsData["mPanel_Address"] = secondSelected.GetId();
}
else
{
var secondAddress = int.Parse(secondValueCombo.Text);
mFieldsData["mPanel_Address"] = secondAddress;
}
}

base.ReadControlsData();
	} //ReadControlsData

	/// <summary>
	/// Linear search that returns the list position of the first matching id, or -1. With the
	/// Outputs list, id 20 is at position 19.
	/// </summary>
	private int FindListIndex(int id, System.Collections.ArrayList list)
	{
			var position = 0;

			foreach (NamedId item in list)
			{
				if (item.GetId() == id) {
					return position;
				}

				position++;
			}

			return -1;
	} //FindListIndex

	/// <summary>
	/// Binding the combos fires the handlers while controlsReady is false. Once the lists exist,
	/// assigning the stored type index fires the handler again, which fills the list that
	/// FindListIndex then searches.
	/// </summary>
	protected override void FillControls()
	{
			base.FillControls();
			int secondIndex;
			typeCombo.DataSource = Enum.GetValues(sensorTypes = mTypeMaker.GetDefType("eDGPSensorTypes"));
			outputCombo.DataSource = Enum.GetValues(sensorTypes);

			mDGPTypeMin = 15;
			mDGPTypeMax = 15;

			firstAddresses = new System.Collections.ArrayList();
			secondAddresses = new System.Collections.ArrayList();
			controlsReady = true;

			if (mFieldsData["mSensor_Type"] != null) {
				typeCombo.SelectedIndex = (int)mFieldsData["mSensor_Type"];
			}

			if (mFieldsData["mRemote_Address"] != null) {
				// Type 2 means the row is unused, so any stored address is ignored.
				if ((int)mFieldsData["mSensor_Type"] == 2) {
					valueCombo.SelectedIndex = -1;
				}
				else
				{
					int firstIndex = FindListIndex((int)mFieldsData["mRemote_Address"],firstAddresses);
					if (firstIndex != -1)
					{
						valueCombo.SelectedIndex = firstIndex;
					}
					else
					{
						// An address not in the list is shown as typed text; the address combos
						// keep the default DropDown style, which allows that.
						valueCombo.Text = mFieldsData["mRemote_Address"].ToString();
					}
				}
			}
			else
			{
				valueCombo.SelectedIndex = -1;
			}

			if (mFieldsData["mPanel_Status"] != null) {
				outputCombo.SelectedIndex = (int)mFieldsData["mPanel_Status"];
			}

			if (mFieldsData["mPanel_Address"] != null) {
				if ((int)mFieldsData["mPanel_Status"] == 2) {
					secondValueCombo.SelectedIndex = -1;
				} else {
					secondIndex = FindListIndex((int)mFieldsData["mPanel_Address"], secondAddresses);
					if (secondIndex != -1) {
						secondValueCombo.SelectedIndex = secondIndex;
					} else {
						secondValueCombo.Text = mFieldsData["mPanel_Address"].ToString();
					}
				}
			} else {
				secondValueCombo.SelectedIndex = -1;
			}
	} //FillControls

	/// <summary>
	/// If validation fails, a warning is shown and DialogResult is set to None, which keeps the
	/// dialog open.
	/// </summary>
	protected override void OnOKClick()
	{
if (!(ValidateInput()))
{
System.Windows.Forms.MessageBox.Show(this, IXRIREL.Config.CultureResources.GetString("pm_DGP_Enter_Parameter"), IXRIREL.Config.CultureResources.GetString("pm_Warning"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
DialogResult = System.Windows.Forms.DialogResult.None;
return;
}
else
{
ReadControlsData();
base.OnOKClick();
}
	} //OnOKClick

	/// <summary>
	/// Appends " (TypeName,address)" for each row whose type is not 2. Both type fields are
	/// unboxed, so they must be non-null here.
	/// </summary>
	protected override void AppendNameDetails(StringBuilder builder)
	{
	if ((int)mFieldsData["mSensor_Type"] != 2)
	{
	var typeName = Enum.GetName(mTypeMaker.GetDefType("eDGPSensorTypes"), mFieldsData["mSensor_Type"]);
	builder.AppendFormat(" ({0},{1})", typeName,mFieldsData["mRemote_Address"]);
    }

	if ((int)mFieldsData["mPanel_Status"] != 2)
	{
	var outputName = Enum.GetName(mTypeMaker.GetDefType("eDGPSensorTypes"), mFieldsData["mPanel_Status"]);
	builder.AppendFormat(" ({0},{1})", outputName,mFieldsData["mPanel_Address"]);
    }

	} //AppendNameDetails

	/// <summary>
	/// A row whose type is not 2 and has no list selection must hold text that parses as an int;
	/// empty text fails, while a selected list item always passes.
	/// </summary>
	private bool ValidateInput()
	{
if (this.typeCombo.SelectedIndex != 2)
{
if (valueCombo.SelectedIndex == -1)
{
try
{
	var address = int.Parse(valueCombo.Text);
}
catch (System.Exception)
{
return false;
}
}
}

if (this.outputCombo.SelectedIndex != 2)
{
if (secondValueCombo.SelectedIndex == -1)
{
try
{
var secondAddress = int.Parse(secondValueCombo.Text);
}
catch (System.Exception)
{
return false;
}
}
}

return true;
	} //ValidateInput

	/// <summary>
	/// Lets only digits and backspace through, and rejects a leading zero: typing "0" into an empty
	/// box is dropped, while "10" is accepted.
	/// </summary>
	private void OnAddressKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
	{
string text = ((System.Windows.Forms.ComboBox)sender).Text;
if ((char.IsDigit(e.KeyChar) == false) && (e.KeyChar != '\b'))
{
e.Handled = true;
}
else
{
if ((e.KeyChar == '0') & (text.Length == 0))
{
e.Handled = true;
}
}
	} //OnAddressKeyPress

	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	} //Dispose

	/// <summary>
	/// Each SetChildIndex(…, 0) moves a control to the front in turn, so the last one,
	/// secondValueCombo, ends up on top of the z-order.
	/// </summary>
	private void InitializeComponent()
	{
var componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(SensorOutputForm));

this.typeLabel = new System.Windows.Forms.Label();
this.typeCombo = new System.Windows.Forms.ComboBox();
this.outputLabel = new System.Windows.Forms.Label();
this.outputCombo = new System.Windows.Forms.ComboBox();
this.valueLabel = new System.Windows.Forms.Label();
this.secondValueLabel = new System.Windows.Forms.Label();
this.valueCombo = new System.Windows.Forms.ComboBox();
this.secondValueCombo = new System.Windows.Forms.ComboBox();
this.SuspendLayout();

//sensor_Label
	componentResourceManager.ApplyResources(this.sensorLabel, "pm_DGPSensorSetup_Sensor_Label_Text");
//mname
	componentResourceManager.ApplyResources(this.sensorType, "pm_DGPSensorSetup_Sensor_Type_Text");
//
//remote_Address_Label

	componentResourceManager.ApplyResources(typeLabel, "pm_DGPSensorSetup_Remote_Address_Label_Text");
	typeLabel.Name = "pm_DGPSensorSetup_Remote_Address_Label_Text";
//
//Sensor_Type

typeCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
typeCombo.FormattingEnabled = true;

componentResourceManager.ApplyResources(typeCombo, "pm_DGPSensorSetup_Sensor_Type_Text");
typeCombo.Name = "pm_DGPSensorSetup_Sensor_Type_Text";

typeCombo.SelectedIndexChanged += new System.EventHandler(this.OnTypeSelectedIndexChanged);
//
//remote_Type_Label

componentResourceManager.ApplyResources(outputLabel, "pm_DGPSensorSetup_Remote_Type_Label_Text");
outputLabel.Name = "pm_DGPSensorSetup_Remote_Type_Label_Text";
//
//Panel_Status

outputCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
outputCombo.FormattingEnabled = true;

componentResourceManager.ApplyResources(outputCombo, "pm_DGPSensorSetup_Panel_Status_Text");
outputCombo.Name = "pm_DGPSensorSetup_Panel_Status_Text";

outputCombo.SelectedIndexChanged += new System.EventHandler(this.OnOutputSelectedIndexChanged);
//
//panel_Type_Label

componentResourceManager.ApplyResources(valueLabel, "pm_DGPSensorSetup_Panel_Type_Label_Text");
valueLabel.Name = "pm_DGPSensorSetup_Panel_Type_Label_Text";
//
//panel_Address_Label

componentResourceManager.ApplyResources(secondValueLabel, "pm_DGPSensorSetup_Panel_Address_Label_Text");
secondValueLabel.Name = "pm_DGPSensorSetup_Panel_Address_Label_Text";
//
//Remote_Address

valueCombo.FormattingEnabled = true;

componentResourceManager.ApplyResources(valueCombo, "pm_DGPSensorSetup_Remote_Address_Text");
valueCombo.Name = "pm_DGPSensorSetup_Remote_Address_Text";

valueCombo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnAddressKeyPress);
//
//Panel_Address

secondValueCombo.FormattingEnabled = true;

componentResourceManager.ApplyResources(secondValueCombo, "pm_DGPSensorSetup_Panel_Address_Text");
secondValueCombo.Name = "pm_DGPSensorSetup_Panel_Address_Text";

secondValueCombo.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnAddressKeyPress);
//
//dgpSensorSetup
//

componentResourceManager.ApplyResources(this, "$this");
this.Controls.Add(secondValueCombo);
this.Controls.Add(valueCombo);
this.Controls.Add(typeLabel);
this.Controls.Add(typeCombo);
this.Controls.Add(outputLabel);
this.Controls.Add(outputCombo);
this.Controls.Add(valueLabel);
this.Controls.Add(secondValueLabel);
this.Name = "SensorOutputForm";

//dgpSensorSetup

this.Controls.SetChildIndex(Clear, 0);
this.Controls.SetChildIndex(OKBtn, 0);
this.Controls.SetChildIndex(sensorLabel, 0);
this.Controls.SetChildIndex(sensorType, 0);
this.Controls.SetChildIndex(secondValueLabel, 0);
this.Controls.SetChildIndex(valueLabel, 0);
this.Controls.SetChildIndex(outputCombo, 0);
this.Controls.SetChildIndex(outputLabel, 0);
this.Controls.SetChildIndex(typeCombo, 0);
this.Controls.SetChildIndex(typeLabel, 0);
this.Controls.SetChildIndex(valueCombo, 0);
this.Controls.SetChildIndex(secondValueCombo, 0);
this.ResumeLayout(false);
this.PerformLayout();
	} //InitializeComponent

	/// <summary>
	/// These values equal the combo positions; 2 is the position that disables a row's address
	/// combo.
	/// </summary>
	private enum ItemListMode
	{
		PanelUsers = 0,
		Outputs = 1,
		Unused = 2,
	} //ItemListMode
} //SensorOutputForm
/// <summary>
/// Host-name check: empty text passes, more than 32 characters fails, and otherwise only DNS-style
/// names or IPv4 addresses pass. For example, "host-01" passes and "::1" fails.
/// </summary>
internal sealed class HostNameValidator : ZalvaRel.Configuration.StringConverterValidate
{
	public HostNameValidator()
	{
	} //HostNameValidator

	public override bool Validate(ZalvaRel.Configuration.PropBag bag, string value)
	{
			// The length limit is checked before the empty case; a null value throws here.
			if (value.Length > 32)
			{
				return false;
			}

			if (value.Length == 0)
			{
				return true;
			}

			// Uri.CheckHostName returns Unknown for text that is not a valid host name and IPv6
			// for addresses such as "::1"; both are rejected.
			if (Uri.CheckHostName(value) == UriHostNameType.Unknown || Uri.CheckHostName(value) == UriHostNameType.IPv6)
			{
				return false;
			}
			else
			{
				return true;
			}
	} //Validate
}
