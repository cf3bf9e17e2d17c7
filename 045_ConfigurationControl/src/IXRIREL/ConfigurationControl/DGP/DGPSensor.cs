using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using IXRIREL.Config;
using IXRIREL.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;



// ======================================================== NameSpace ========================================================
namespace IXRIREL.ConfigurationControl.DGP
{


// ======================================================== Class ========================================================
public class DGPSensor : Form
{
/// <summary>
/// Base form for editing one sensor record. The row is read in the constructor, so building an
/// instance queries the database even if it is never shown.
/// </summary>
protected System.Type mAllSensorTypes;
protected int mDGPTypeMin;
protected int mDGPTypeMax;
protected int mSensorType = -1;
protected string mTableName;
protected Action mRefreshItemGrid;
protected IDbCommand mDbCommand;
protected TypeMaker mTypeMaker;
protected Dictionary<string, int> mKeyFields;
protected Dictionary<string, object> mFieldsData;
private readonly IUdFailureLog ms_failureLog;
/// <summary>
/// This is the number of consecutive SENSOR_IDs that SaveData writes, starting at the key id.
/// Subclasses change it through SetNumberOfSensors.
/// </summary>
private int o_numberOfSensors = 1;
string m_sensorID_Text;
private bool i_isRecordEmpty = false;
bool ms_loading;

private System.ComponentModel.IContainer components = null;
protected System.Windows.Forms.Button OKBtn;
protected System.Windows.Forms.TextBox sensorLabel;
protected System.Windows.Forms.TextBox sensorType;
private System.Windows.Forms.Label lblSensor;
private System.Windows.Forms.Label lblST;
private System.Windows.Forms.GroupBox groupBox2;
private System.Windows.Forms.Button btnCancel;
protected System.Windows.Forms.Button Clear;

/// <summary>
/// Construct sensors.
/// </summary>
/// <param name="failureLog">Failure log.</param>
/// <param name="dbComm">DB communication.</param>
/// <param name="typeMaker">Type maker utility.</param>
/// <param name="keyFields">Key fields.</param>
/// <param name="tableName">Table name</param>
public DGPSensor(IUdFailureLog failureLog, IDbCommand dbComm, TypeMaker typeMaker, Dictionary<string, int> keyFields, string tableName)
    {
    ms_failureLog = failureLog;
    this.InitializeComponent();
    this.Load += new System.EventHandler(this.DGPSensor_Load);
    mDbCommand = dbComm;
    mTypeMaker = typeMaker;
    mKeyFields = keyFields;
    mTableName = tableName;
    mFieldsData = new Dictionary<string, object>();
    // Order matters. ReadDB selects the columns that AddFields registered, and in the order they
    // were added.
    this.AddFields();
    this.IsRecordEmpty = !this.ReadDB();
    this.SetSensorTypes();
    // When no row exists the field is still null, and Convert.ToInt32(null) gives 0. That 0 is not
    // -1, but FillControls treats anything not above 0 as "no type".
    mSensorType = Convert.ToInt32(mFieldsData["SENSOR_TYPE_ID"]);
    }

protected IUdFailureLog FailureLog
    {
    get
        {
        return ms_failureLog;
        }
    }

protected string SensorID_Text
    {
    get { return m_sensorID_Text; }
    set { m_sensorID_Text = value; }
    }

protected internal Point GetSensorTypeLabelLocation()
    {
    return lblST.Location;
    }

protected internal Point GetSensorTypeTextLocation()
    {
    return sensorType.Location;
    }

protected internal void RelocateSensorType()
    {
    // The shift equals how far sensorType's bottom edge sits below sensorLabel's bottom edge. The
    // type label, the type box and the group box all move or grow by that amount.
    int shiftVal = sensorType.Location.Y + sensorType.Height - (sensorLabel.Location.Y + sensorLabel.Height);
    lblST.SetBounds(0, lblST.Location.Y + shiftVal, 0, 0, BoundsSpecified.Y);
    sensorType.SetBounds(0, sensorType.Location.Y + shiftVal, 0, 0, BoundsSpecified.Y);

    groupBox2.Height = groupBox2.Height + shiftVal;
    }

protected virtual void AddFields()
    {
    // This key order sets the column order in the SELECT and the column-to-field mapping in
    // ReadDB.
    mFieldsData.Add("SENSOR_TYPE_ID", null);
    mFieldsData.Add("SENSOR_ID", null);
    }

protected virtual void SetExtraData(int index) { }

/// <summary>
/// Description: This is the form load function.
/// </summary>
public void OnFormLoad()
    {
    OKBtn.Enabled = false;

    btnCancel.Focus();

    if (this.IsRecordEmpty)
        {
        Clear.Enabled = false;
        OKBtn.Enabled = false;
        }
    else
        {
        Clear.Enabled = true;
        OKBtn.Enabled = true;
        }

    FillControls();
    }

/// <summary>
/// Gets sensor ID.
/// </summary>
public int? SensorId
    {
    // These casts throw if the stored value is a boxed type other than int, for example a long or
    // a short from the provider.
    get { return (int?)mFieldsData["SENSOR_ID"]; }
    }

/// <summary>
/// Gets sensor type.
/// </summary>
public int? SensorType
    {
    get { return (int?)mFieldsData["SENSOR_TYPE_ID"]; }
    }

/// <summary>
/// Description: Restricts the sensor label input to hexadecimal digits and backspace.
/// </summary>
private void sensorLabel_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
    {
    // Input is upper-cased first, so a-f are accepted as A-F. Char 8 (backspace) is let through so
    // the user can still edit.
    e.KeyChar = char.ToUpper(e.KeyChar);

    // Verify that the pressed key is not 0 - 9 or A - F.
    if (!char.IsDigit(e.KeyChar) && e.KeyChar != 8 && e.KeyChar != 'A' && e.KeyChar != 'B'
        && e.KeyChar != 'C' && e.KeyChar != 'D' && e.KeyChar != 'E' && e.KeyChar != 'F')
        {
        e.Handled = true;
        }
    }

/// <summary>
/// Virtual method that is executed after new DGP sensor ID is entered.
/// </summary>
/// <param name="valid">When <c>true</c>, new DGP ID is valid.</param>
public virtual void AfterSensorLabelEntered(bool valid)
    {}

/// <summary>
/// Description: Parses the entered sensor label into sensor type and sensor ID.
/// </summary>
private void sensorType_ChangeAfterCompletesInput(string text)
    {
    int type;

    // A valid label has exactly 7 hex digits: 2 for the type, which must lie within
    // mDGPTypeMin..mDGPTypeMax, then 5 for the id. For example "0A1B2C3" gives type 0x0A and id
    // text "1B2C3".
    if (text.Length == 7 && int.TryParse(text.Substring(0, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out type) && type >= this.mDGPTypeMin && type <= this.mDGPTypeMax)
        {
        string id = text.Substring(2, 5);

        int idNumber;
        if (int.TryParse(id, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out idNumber))
            {
            mSensorType = type;
            this.SensorID_Text = id;
            sensorType.Text = Enum.GetName(mAllSensorTypes, type);
            OKBtn.Enabled = true;
            Clear.Enabled = true;
            this.AfterSensorLabelEntered(true);
            return;
            }
        }

    // Any invalid or partial input clears the parsed type and id and disables OK and Clear, so a
    // half-typed label cannot be saved.
    this.SensorID_Text = string.Empty;
    sensorType.Text = string.Empty;
    OKBtn.Enabled = false;
    Clear.Enabled = false;
    mSensorType = -1;
    this.AfterSensorLabelEntered(false);
    }

/// <summary>
/// Gets or sets value that indicates if the record is empty.
/// </summary>
public bool IsRecordEmpty
    {
    get { return i_isRecordEmpty; }
    set { i_isRecordEmpty = value; }
    }

/// <summary>
/// Handler for text change event.
/// </summary>
/// <param name="sender">Sender of the event.</param>
/// <param name="e">Arguments of event.</param>
private void sensorLabel_TextChanged(object sender, EventArgs e)
    {
    // FillControls sets ms_loading while it writes the label, so loading a stored record does not
    // run the parse again.
    if (!ms_loading)
        {
        this.sensorType_ChangeAfterCompletesInput(((TextBox)sender).Text);    
        }
    }

/// <summary>
/// Gets ID in database format.
/// </summary>
/// <returns>The ID value.</returns>
protected virtual int GetDBSensorID()
    {
    return int.Parse(this.SensorID_Text, NumberStyles.AllowHexSpecifier);
    }

/// <summary>
/// Gets ID in GUI format.
/// </summary>
/// <returns>The ID value.</returns>
protected virtual string GetGUISensorID()
    {
    // X5 pads to 5 hex digits, so 0x1B2C3 shows as "1B2C3" and 0x12 as "00012". A null SENSOR_ID
    // formats as an empty string.
    return string.Format("{0:X5}", mFieldsData["SENSOR_ID"]);
    }

/// <summary>
/// Description: Delete the data by clicking the Clear Button.
/// </summary>
private void DoRecordDelete()
    {
    int zoneValue = this.GetDBSensorID();
    // The row is matched on its DGP id, sensor id and sensor type.
    string sqlCommand = string.Format(@"DELETE FROM {0} WHERE DGP_ID = {1} AND SENSOR_ID = {2} AND SENSOR_TYPE_ID = {3}", mTableName, mKeyFields["DGP_ID"], zoneValue, mSensorType);
    DBMgr.ModifyData(mDbCommand, sqlCommand);
    this.SensorID_Text = string.Empty;
    sensorType.Text = string.Empty;
    OKBtn.Enabled = false;

    string sql = string.Format(@"SELECT POINT_ID, ENTRY_POINT_ID 
                                 FROM SYSTEM_DGP 
                                 WHERE DGP_ID = {0}", mKeyFields["DGP_ID"]);
    List<object[]> objList = DBMgr.GetArray(mDbCommand, sql);
    // The query assumes a SYSTEM_DGP row exists. If it does not, objList[0] throws.
    PanelDeviceSql.DeleteDeviceEntry((int)objList[0][0], ATSDevices.DGP.ToString(), (int)objList[0][1], mDbCommand);
    }

/// <summary>
/// Description: Delete the data of the given sensor.
/// </summary>
private void DoRecordDelete(int sensorId)
    {
    // Only the rows of this DGP with the consecutive sensor ids that SaveData writes, starting at
    // sensorId, are deleted.
    string sqlCommand = string.Format(@"DELETE FROM {0} WHERE DGP_ID = {1} AND SENSOR_ID >= {2} AND SENSOR_ID < {3}", mTableName, mKeyFields["DGP_ID"], sensorId, sensorId + o_numberOfSensors);
    DBMgr.ModifyData(mDbCommand, sqlCommand);
    this.SensorID_Text = string.Empty;
    sensorType.Text = string.Empty;
    OKBtn.Enabled = false;

    string sql = string.Format(@"SELECT POINT_ID, ENTRY_POINT_ID 
                                 FROM SYSTEM_DGP 
                                 WHERE DGP_ID = {0}", mKeyFields["DGP_ID"]);
    List<object[]> objList = DBMgr.GetArray(mDbCommand, sql);
    PanelDeviceSql.DeleteDeviceEntry((int)objList[0][0], ATSDevices.DGP.ToString(), (int)objList[0][1], mDbCommand);
    }

/// <summary>
/// Description: Resets all field values to null.
/// </summary>
private void ResetFielsData()
    {
    Dictionary<string, object> resetedFieldsData = new Dictionary<string, object>();
    foreach (KeyValuePair<string, object> keyValue in mFieldsData)
        {
        resetedFieldsData.Add(keyValue.Key, null);
        }
    mFieldsData = resetedFieldsData;
    }

/// <summary>
/// Description: Delete the data by clicking the Clear Button.
/// </summary>
private void Clear_Click(object sender, System.EventArgs e)
    {
    this.DoRecordDelete();
    this.ResetFielsData();

    if (mRefreshItemGrid != null)
        {
        this.mRefreshItemGrid.Invoke();
        }
    }

/// <summary>
/// Description: Set the control contents based on the database info.
/// </summary>
protected virtual void FillControls()
    {
    ms_loading = true;
    
    if (mFieldsData["SENSOR_ID"] != null)
        {
        sensorLabel.ReadOnly = true;
        }
    
    this.SensorID_Text = this.GetGUISensorID();
    
    // Type 0 and -1 both mean "not set", so the label is only filled for a positive type. The
    // label is then the 2-digit type followed by the 5-digit id.
    if (mSensorType > 0)
        {
        sensorType.Text = Enum.GetName(mAllSensorTypes, mSensorType);
        sensorLabel.Text = string.Format("{0:X2}{1}", mSensorType, this.SensorID_Text);
        }

    ms_loading = false;
    }

/// <summary>
/// Description: Handler of the form load event.
/// </summary>
private void DGPSensor_Load(object sender, EventArgs e)
    {
    this.OnFormLoad();
    }

/// <summary>
/// Description: This is the DGP sensor setup.
/// </summary>
protected virtual void SetSensorTypes()
    {
    mAllSensorTypes = mTypeMaker.GetDefType("ELEVATOR_SENSOR_TYPES");
    }

/// <summary>
/// Gets sensor name.
/// </summary>
/// <returns>The name.</returns>
public string GetName()
    {
    // An empty GUI id means no SENSOR_ID was stored, so an empty slot gets an empty caption.
    if (string.IsNullOrEmpty(this.GetGUISensorID()))
        {
        return string.Empty;
        }

    StringBuilder builder = new StringBuilder();
    builder.AppendFormat("{0} {1}", this.GetGUISensorID(), Enum.GetName(mAllSensorTypes, mSensorType));
    this.AppendNameDetails(builder);
    return builder.ToString();
    }

/// <summary>
/// Appends sensor details to StringBuilder.
/// </summary>
protected virtual void AppendNameDetails(StringBuilder sensorNameBuilder)
    {
    // Every subclass used through GetName must override this method, or the call throws.
    throw new InvalidOperationException("Name details was not set.");
    }

protected void AppendNameEnumDetails(StringBuilder sensorNameBuilder, string description, string enumName, string valueKey)
    {
    object value;
    // A missing key or a null value adds nothing, so optional details drop out of the name without
    // leaving a stray separator.
    if (mFieldsData.TryGetValue(valueKey, out value) && value != null)
        {
        sensorNameBuilder.Append(", ");
        if (!string.IsNullOrEmpty(description))
            {
            sensorNameBuilder.Append(CultureResources.GetString(description));
            sensorNameBuilder.Append(" ");
            }

        sensorNameBuilder.Append(Enum.GetName(mTypeMaker.GetDefType(enumName), value));
        }
    }

protected int SetNumberOfSensors
    {
    set { o_numberOfSensors = value; }
    }
/// <summary>
/// Reads sensor data from database.
/// </summary>
/// <returns><c>true</c> if the reading succesfull, otherwise <c>false</c>.</returns>
private bool ReadDB()
    {
    Dictionary<string, object> CollectedFieldsData = new Dictionary<string, object>();
    string cmd = this.BuildSelectCommand();
    List<object[]> readData = DBMgr.GetArray(mDbCommand, cmd);
    if (readData.Count == 0)
        {
        return false;
        }

    int index = 0;
    // This maps columns to fields by position. It relies on mFieldsData keeping its insertion
    // order, which matches the column order built in BuildSelectCommand.
    foreach (KeyValuePair<string, object> kv in mFieldsData)
        {
        if (readData[0][index] == DBNull.Value)
            {
            CollectedFieldsData.Add(kv.Key, null);
            }
        else
            {
            CollectedFieldsData.Add(kv.Key, readData[0][index]);
            }
        index++;
        }

    mFieldsData = CollectedFieldsData;
    return true;
    }

/// <summary>
/// Description: This function is triggered when the OK button of the form is pressed.
/// </summary>
protected virtual void OnOKClick()
    {
    this.SaveData(mKeyFields);
    }

public void SaveData(Dictionary<string, int> keyFields)
    {
    // The device entry and the existing rows are removed before inserting. Saving twice replaces
    // the data rather than adding to it.
    string sql = string.Format(@"SELECT POINT_ID, ENTRY_POINT_ID FROM SYSTEM_DGP WHERE DGP_ID = {0}", keyFields["DGP_ID"]);
    List<object[]> objList = DBMgr.GetArray(mDbCommand, sql);
    PanelDeviceSql.DeleteDeviceEntry((int)objList[0][0], ATSDevices.DGP.ToString(), (int)objList[0][1], mDbCommand);

    string clearSql = null;
    this.DoRecordDelete(keyFields["SENSOR_ID"]);

    for (int i = 0; i < o_numberOfSensors; i++)
        {
        int value;
        foreach (KeyValuePair<string, int> item in keyFields)
            {
            value = item.Value;

            if (item.Key.Equals("SENSOR_ID", System.StringComparison.InvariantCultureIgnoreCase))
                {
                // When several sensors are saved, the ids are consecutive. Saving 3 sensors from
                // id 5 writes ids 5, 6 and 7.
                value += i;
                }

            // The key fields are added to mFieldsData only for this insert and removed again
            // below. Leaving them in would make the Add on the next pass throw on a duplicate key.
            mFieldsData.Add(item.Key, value);
            }

        this.SetExtraData(i);

        this.ReadControlsSubData((o_numberOfSensors > 1), i);
        try
            {
            SqlCommandBuilder.PrepareInsertSQLCommand(mDbCommand, mTableName, mFieldsData);
            mDbCommand.ExecuteNonQuery();
            }
        finally
            {
            // The parameters are cleared even if the insert fails, because the shared command is
            // reused by later queries.
            mDbCommand.Parameters.Clear();
            }

        DBMgr.ModifyData(mDbCommand, clearSql);

        foreach (KeyValuePair<string, int> kv in keyFields)
            {
            mFieldsData.Remove(kv.Key);
            }
        }
    }

protected internal virtual void ReadControlsSubData(bool multi, int index) { }

/// <summary>
/// Check if the sensor is already definde anywhere in <see cref="DGPItemList"/>.
/// </summary>
public bool SensorAlreadyExists(int sensorId, int sensorType, int dgpId)
    {
    // Only other DGPs are searched (DGP_ID <>), so a sensor may appear again within the same DGP.
    string query = string.Format("SELECT SENSOR_ID FROM {0} WHERE SENSOR_ID = {1} AND DGP_ID <> {2} AND SENSOR_TYPE_ID = {3}", this.mTableName, sensorId, dgpId, sensorType);
    try
        {
        var duplicationCheck = DBMgr.GetSingleValuesArray(mDbCommand, query);
        if (duplicationCheck.Count > 0)
            {
            return true;
            }

        return false;
        }
    catch (Exception)
        {
        return true;
        }
    }

/// <summary>
/// Description: This function is triggered after the OK button of the form is pressed.
/// </summary>
private void SensorOKBtn_Click(object sender, System.EventArgs e)
    {
    try
        {
        // A read-only label means the record already existed and its id cannot change, so the
        // duplicate check is skipped.
        if (!this.sensorLabel.ReadOnly && this.SensorAlreadyExists(this.GetDBSensorID(), this.mSensorType, mKeyFields["DGP_ID"]))
            {
            string msg = string.Format(CultureResources.GetString("TXT_SENSOR_EXISTS"), sensorLabel.Text);
            MessageBox.Show(this, msg, CultureResources.GetString("TXT_ERROR"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            SensorID_Text = string.Empty;
            sensorType.Text = string.Empty;
            return;
            }

        this.OnOKClick();
        if (mRefreshItemGrid != null)
            {
            this.mRefreshItemGrid.Invoke();
            }
        }
    catch (Exception ex)
        {
        if (this.FailureLog.LogOn)
            {
            this.FailureLog.Write(string.Format("Error updating eevators: {0}", ex));
            }

        MessageBox.Show(ex.Message);
        }
    }
/// <summary>
/// Builds a select command.
/// </summary>
/// <returns>Built command.</returns>
private string BuildSelectCommand()
    {
    string whereParams = string.Empty;
    StringBuilder valuesBuilder = new StringBuilder();

    foreach (KeyValuePair<string, int> item in mKeyFields)
        {
        // Only the first key field adds the "WHERE" text; later ones follow the " AND " joins.
        // The trailing " AND " (5 characters) is then cut off.
        valuesBuilder.Append(string.Format(@"{0}{1} = {2}", valuesBuilder.Length == 0 ? "WHERE " : string.Empty, item.Key, item.Value));
        valuesBuilder.Append(string.Format(@" AND "));
        }

    if (valuesBuilder.Length > 0)
        {
        valuesBuilder.Remove(valuesBuilder.Length - 5, 5);
        }

    whereParams = valuesBuilder.ToString();
    string lastFieldName = string.Empty;
    StringBuilder fieldsForQueryBuilder = new StringBuilder();
    foreach (KeyValuePair<string, object> keyValue in mFieldsData)
        {
        fieldsForQueryBuilder.Append(keyValue.Key.ToString());
        fieldsForQueryBuilder.Append(", ");
        // Once the loop ends, lastFieldName holds the last field name, and it is passed as the final
        // argument.
        lastFieldName = keyValue.Key;
        }

    if (fieldsForQueryBuilder.Length > 0)
        {
        fieldsForQueryBuilder.Remove(fieldsForQueryBuilder.Length - 2, 2);
        }

    return SqlCommandBuilder.BuildSelectSQLCommand(this.mTableName, fieldsForQueryBuilder.ToString(), whereParams, lastFieldName);
    }

/// <summary>
/// Reads controls' data.
/// </summary>
protected virtual void ReadControlsData()
    {
    mFieldsData["SENSOR_TYPE_ID"] = (int)Enum.Parse(mAllSensorTypes, sensorType.Text);
    mFieldsData["SENSOR_ID"] = this.GetDBSensorID();
    }

/// <summary>
/// Gets sensor ID in user reable ID.
/// </summary>
/// <param name="sensorId">The sensor ID in database format.</param>
/// <returns>The sensor ID in user reable ID.</returns>
public static string GetInvertedToGUI(int sensorId)
{
// The GUI form of the id reorders the 5 hex digits as 3,4,1,2,0. For example "ABCDE" becomes
// "DEBCA".
string sensorId_Text = string.Format("{0:X5}", sensorId);
sensorId_Text = string.Format("{0}{1}{2}{3}{4}", sensorId_Text[3], sensorId_Text[4], sensorId_Text[1], sensorId_Text[2], sensorId_Text[0]);
return sensorId_Text;
}

public static int GetInvertedToDB(int sensorId)
{
string sensorId_Text = string.Format("{0:X5}", sensorId);
// This applies the reverse order, 4,2,3,0,1. Applied to "DEBCA" it gives back "ABCDE", so it
// undoes GetInvertedToGUI.
string updatedString = sensorId_Text[4].ToString() + sensorId_Text[2].ToString() + sensorId_Text[3].ToString() + sensorId_Text[0].ToString() + sensorId_Text[1].ToString();
return Convert.ToInt32(updatedString, 16);
}

/// <summary>
/// Clean resource.
/// </summary>
/// <param name="disposing">Value used to inndicate if the dispossable is required.</param>
protected override void Dispose(bool disposing)
    {
    if (disposing && (components != null))
        {
        components.Dispose();
        }

    base.Dispose(disposing);
    }

/// <summary>
/// Creates and lays out the form's controls.
/// </summary>
private void InitializeComponent()
    {
    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DGPSensor));
    this.Clear = new System.Windows.Forms.Button();
    this.OKBtn = new System.Windows.Forms.Button();
    this.sensorLabel = new System.Windows.Forms.TextBox();
    this.sensorType = new System.Windows.Forms.TextBox();
    this.lblSensor = new System.Windows.Forms.Label();
    this.lblST = new System.Windows.Forms.Label();
    this.groupBox2 = new System.Windows.Forms.GroupBox();
    this.btnCancel = new System.Windows.Forms.Button();
    this.SuspendLayout();
    // 
    // Clear
    // 
    this.Clear.DialogResult = System.Windows.Forms.DialogResult.No;
    resources.ApplyResources(this.Clear, "Clear");
    this.Clear.Name = "Clear";
    this.Clear.UseVisualStyleBackColor = true;
    this.Clear.Click += new System.EventHandler(this.Clear_Click);
    // 
    // OKBtn
    // 
    this.OKBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
    resources.ApplyResources(this.OKBtn, "OKBtn");
    this.OKBtn.Name = "OKBtn";
    this.OKBtn.UseVisualStyleBackColor = true;
    this.OKBtn.Click += new System.EventHandler(this.SensorOKBtn_Click);
    // 
    // sensorLabel
    // 
    resources.ApplyResources(this.sensorLabel, "sensorLabel");
    this.sensorLabel.Name = "sensorLabel";
    this.sensorLabel.TextChanged += new System.EventHandler(this.sensorLabel_TextChanged);
    this.sensorLabel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.sensorLabel_KeyPress);
    // 
    // sensorType
    // 
    resources.ApplyResources(this.sensorType, "sensorType");
    this.sensorType.Name = "sensorType";
    this.sensorType.ReadOnly = true;
    this.sensorType.TabStop = false;
    // 
    // lblSensor
    // 
    resources.ApplyResources(this.lblSensor, "lblSensor");
    this.lblSensor.Name = "lblSensor";
    // 
    // lblST
    // 
    resources.ApplyResources(this.lblST, "lblST");
    this.lblST.Name = "lblST";
    // 
    // groupBox2
    // 
    resources.ApplyResources(this.groupBox2, "groupBox2");
    this.groupBox2.Name = "groupBox2";
    this.groupBox2.TabStop = false;
    // 
    // btnCancel
    // 
    this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
    resources.ApplyResources(this.btnCancel, "btnCancel");
    this.btnCancel.Name = "btnCancel";
    this.btnCancel.UseVisualStyleBackColor = true;
    // 
    // DGPSensor
    // 
    this.AcceptButton = this.OKBtn;
    resources.ApplyResources(this, "$this");
    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    this.CancelButton = this.btnCancel;
    this.Controls.Add(this.btnCancel);
    this.Controls.Add(this.lblST);
    this.Controls.Add(this.lblSensor);
    this.Controls.Add(this.sensorType);
    this.Controls.Add(this.sensorLabel);
    this.Controls.Add(this.OKBtn);
    this.Controls.Add(this.Clear);
    this.Controls.Add(this.groupBox2);
    this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
    this.Name = "DGPSensor";
    this.ResumeLayout(false);
    this.PerformLayout();
    }
}
}
