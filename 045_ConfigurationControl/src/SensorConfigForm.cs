/*
 * Adds a sensor-type choice and a sensor-count choice to the DGPSensor form, and keeps them in
 * three extra entries of the base's field data. AddFields registers those entries, FillControls
 * loads the combos and the stored values, and ReadControlsData and ReadControlsSubData write the
 * values back. When a new record asks for more than one sensor, OnOKClick first queries the
 * database for each extra key and stops with a message if any row already exists.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using IXRIREL.ConfigurationControl.DGP;
using IXRIREL.Utilities;
using IXRIREL.Config;


internal class SensorConfigForm : DGPSensor
{
    /// <summary>
    /// Enum behind the sensor-count combo; its position in the list is used as the count minus one.
    /// </summary>
    protected Type sensorCountEnumType;

    private Type EOD_SENSOR_VALUE_TYPES;

    /// <summary>
    /// SQL format string filled with the table name and two key values in HasNoDuplicateSensors.
    /// </summary>
    private string SENSOR_COUNT_SQL = StringTable.qj(-877436473);

    private IContainer components;

    protected ComboBox sensorCountCombo;

    private Label NUMBER_OF_SENSOR_LABEL;

    private Label SENSOR_TYPE_LABEL;

    private ComboBox SENSOR_TYPE_COMBOBOX;

    public SensorConfigForm(IUdFailureLog failureLog, Dictionary<string, int> sensorOfTypeDictionary, string recordPrefix, IDbCommand dbCommand, TypeMaker typeMaker, Action refreshItemGrid) : base(failureLog, dbCommand, typeMaker, sensorOfTypeDictionary, recordPrefix)
    {
        this.InitializeComponent();
        this.mRefreshItemGrid = refreshItemGrid;
    }

    protected override void AddFields()
    {
        this.mFieldsData.Add(StringTable.qj(-877436544), null);
        this.mFieldsData.Add(StringTable.qj(-877436501), null);
        this.mFieldsData.Add(StringTable.qj(-877436485), null);
        base.AddFields();
    }

    /// <summary>
    /// Base controls are filled first; the enum types are then resolved, and the combo selections
    /// come from the field data.
    /// </summary>
    protected override void FillControls()
    {
        base.FillControls();
        this.sensorCountEnumType = this.mTypeMaker.GetDefType(StringTable.qj(-877436601));
        this.EOD_SENSOR_VALUE_TYPES = this.mTypeMaker.GetDefType(StringTable.qj(-877436564));
        this.sensorCountCombo.DataSource = Enum.GetValues(this.sensorCountEnumType);
        this.SENSOR_TYPE_COMBOBOX.DataSource = Enum.GetValues(this.EOD_SENSOR_VALUE_TYPES);
        // Enum.GetValues sorts by value, so for non-negative values the first and last entries are
        // the smallest and largest sensor types; the cast needs an int-based enum.
        int[] sensorTypes = (int[])Enum.GetValues(this.mAllSensorTypes);
        this.mDGPTypeMin = sensorTypes[0];
        this.mDGPTypeMax = sensorTypes[sensorTypes.Length - 1];
        // An existing record cannot change its sensor count.
        if (!this.IsRecordEmpty)
        {
            this.sensorCountCombo.Enabled = false;
        }
        if (this.mFieldsData[StringTable.qj(-877436544)] != null)
        {
            this.SENSOR_TYPE_COMBOBOX.SelectedIndex = (int)this.mFieldsData[StringTable.qj(-877436544)];
        }
        // A set flag selects index 3 (four sensors); otherwise the count is one.
        if (Convert.ToBoolean(this.mFieldsData[StringTable.qj(-877436501)]))
        {
            this.sensorCountCombo.SelectedIndex = 3;
            return;
        }
        this.sensorCountCombo.SelectedIndex = 0;
    }

    /// <summary>
    /// Returns false when any extra sensor key already has rows, and also records the chosen count
    /// in SetNumberOfSensors. For example, SelectedIndex 2 means three sensors, so keys with
    /// offsets 1 and 2 are checked.
    /// </summary>
    protected bool HasNoDuplicateSensors()
    {
        if (this.sensorCountCombo.SelectedIndex > 0)
        {
            base.SetNumberOfSensors = this.sensorCountCombo.SelectedIndex + 1;
            for (int i = 1; i <= this.sensorCountCombo.SelectedIndex; i++)
            {
                string cmdText = string.Format(SENSOR_COUNT_SQL, this.mTableName, this.mKeyFields[StringTable.qj(-877433949)] + i, this.mKeyFields[StringTable.qj(-877433938)]);
                if (DBMgr.GetArray(this.mDbCommand, cmdText).Count > 0)
                {
                    return false;
                }
            }
        }
        else
        {
            base.SetNumberOfSensors = 1;
        }
        return true;
    }

    protected override void ReadControlsData()
    {
        this.mFieldsData[StringTable.qj(-877436544)] = this.SENSOR_TYPE_COMBOBOX.SelectedIndex;
        // Both flags are reset here; ReadControlsSubData is what sets them to 0 or 1.
        this.mFieldsData[StringTable.qj(-877436501)] = null;
        this.mFieldsData[StringTable.qj(-877436485)] = null;
        base.ReadControlsData();
    }

    protected internal override void ReadControlsSubData(bool isIoIisDigital, int selectedSensor)
    {
        // First flag is 1 only for a digital input with sensor 0; the second is 1 for any sensor
        // after the first.
        this.mFieldsData[StringTable.qj(-877436501)] = ((isIoIisDigital && selectedSensor == 0) ? 1 : 0);
        this.mFieldsData[StringTable.qj(-877436485)] = ((selectedSensor > 0) ? 1 : 0);
    }

    protected override void SetExtraData(int extraInfo)
    {
        // A new record given positive extra info starts with sensor type index 1.
        if (this.IsRecordEmpty && extraInfo > 0)
        {
            this.mFieldsData[StringTable.qj(-877436544)] = 1;
        }
    }

    protected override void AppendNameDetails(StringBuilder sbName)
    {
        this.AppendNameEnumDetails(sbName, StringTable.qj(-877436559), StringTable.qj(-877436564), StringTable.qj(-877436544));
    }

    protected override void OnOKClick()
    {
        // The duplicate check runs only for new records. DialogResult.None keeps the dialog open
        // so the user can change the count.
        if (this.IsRecordEmpty && !this.HasNoDuplicateSensors())
        {
            MessageBox.Show(this, CultureResources.GetString(StringTable.qj(-877436651)), CultureResources.GetString(StringTable.qj(-877429499)), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1, 0);
            base.DialogResult = DialogResult.None;
            return;
        }
        this.ReadControlsData();
        base.OnOKClick();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Each SetChildIndex(…, 0) moves a control to the front, so the last one moved, the sensor
    /// type label, ends up on top.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(SensorConfigForm));
        this.sensorCountCombo = new ComboBox();
        this.NUMBER_OF_SENSOR_LABEL = new Label();
        this.SENSOR_TYPE_COMBOBOX = new ComboBox();
        this.SENSOR_TYPE_LABEL = new Label();
        base.SuspendLayout();
        componentResourceManager.ApplyResources(this.sensorLabel, StringTable.qj(-877433666));
        componentResourceManager.ApplyResources(this.sensorType, StringTable.qj(-877433780));
        this.sensorCountCombo.DropDownStyle = ComboBoxStyle.DropDownList;
        this.sensorCountCombo.FormattingEnabled = true;
        componentResourceManager.ApplyResources(this.sensorCountCombo, StringTable.qj(-877436637));
        this.sensorCountCombo.Name = StringTable.qj(-877436637);
        componentResourceManager.ApplyResources(this.NUMBER_OF_SENSOR_LABEL, StringTable.qj(-877433085));
        this.NUMBER_OF_SENSOR_LABEL.Name = StringTable.qj(-877433085);
        this.SENSOR_TYPE_COMBOBOX.DropDownStyle = ComboBoxStyle.DropDownList;
        this.SENSOR_TYPE_COMBOBOX.FormattingEnabled = true;
        componentResourceManager.ApplyResources(this.SENSOR_TYPE_COMBOBOX, StringTable.qj(-877436622));
        this.SENSOR_TYPE_COMBOBOX.Name = StringTable.qj(-877436622);
        componentResourceManager.ApplyResources(this.SENSOR_TYPE_LABEL, StringTable.qj(-877433051));
        this.SENSOR_TYPE_LABEL.Name = StringTable.qj(-877433051);
        componentResourceManager.ApplyResources(this, StringTable.qj(-877430519));
        base.Controls.Add(this.SENSOR_TYPE_LABEL);
        base.Controls.Add(this.SENSOR_TYPE_COMBOBOX);
        base.Controls.Add(this.sensorCountCombo);
        base.Controls.Add(this.NUMBER_OF_SENSOR_LABEL);
        base.Name = StringTable.qj(-877436706);
        base.Controls.SetChildIndex(this.Clear, 0);
        base.Controls.SetChildIndex(this.OKBtn, 0);
        base.Controls.SetChildIndex(this.sensorLabel, 0);
        base.Controls.SetChildIndex(this.sensorType, 0);
        base.Controls.SetChildIndex(this.NUMBER_OF_SENSOR_LABEL, 0);
        base.Controls.SetChildIndex(this.sensorCountCombo, 0);
        base.Controls.SetChildIndex(this.SENSOR_TYPE_COMBOBOX, 0);
        base.Controls.SetChildIndex(this.SENSOR_TYPE_LABEL, 0);
        base.ResumeLayout(false);
        base.PerformLayout();
    }
}
