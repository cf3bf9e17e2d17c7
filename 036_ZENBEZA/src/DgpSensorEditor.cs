/*
 * An editor for DGP sensor records that adds a sub-type drop-down to the zone editor. The sensor
 * type picks which enum from mTypeMaker supplies the sub-types: 16 uses PasChartSubType, 17 uses
 * SimulationProcessSubType and 24 uses DeviceSimulationProcessSubType. FillControls binds the
 * Configuration list and, if a sub-type is already stored, fills SensorSubType.
 * AfterSensorLabelEntered shows or hides the sub-type list and switches Configuration on or off.
 * ReadControlsData copies the chosen sub-type into mFieldsData["config_type_sub"] before the base
 * reads the other controls. Sensor ids are converted between their GUI and DB forms through
 * DGPSensor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Data;

using UdPluginApi.Utilities;
using ZalvaRel;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZENBEZA.Config;
using ZENBEZA.Utilities.common;
using ZENBEZA.ConfigurationControl.DGP;

internal sealed class DgpSensorEditor : DgpSensorZoneEditor
{
    /// <summary>
    /// Holds the members of the sub-type enum for the current sensor type; it starts hidden and
    /// only SetPasChartSubTypeSelected makes it visible.
    /// </summary>
    private ComboBox SensorSubType;

    #region Constructor
    public DgpSensorEditor(IUdFailureLog err, Dictionary<string, int> propIds, string tableName, IDbCommand sqlCommand, TypeMaker typeMaker, Action fn)
        : base(err, propIds, tableName, sqlCommand, typeMaker, fn)
    {
        InitializeComponent();
    }
    #endregion

    #region Runtime methods
    /// <summary>
    /// An unassigned label hides the sub-type list and leaves Configuration as it was; an assigned
    /// one rebuilds the list from the stored config_type_sub.
    /// </summary>
    public override void AfterSensorLabelEntered(Boolean isAssignToThisRecord)
    {
        if(!isAssignToThisRecord)
        {
            // Unassigned panel
            SensorSubType.Visible = false;
            return;
        }
        //Assigned panel, test for 'SubType' combo
        Type pasChartType = null;
        // pasChartType stays null for sensor types other than 16, 17 and 24, which routes them to
        // the disabled branch.
        object value = GetPasChartSubType(mSensorType, mFieldsData["config_type_sub"], out pasChartType);
        // Lets initialise the combobox list.
        if (pasChartType != null)
        {
            SetPasChartSubTypeSelected(Enum.GetValues(pasChartType), value);
            Configuration.Enabled = true;
        }
        else
        {
            // Turn off the combobox
            Configuration.SelectedIndex = 0;
            Configuration.Enabled = false;
        }
        // Type 17 keeps its sub-type list, but Configuration is forced back to the first entry and
        // disabled, overriding the enable set above.
        if (mSensorType == 17)  //simulation process types
        {
            Configuration.SelectedIndex = 0;
            Configuration.Enabled = false;
        }
    }

    /// <summary>
    /// Returns the stored number as a member of the matching enum and outputs that enum type. For
    /// example, sensorType 24 with currentValue 2 yields the DeviceSimulationProcessSubType member
    /// for 2. A null currentValue still outputs the type but returns null.
    /// </summary>
    private object GetPasChartSubType(int sensorType, object currentValue, out Type pasChartType)
    {
        // Initialise the combo-box:
        object enumValue = null;
        pasChartType = null;
        // Get the 'SubType' type for the type of sensor.
        if (sensorType == 16)
        {
            // Pas sensor.
            if (currentValue != null)
                enumValue = Enum.ToObject(mTypeMaker.GetDefType("PasChartSubType"), currentValue);
            pasChartType = mTypeMaker.GetDefType("PasChartSubType");
        }
        else if (sensorType == 17)
        {
            // Simulation process sensor.
            if (currentValue != null)
                enumValue = Enum.ToObject(mTypeMaker.GetDefType("SimulationProcessSubType"), currentValue);
            pasChartType = mTypeMaker.GetDefType("SimulationProcessSubType");
        }
        else if(sensorType == 24)
        {
            // Device simulation process sensor.
            if (currentValue != null)
                enumValue = Enum.ToObject(mTypeMaker.GetDefType("DeviceSimulationProcessSubType"), currentValue);
            pasChartType = mTypeMaker.GetDefType("DeviceSimulationProcessSubType");
        }

        return enumValue;
    }

    /// <summary>
    /// Acts only on an empty (newly assigned) record and only when a member is picked (index &gt;
    /// 0). It then sets config_type to 1, and sets config_type_sub to 2 for types 16 and 24; type
    /// 17 gets no default sub-type.
    /// </summary>
    protected override void SetExtraData(Int32 memberDropDownSelected)
    {
        // Test to see if the record is newly assigned.
        if (IsRecordEmpty)
        {
            // if type is assigned then add a default value to mFieldsData["config_type"];
            if (memberDropDownSelected > 0)
                mFieldsData["config_type"] = 1;
            if(this.mSensorType == 16)
            {
                if (memberDropDownSelected > 0)
                    this.mFieldsData["config_type_sub"] = 2;
            }
            else if (this.mSensorType == 24 && memberDropDownSelected > 0)
            {
                // device simulation process sensor.
                this.mFieldsData["config_type_sub"] = 2;
            }
        }
    }

    /// <summary>
    /// The config_type text goes in under the ShortLabel prefix, then the sub-type name with no
    /// prefix; other sensor types get only the config_type part.
    /// </summary>
    protected override void AppendNameDetails(StringBuilder nameBuilder)
    {
        AppendNameEnumDetails(nameBuilder, "ShortLabel", "PrinterInterfaceType", "config_type");
        switch (mSensorType)
        {
            case 16:
                AppendNameEnumDetails(nameBuilder, null, "PasChartSubType", "config_type_sub");
                break;
            case 17:
                AppendNameEnumDetails(nameBuilder, null, "SimulationProcessSubType", "config_type_sub");
                break;
            case 24:
                AppendNameEnumDetails(nameBuilder, null, "DeviceSimulationProcessSubType", "config_type_sub");
                break;
        }
    }

    protected override void FillControls() //this is executed after all controls are added 
    {
        base.FillControls();
        // Populate 'error-general-configuration' drop-down list.
        mConfigType = mTypeMaker.GetDefType("ConfigType");
        Configuration.DataSource = Enum.GetValues(mConfigType);
        Configuration.Enabled = false;

        // Find the type of sensor(s) this is a device for:
        Array allAssociatedSensors = ((Array)Enum.GetValues(mAllSensorTypes));
        // Enum.GetValues sorts by binary value, so the last element is the highest DGPSensorType
        // value.
        mDGPTypeMin = 2;

        mDGPTypeMax = (int)allAssociatedSensors.GetValue(allAssociatedSensors.Length - 1);

        // Records without a stored sub-type leave the list unbound here; AfterSensorLabelEntered
        // fills it later.
        if (mFieldsData["config_type_sub"] != null)
        {
            Type pasChartType = null;
            object value = GetPasChartSubType(mSensorType, mFieldsData["config_type_sub"], out pasChartType);
            // Lets initialise the combobox list.
            if (pasChartType != null)
                SetPasChartSubTypeSelected(Enum.GetValues(pasChartType), value);
        }
    }

    protected override void OnOKClick()
    {
        base.OnOKClick();
    }

    /// <summary>
    /// Returns null when the record has no DGP_Index_ID yet; otherwise converts the DB index to its
    /// GUI form.
    /// </summary>
    protected override string GetGUISensorID()
    {
        if (mFieldsData["DGP_Index_ID"] == null)
            return null;
        return DGPSensor.GetInvertedToGUI((Int32)mFieldsData["DGP_Index_ID"]);
    }
    /// <summary>
    /// The label text is read as hex without a 0x prefix, so "1A" becomes 26 before conversion;
    /// empty or non-hex text makes Int32.Parse throw.
    /// </summary>
    protected override Int32 GetDBSensorID()
    {
        return DGPSensor.GetInvertedToDB(Int32.Parse(SensorID_Text, System.Globalization.NumberStyles.AllowHexSpecifier));
    }
    #endregion

    #region Generated methods (and Dispose)
    /// <summary>
    /// config_type_sub starts as null, which FillControls takes to mean no stored sub-type.
    /// </summary>
    protected override void AddFields()
    {
        //Extra fields read from DB
        mFieldsData.Add("config_type_sub", null); //config_type_sub
        base.AddFields();
    }

    /// <summary>
    /// FillControls reads the highest sensor type from this enum, so it must be set before
    /// FillControls runs.
    /// </summary>
    protected override void SetSensorTypes()
    {
        mAllSensorTypes = mTypeMaker.GetDefType("DGPSensorType");
    }

    /// <summary>
    /// With nothing selected, for example when the list was never bound, the stored config_type_sub
    /// is left unchanged.
    /// </summary>
    protected override void ReadControlsData()
    {
        // Never forget the 'Type':
        int pasChartSubType = SensorSubType.SelectedItem == null ? -1 : (Int32)SensorSubType.SelectedItem;
        if (pasChartSubType != -1)
            mFieldsData["config_type_sub"] = pasChartSubType;
        // Run base method.
        base.ReadControlsData();
    }
    /// <summary>
    /// Binds the list first, so the selection can be set; a null selectedValue keeps the default
    /// item the binding picks.
    /// </summary>
    private void SetPasChartSubTypeSelected(object listValue, object selectedValue)
    {
        this.SensorSubType.DataSource = listValue;
        if (selectedValue != null)
        {
            this.SensorSubType.SelectedItem = selectedValue;
        }
        SensorSubType.Visible = true;
    }
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Sets margins on the inherited controls and adds SensorSubType hidden at (112, 127). Each
    /// SetChildIndex(..., 0) brings a control to the front, so SensorSubType, set last, ends up on
    /// top.
    /// </summary>
    private void InitializeComponent()
    {
        this.SensorSubType = new ComboBox();
        this.SuspendLayout();
        // 
        // Configuration
        // 
        this.Configuration.Margin = new System.Windows.Forms.Padding(2);
        this.Configuration.Size = new System.Drawing.Size(92, 21);
        // 
        // sensorLabel
        // 
        this.sensorLabel.Margin = new System.Windows.Forms.Padding(4);
        // 
        // sensorType
        // 
        this.sensorType.Margin = new System.Windows.Forms.Padding(4);
        // SensorSubType
        // 
        this.SensorSubType.DropDownStyle = ComboBoxStyle.DropDownList;
        this.SensorSubType.FormattingEnabled = true;
        this.SensorSubType.Location = new System.Drawing.Point(112, 127);
        this.SensorSubType.Margin = new System.Windows.Forms.Padding(2);
        this.SensorSubType.Name = "SensorSubType";
        this.SensorSubType.Size = new System.Drawing.Size(108, 21);
        this.SensorSubType.TabIndex = 16;
        this.SensorSubType.Visible = false;
        // 
        // ConfigurationControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(311, 210);
        this.Controls.Add(this.SensorSubType);
        this.Name = "ConfigurationControl";
        this.Controls.SetChildIndex(this.Configuration, 0);
        this.Controls.SetChildIndex(this.Clear, 0);
        this.Controls.SetChildIndex(this.OKBtn, 0);
        this.Controls.SetChildIndex(this.sensorLabel, 0);
        this.Controls.SetChildIndex(this.sensorType, 0);
        this.Controls.SetChildIndex(this.SensorSubType, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion
}
