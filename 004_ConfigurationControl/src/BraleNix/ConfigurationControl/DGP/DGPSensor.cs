// Joined from EvteTix 012 (DGPSensor.cs) into the BraleNix family: the DGP sensor form SensorPropertyEditor names.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using ZalvaRel.Configuration;
using UdPluginApi.Utilities;

using BraleNix.Config;
using BraleNix.Utilities;

namespace BraleNix.ConfigurationControl.DGP
{
  public partial class DGPSensor : Form
  {
    #region Data Members
    protected Type mAllSensorTypes;
    protected int mDGPTypeMin;
    protected int mDGPTypeMax;
    protected int mSensorType = -1;
    protected string mTableName;
    private bool m_InSetControl;
    protected Action mRefreshItemGrid;
    protected IDbCommand mDbCommand;
    protected TypeMaker mTypeMaker;
    protected Dictionary<string, int> mKeyFields;
    protected Dictionary<string, object> mFieldsData;
    private readonly IUdFailureLog mFailureLog;
    private String m_SensorIDText;
    private bool m_EmptyRecord;
    private IContainer components;
    private int m_SetNumberOfSensors = 1;
    #endregion Data Members

    #region Constructors
    public DGPSensor( IUdFailureLog failureLog, IDbCommand dbComm, TypeMaker typeMaker, 
                                     Dictionary<string, int> keyFields, string tableName)
    {
        mFailureLog = failureLog;
        InitializeComponent();
        Load += DGPSensor_Load;

        mDbCommand = dbComm;
        mTypeMaker = typeMaker;
        mKeyFields = keyFields;
        mTableName = tableName;
        mFieldsData = new Dictionary<string, object>();

        AddFields();
        // AddFields must run first, because CheckData reads the field names to build its query and
        // match the columns.
        IsRecordEmpty = !CheckData();

        SetSensorTypes();
        // This throws if SensorType is null, that is, for an empty record or a stored null value.
        mSensorType = Convert.ToInt32(mFieldsData["SensorType"]);
    }
    #endregion Constructors
    #region Properties

    protected IUdFailureLog failureLog
    {
        get { return mFailureLog; }
    }

    protected String SensorID_Text
    {
      get { return m_SensorIDText; }
      set { m_SensorIDText = value; }
    }
    #endregion Properties
    #region Protected Methods

    protected internal Point GetSensorTypeLabelLocation()
    {
        return lblSensorName.Location;
    }

    protected internal Point GetSensorTypeTextLocation()
    {
        return sensorType.Location;
    }

    protected internal void RelocateSensorType()
    {
        // Moves the type label and the type box down so their bottoms line up with the bottom of
        // the sensor label. The group box grows by the same amount.
        int deltY = sensorType.Location.Y + sensorType.Height - (sensorLabel.Location.Y + sensorLabel.Height);
        lblSensorName.SetBounds(0, lblSensorName.Location.Y + deltY, 0, 0, BoundsSpecified.Y);
        sensorType.SetBounds(0, sensorType.Location.Y + deltY, 0, 0, BoundsSpecified.Y);
        groupBox1.Height = groupBox1.Height + deltY;
    }

    protected virtual void AddFields()
    {
        mFieldsData.Add("SensorType", null);
        mFieldsData.Add("SensorId", null);
    }

    protected virtual void SetExtraData(int index)
    {
    }

