// Joined from EvteTix 012 (DgpSensorDialog.cs) into the BraleNix family as ServiceDialog, the zone form SensorPropertyEditor names.
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;

using BraleNix.Config;

using BraleNix.ConfigurationControl.DGP;

using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal class ServiceDialog : DGPSensor
{
    protected Type sensorTypeEnum;

    private Type positionEnum;

    private IContainer components;

    protected ComboBox sensorCountBox;

    private Label label2;

    private Label label3;

    private ComboBox positionBox;

    /// <summary>
    /// Placeholders are table name, sensor id and perimeter id.
    /// </summary>
    private string existingSensorQuery = "Select * from {0} where SENSOR_ID={1} and PERIMETER_ID={2}";

    public ServiceDialog(IUdFailureLog failureLog, Dictionary<string, int> zone_card, string language, IDbCommand config_db, TypeMaker TypeDef, Action refresh_callback)
        : base(failureLog, config_db, TypeDef, zone_card, language)
    {
        InitializeComponent();
        mRefreshItemGrid = refresh_callback;
    }

    protected override void AddFields()
    {
        mFieldsData.Add("WingPosition", null);
        mFieldsData.Add("IsWing", null);
        mFieldsData.Add("HasWing", null);
        base.AddFields();
    }

    protected override void FillControls()
    {
        base.FillControls();
        sensorTypeEnum = mTypeMaker.GetDefType("WingSensorType");
        positionEnum = mTypeMaker.GetDefType("WingPosition");
        sensorCountBox.DataSource = Enum.GetValues(sensorTypeEnum);
        positionBox.DataSource = Enum.GetValues(positionEnum);
        // The first and last values of the sensor type enum set the allowed DGP type range,
        // assuming the values are sorted.
        int[] array = (int[])Enum.GetValues(mAllSensorTypes);
        mDGPTypeMin = array[0];
        mDGPTypeMax = array[array.Length - 1];
        // The sensor count can only be chosen when adding a new record.
        if (!IsRecordEmpty)
        {
            sensorCountBox.Enabled = false;
        }
        if (mFieldsData["WingPosition"] != null)
        {
            positionBox.SelectedIndex = (int)mFieldsData["WingPosition"];
        }
        if (Convert.ToBoolean(mFieldsData["IsWing"]))
        {
            // A stored wing sensor selects sensor count index 3; anything else selects 0.
            sensorCountBox.SelectedIndex = 3;
        }
        else
        {
            sensorCountBox.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Index n means n+1 sensors; the following ids SENSOR_ID+1 to SENSOR_ID+n on the same
    /// perimeter must be free. Example: index 2 with id 10 checks 11 and 12.
    /// </summary>
    protected bool CanSetSensorCount()
    {
        if (sensorCountBox.SelectedIndex > 0)
        {
            SetNumberOfSensors = sensorCountBox.SelectedIndex + 1;
            string command = string.Empty;
            for (int num = 1; num <= sensorCountBox.SelectedIndex; num++)
            {
                command = string.Format(existingSensorQuery, mTableName, mKeyFields["SENSOR_ID"] + num, mKeyFields["PERIMETER_ID"]);
                List<object[]> singleValues = DBMgr.GetArray(mDbCommand, command);
                if (singleValues.Count > 0)
                {
                    return false;
                }
            }
        }
        else
        {
            SetNumberOfSensors = 1;
        }
        return true;
    }

    protected override void ReadControlsData()
    {
        mFieldsData["WingPosition"] = positionBox.SelectedIndex;
        mFieldsData["IsWing"] = null;
        mFieldsData["HasWing"] = null;
        base.ReadControlsData();
    }

    protected internal override void ReadControlsSubData(bool isMain, int subPosition)
    {
        // IsWing is 1 only for the main sensor at position 0; HasWing is 1 for every position
        // above 0.
        mFieldsData["IsWing"] = ((!isMain || subPosition != 0) ? 0 : 1);
        mFieldsData["HasWing"] = ((subPosition <= 0) ? 0 : 1);
    }

    protected override void SetExtraData(int subPosition)
    {
        // New sub-sensors after the first get wing position 1.
        if (IsRecordEmpty && subPosition > 0)
        {
            mFieldsData["WingPosition"] = 1;
        }
    }

    protected override void AppendNameDetails(StringBuilder sb)
    {
        AppendNameEnumDetails(sb, "WingSensorProperties.IsWing", "WingPosition", "WingPosition");
    }

    protected override void OnOKClick()
    {
        // New multi-part sensors that clash with existing ids keep the dialog open through
        // DialogResult.None.
        if (IsRecordEmpty && !CanSetSensorCount())
        {
            MessageBox.Show(this, CultureResources.GetString("WingSensorExistProtectError"), CultureResources.GetString("Error"), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
            DialogResult = DialogResult.None;
        }
        else
        {
            ReadControlsData();
            base.OnOKClick();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(ServiceDialog));
        sensorCountBox = new ComboBox();
        label2 = new Label();
        positionBox = new ComboBox();
        label3 = new Label();
        SuspendLayout();
        componentResourceManager.ApplyResources(sensorLabel, "lbName");
        componentResourceManager.ApplyResources(sensorType, "lbSensorType");
        sensorCountBox.DropDownStyle = ComboBoxStyle.DropDownList;
        sensorCountBox.FormattingEnabled = true;
        componentResourceManager.ApplyResources(sensorCountBox, "cbXWingSensorType");
        sensorCountBox.Name = "cbXWingSensorType";
        componentResourceManager.ApplyResources(label2, "Label2");
        label2.Name = "Label2";
        positionBox.DropDownStyle = ComboBoxStyle.DropDownList;
        positionBox.FormattingEnabled = true;
        componentResourceManager.ApplyResources(positionBox, "cbXWingSensorCount");
        positionBox.Name = "cbXWingSensorCount";
        componentResourceManager.ApplyResources(label3, "Label3");
        label3.Name = "Label3";
        componentResourceManager.ApplyResources(this, "$this");
        Controls.Add(label3);
        Controls.Add(positionBox);
        Controls.Add(sensorCountBox);
        Controls.Add(label2);
        Name = "WingEditor";
        Controls.SetChildIndex(Clear, 0);
        Controls.SetChildIndex(OKBtn, 0);
        Controls.SetChildIndex(sensorLabel, 0);
        Controls.SetChildIndex(sensorType, 0);
        Controls.SetChildIndex(label2, 0);
        Controls.SetChildIndex(sensorCountBox, 0);
        Controls.SetChildIndex(positionBox, 0);
        Controls.SetChildIndex(label3, 0);
        ResumeLayout(false);
        PerformLayout();
    }
}