    public void OnFormLoad()
    {
      // OK starts disabled, then is enabled only when a stored record exists. TextChanged enables
      // it again once the input is valid.
      OKBtn.Enabled = false;
      Cancel.Focus();
      if (IsRecordEmpty)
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
    #endregion Protected Methods

    #region Internal Methods
    public int? SensorId
    {
      get { return (int?)mFieldsData["SensorId"]; }
    }

    public int? SensorType
    {
      get { return (int?)mFieldsData["SensorType"]; }
    }
    #endregion Internal Methods
    #region Event Handlers
    /// <summary>
    ///   Possible characters for filtering
    /// </summary>
    private void SensorLabel_KeyPress(object sender, KeyPressEventArgs e)
    {
      e.KeyChar = Char.ToUpper(e.KeyChar);
      // Allows only digits, the letters A to F (after converting to upper case) and backspace
      // (character 8), matching the hex format that TextChanged parses.
      if ((!Char.IsDigit(e.KeyChar)) && (e.KeyChar != Convert.ToChar(8)) &&
          (e.KeyChar != 'A') && (e.KeyChar != 'B') && (e.KeyChar != 'C') && (e.KeyChar != 'D') && (e.KeyChar != 'E') && (e.KeyChar != 'F'))
        e.Handled = true;
    }

    public virtual void AfterSensorLabelEntered(bool valid)
    {
    }

    private void TextChanged(string text)
    {
      int sensorType;
      // Accepts exactly 7 hex characters: a 2-digit sensor type that must fall in
      // mDGPTypeMin..mDGPTypeMax, then a 5-digit sensor id. For example, with "1A0F3C2" the type
      // is 0x1A and the id text is "0F3C2". Any other input falls through to the reset below,
      // which disables OK and Clear and sets mSensorType back to -1.
      if ((text.Length == 7 )&&
          int.TryParse(text.Substring(0, 2), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out sensorType)  &&
          sensorType >= mDGPTypeMin && sensorType <= mDGPTypeMax)
      {
          string sensorID = text.Substring(2, 5);
          int sensorNum;
          if (int.TryParse(sensorID, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out sensorNum))
          {
              mSensorType = sensorType;
              SensorID_Text = sensorID;
              this.sensorType.Text = Enum.GetName(mAllSensorTypes, sensorType);
              OKBtn.Enabled = true;
              Clear.Enabled = true;
              AfterSensorLabelEntered(true);
              return;
          }
      }
      SensorID_Text = string.Empty;
      this.sensorType.Text = string.Empty;
      OKBtn.Enabled = false;
      Clear.Enabled = false;
      mSensorType = -1;
      AfterSensorLabelEntered(false);
    }

    public bool IsRecordEmpty
    {
      get { return m_EmptyRecord; }
      set { m_EmptyRecord = value; }
    }

    /// <summary>
    /// Filter Inputted Text
    /// </summary>
    private void SensorDataText_Changed(object sender, EventArgs e)
    {
      if (false == m_InSetControl)
        TextChanged(((TextBox)sender).Text);
    }

    protected virtual int GetDBSensorID()
    {
        return int.Parse(this.SensorID_Text, NumberStyles.AllowHexSpecifier);
    }

    protected virtual string GetGUISensorID()
    {
        return String.Format("{0:X5}", mFieldsData["SensorId"]);
    }

    private void DoClear()
    {
      // Uses the displayed id without the inverted digit order.
      int sensorId = GetDBSensorID(); // Get sensor id without invertion
      string sql = String.Format(ALS_Types.SQL_DELETE_SENSOR, mTableName, mKeyFields["DGP_ID"], sensorId, mSensorType);
      DBMgr.ModifyData(mDbCommand, sql);
      //Initialize the text box
      SensorID_Text = string.Empty;
      this.sensorType.Text = string.Empty;
      OKBtn.Enabled = false;
      Clear.Enabled = false;

      string command = String.Format(ALS_Types.SQL_DGP_ZONES, mKeyFields["DGP_ID"]);
      List<object[]> result = DBMgr.GetArray(mDbCommand, command);
      // After the sensor row is deleted, the panel's device entry is removed as well. The first
      // row of SQL_DGP_ZONES supplies the two ids. If that query returns no rows, this throws.
      DeviceDataCleaner.DeleteDeviceRecords((int)result[0][0], ATSDevices.DGP, (int)result[0][1], mDbCommand);
    }

    private void DoClear(int index)
    {
      string sql = String.Format(ALS_Types.SQL_DELETE_SENSOR_SINGLE, mTableName, mKeyFields["DGP_ID"], index);
      DBMgr.ModifyData(mDbCommand, sql);
      //Initialize the text box
      SensorID_Text = string.Empty;
      this.sensorType.Text = string.Empty;
      OKBtn.Enabled = false;

      string command = String.Format(ALS_Types.SQL_DGP_ZONES, mKeyFields["DGP_ID"]);
      List<object[]> result = DBMgr.GetArray(mDbCommand, command);
      DeviceDataCleaner.DeleteDeviceRecords((int)result[0][0], ATSDevices.DGP, (int)result[0][1], mDbCommand);
    }

    private void DoFieldClear()
    {
      // Keeps every field name but sets each value to null, because later code indexes these keys
      // directly.
      Dictionary<string, object> newFieldsData = new Dictionary<string, object>();
      foreach (KeyValuePair<string, object> keyValue in mFieldsData)
        newFieldsData.Add(keyValue.Key, null);
      mFieldsData = newFieldsData;
    }

    private void BtnClear_Click(object sender, EventArgs e)
    {
      DoClear();
      DoFieldClear();

      if (mRefreshItemGrid != null)
        mRefreshItemGrid();
    }

    /// <summary>
    /// Sets the display values of an object
    /// </summary>
    protected virtual void FillControls()
    {
      // Suppresses SensorDataText_Changed while the controls are filled, so that setting the text
      // here does not re-run validation or toggle the buttons.
      m_InSetControl = true;
      if (mFieldsData["SensorId"]  != null)
        sensorLabel.ReadOnly = true;

      SensorID_Text = GetGUISensorID();

      // mSensorType stays at -1 for an empty record, so the label text is filled only when a
      // stored type exists.
      if (mSensorType > 0)
      {
          sensorType.Text = Enum.GetName(mAllSensorTypes, mSensorType);
          // Builds the same 7-character form that TextChanged parses. The type uses hex
          // formatting (X2), matching how TextChanged reads those two digits.
          sensorLabel.Text = String.Format("{0:X2}{1}", mSensorType, SensorID_Text);
      }
      m_InSetControl = false;
    }

    /// <summary>
    ///     Called from Form_Load() to perform any specific code needed for a
    ///     containing Form to initialize its controls from the Field Data
    /// </summary>
    private void DGPSensor_Load(Object sender, EventArgs e)
    {
      OnFormLoad();
    }
    #endregion Event Handlers


    protected virtual void SetSensorTypes()
    {
        mAllSensorTypes = mTypeMaker.GetDefType("DGPType");
    }

    public string GetName()
    {
        if (String.IsNullOrEmpty(GetGUISensorID())) return String.Empty;

        StringBuilder sensorNameBuilder = new StringBuilder();
        sensorNameBuilder.AppendFormat("[{0}-{1}]",
            GetGUISensorID(),
            Enum.GetName(mAllSensorTypes, mSensorType));
        AppendNameDetails(sensorNameBuilder);
        return sensorNameBuilder.ToString();      
    }

    protected virtual void AppendNameDetails(StringBuilder sensorNameBuilder)
    {
        // Every subclass that uses GetName must override this method.
        throw new InvalidOperationException( "AppendNameDetails must be overridden");
    }

    protected void AppendNameEnumDetails(StringBuilder sensorNameBuilder, string description, string enumName, string valueKey)
    {
        object storedValue;
        if (mFieldsData.TryGetValue(valueKey, out storedValue)
         && storedValue != null)
        {
            sensorNameBuilder.Append(", ");
            if (!String.IsNullOrEmpty(description))
            {
                sensorNameBuilder.Append(CultureResources.GetString(description));
                sensorNameBuilder.Append(": ");
            }
            sensorNameBuilder.Append(Enum.GetName(mTypeMaker.GetDefType(enumName), storedValue));      
        }
    }

    protected int SetNumberOfSensors
    {
      set {m_SetNumberOfSensors = value;}
    }

    #region DAL
    private bool CheckData()
    {
        Dictionary<string, object> newFieldsData = new Dictionary<string, object>();
        string command = CreateSelectSQLCommand();
        List<object[]> result = DBMgr.GetArray(mDbCommand, command);
        if (result.Count == 0)
        {
            return false;
        }
        else
        {
            int i = 0;
            foreach (KeyValuePair<string, object> keyValue in mFieldsData)
            {
                // Values are taken by position. This depends on mFieldsData enumerating in the
                // same order as the select list built by CreateSelectSQLCommand. DBNull is mapped
                // to null so that the nullable getters can cast.
                if (result[0][i] == DBNull.Value)
                    newFieldsData.Add(keyValue.Key, null);
                else
                    newFieldsData.Add(keyValue.Key, result[0][i]);
                i++;
            }
            mFieldsData = newFieldsData;
            return true;
        }
    }
    #endregion DAL

    #region DAL
    protected virtual void OnOKClick()
    {
        SaveData(mKeyFields);
    }

    public void SaveData(Dictionary<string, int> keyFields)
    {
        string command = String.Format(ALS_Types.SQL_DGP_ZONES, keyFields["DGP_ID"]);
        List<object[]> result = DBMgr.GetArray(mDbCommand, command);
        // Removes the panel's device entry before writing, in the same way as the clear path.
        DeviceDataCleaner.DeleteDeviceRecords((int)result[0][0], ATSDevices.DGP, (int)result[0][1], mDbCommand);

        // Clears the row at each zone that the loop below writes.
        for (int j = 0; j < m_SetNumberOfSensors; j++)
          DoClear(keyFields["SensZone"] + j);

        // Writes m_SetNumberOfSensors rows, one per consecutive zone. For example, with SensZone =
        // 4 and a count of 3, it writes zones 4, 5 and 6. The key fields are added before the
        // insert and removed after it, so the next pass can add them again without a duplicate-key
        // exception from Dictionary.Add.
        for (int j = 0; j < m_SetNumberOfSensors; j++)
        {
          int key = 0;
          foreach (KeyValuePair<string, int> keyValue in keyFields)
          {
            key = keyValue.Value;
            if (keyValue.Key.Equals("SensZone", StringComparison.InvariantCultureIgnoreCase))
              key += j;
            mFieldsData.Add(keyValue.Key, key);
          }

          SetExtraData(j);
          ReadControlsSubData((m_SetNumberOfSensors > 1), j);

          try
          {
              SqlCommandBuilder.PrepareInsertSQLCommand(mDbCommand, mTableName, mFieldsData);
              mDbCommand.ExecuteNonQuery();
          }
          finally
          {
            // Clears the parameters even when the insert throws, because mDbCommand is shared and
            // leftover parameters would carry into the next command.
            mDbCommand.Parameters.Clear();
          }

          foreach (KeyValuePair<string, int> keyValue in keyFields)
          {
            mFieldsData.Remove(keyValue.Key);
          }
        }


    }

    protected internal virtual void ReadControlsSubData(bool multi, int index)
    {
    }


    /// <summary>
    /// Check if exists a previous added item referring to the same sensor id and sensor type
    /// </summary>
    public bool SensorAlreadyExists(int sensorId, int sensorType, int dgpId)
    {
        string string_command = String.Format(ALS_Types.SQL_SENSOR_ALREADY_EXISTS, mTableName, sensorId, dgpId, sensorType);
        try
        {
            var result = DBMgr.GetSingleValuesArray(mDbCommand, string_command);
            if (result.Count > 0)
                return true;
            else
                return false;
        }
        catch (Exception)
        {
            // Any failure in the lookup counts as a clash, so the save is blocked instead of
            // risking a duplicate.
            return true;
        }
    }

    /// <summary>
    /// OK button click event handler
    /// </summary>
    private void BtnOK_Click(object sender, EventArgs e)
    {
      try
      {
          // The duplicate check runs only for a new entry. When a stored sensor is loaded, the
          // label is read-only, so re-saving it is not reported as a clash with itself.
          if (!sensorLabel.ReadOnly &&
            SensorAlreadyExists(GetDBSensorID(), mSensorType, mKeyFields["DGP_ID"]))        //check if we have a clash
        {
          string message = String.Format(CultureResources.GetString("msgSensorIDAlreadyExists"), sensorLabel.Text);

          MessageBox.Show(this,
                             message,
                             CultureResources.GetString("msgSensorIDAlreadyExistsCaption"),
                             MessageBoxButtons.OK,
                             MessageBoxIcon.Stop);
          // Clears only the backing text and the type box. The entered label text is left
          // unchanged.
          SensorID_Text = string.Empty;                       //clear fields as data is incorrect
          this.sensorType.Text = string.Empty;

          return;                                                     //don't do anything else
        }

        OnOKClick();//Save Dialog Data

        if (mRefreshItemGrid != null)
            mRefreshItemGrid();//refresh grid
      }
      catch (Exception ex)
      {
          if (failureLog.LogOn)
          {
              failureLog.Write(string.Format("Sensor.BntOK_Click failure: {0}", ex));
          }
          MessageBox.Show(ex.Message);
      }
    }
    #endregion DAL
    #region Helper Functions

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Private Methods

    #region DAL
    private string CreateSelectSQLCommand()
    {
      StringBuilder whereClause = new StringBuilder();
      foreach (KeyValuePair<string, int> keyValue in mKeyFields)
      {
        // Builds "key = value" pairs joined by " AND ". The final 5 characters are the trailing "
        // AND ", which is removed.
        whereClause.Append(String.Format("{0} = {1}", keyValue.Key, keyValue.Value));
        whereClause.Append(string.Format(" AND "));
      }
      if (whereClause.Length > 0)
      {
        whereClause.Remove(whereClause.Length - 5, 5);
      }

      string returnValue = whereClause.ToString();
      string queryString = string.Empty;
      StringBuilder selectClause = new StringBuilder();
      foreach (KeyValuePair<string, object> keyValue in mFieldsData)
      {
        selectClause.Append(keyValue.Key.ToString());
        selectClause.Append(", ");
        // After the loop, this holds the last field name.
        queryString = keyValue.Key;
      }
      if (selectClause.Length > 0)
      {
        // Removes the trailing ", " after the last column name.
        selectClause.Remove(selectClause.Length - 2, 2);
      }

      return SqlCommandBuilder.BuildSelectSQLCommand(mTableName, selectClause.ToString(), returnValue, queryString);
    }
    #endregion DAL

    /// <summary>
    /// ReadControls from text boxes
    /// </summary>
    protected virtual void ReadControlsData()
    {
      mFieldsData["SensorType"] = (int)Enum.Parse(mAllSensorTypes, sensorType.Text);
      mFieldsData["SensorId"] = GetDBSensorID(); // Don't invert the SensorId
    }

    public static string GetInvertedToGUI(int sensorId)
    {
        string sensorNum = String.Format("{0:X5}", sensorId);
        // Rearranges the five hex digits as 3,4,1,2,0. For example, id 0x12345 gives "12345",
        // which becomes "45231".
        sensorNum = sensorNum[3] + "" + sensorNum[4] + "" + sensorNum[1] + "" + sensorNum[2] + "" + sensorNum[0];
        return sensorNum;
    }

    public static int GetInvertedToDB(int sensorId)
    {
        string sensorNum = String.Format("{0:X5}", sensorId);
        // This is the reverse of GetInvertedToGUI: the digit order 4,2,3,0,1 turns "45231" back
        // into "12345". The two methods must stay mirror images of each other.
        sensorNum = sensorNum[4] + "" + sensorNum[2] + "" + sensorNum[3] + "" + sensorNum[0] + "" + sensorNum[1];
        return int.Parse(sensorNum, NumberStyles.AllowHexSpecifier);
    }
    #endregion Private Methods
    #endregion Helper Functions
  }
}
