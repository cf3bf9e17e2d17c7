/*
 * Extends the sensor dialog with one extra drop-down whose enum type depends on the sensor type
 * code: 16, 17 or 24 each pick their own enum definition. FillControls and AfterSensorLabelEntered
 * resolve that enum through LocalGetValue and bind it with LocalSetCombo. ReadControlsData writes
 * the chosen value back into mFieldsData before the base reads the remaining controls. AddFields
 * registers the extra key, with a null value, ahead of the base fields, and SetExtraData seeds
 * defaults only for an empty record.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using EvteTix.ConfigurationControl.DGP;
using JetBrains.Annotations;
using ZalvaRel.Configuration;
using UdPluginApi.Utilities;

internal sealed class SensorSubtypeControl : DgpSensorDialog
{
    private const int ECSRVTYP = 16;
    private const int TECDVPTYP = 17;
    private const int TFSMTYP = 24;

    /// <summary>
    /// Field keys and definition names are resolved once through StringLookup when the type loads.
    /// </summary>
    private static readonly string PKGVAR33FLD = StringLookup.Lookup(653588509);
    private static readonly string LSTCHGTM = StringLookup.Lookup(653588534);
    private static readonly string SENSRECFLD = StringLookup.Lookup(653587090);
    private static readonly string PACKIDFLD = StringLookup.Lookup(653583538);
    private static readonly string ECSRV_ECTYPE_Def = StringLookup.Lookup(653583375);
    private static readonly string TECD_ECTYPE_Def = StringLookup.Lookup(653583400);
    private static readonly string TFSM_ECTYPE_Def = StringLookup.Lookup(653583468);
    private static readonly string CALVECTYP_DEF = StringLookup.Lookup(653586703);
    private static readonly string BYTTYP_DEF = StringLookup.Lookup(653590423);
    private static readonly string PHYSID_FIELD_NAME = StringLookup.Lookup(653582830);

    private IContainer components;
    private ComboBox DB_Pkgvar33Ctrl;

    public SensorSubtypeControl([NotNull] IUdFailureLog log, [NotNull] Dictionary<string, int> typeDictionary, [NotNull] string connString, [NotNull] IDbCommand getKeysCommand, [NotNull] TypeMaker typeMaker, [CanBeNull] Action onOk)
        : base(log, typeDictionary, connString, getKeysCommand, typeMaker, onOk)
    {
        InitializeComponent();
    }

    /// <summary>
    /// Other sensor types clear the extra combo and lock sensorCountBox at its first entry. Type 17
    /// shows its combo but still forces the count box to index 0 and disables it.
    /// </summary>
    public override void AfterSensorLabelEntered(bool labelFound)
    {
        if (!labelFound)
        {
            DB_Pkgvar33Ctrl.Visible = false;
            return;
        }

        Type type = null;
        object value = LocalGetValue(mSensorType, mFieldsData[PKGVAR33FLD], out type);
        if (type != null)
        {
            LocalSetCombo(Enum.GetValues(type), value);
            sensorCountBox.Enabled = true;
        }
        else
        {
            DB_Pkgvar33Ctrl.DataSource = null;
            DB_Pkgvar33Ctrl.Visible = false;
            sensorCountBox.SelectedIndex = 0;
            sensorCountBox.Enabled = false;
        }

        if (mSensorType != TECDVPTYP)
        {
            return;
        }

        sensorCountBox.SelectedIndex = 0;
        sensorCountBox.Enabled = false;
    }

    /// <summary>
    /// The stored raw value is converted with Enum.ToObject so that it matches an item in the bound
    /// enum list. For example, type 24 with a stored 2 returns the member of the TFSM enum whose
    /// value is 2. Any other sensor type returns null and sets type to null, which callers treat as
    /// having no extra field.
    /// </summary>
    private object LocalGetValue(int sensorType, object value, out Type type)
    {
        object localValue = null;
        type = null;
        if (sensorType == ECSRVTYP)
        {
            if (value is not null)
            {
                localValue = Enum.ToObject(mTypeMaker.GetDefType(ECSRV_ECTYPE_Def), value);
            }

            type = mTypeMaker.GetDefType(ECSRV_ECTYPE_Def);
        }
        else if (sensorType == TECDVPTYP)
        {
            if (value is not null)
            {
                localValue = Enum.ToObject(mTypeMaker.GetDefType(TECD_ECTYPE_Def), value);
            }

            type = mTypeMaker.GetDefType(TECD_ECTYPE_Def);
        }
        else if (sensorType == TFSMTYP)
        {
            if (value is not null)
            {
                localValue = Enum.ToObject(mTypeMaker.GetDefType(TFSM_ECTYPE_Def), value);
            }

            type = mTypeMaker.GetDefType(TFSM_ECTYPE_Def);
        }

        return localValue;
    }

    /// <summary>
    /// Defaults apply only to an empty record. A selectedIndex above 0 sets LSTCHGTM to 1, and for
    /// types 16 and 24 also sets the extra field to 2. Type 17 gets no default for it.
    /// </summary>
    protected override void SetExtraData(int selectedIndex)
    {
        if (!IsRecordEmpty)
        {
            return;
        }

        if (selectedIndex > 0)
        {
            mFieldsData[LSTCHGTM] = 1;
        }

        if (mSensorType == ECSRVTYP)
        {
            if (selectedIndex > 0)
            {
                mFieldsData[PKGVAR33FLD] = 2;
            }

            return;
        }

        if (mSensorType != TFSMTYP)
        {
            return;
        }

        if (selectedIndex > 0)
        {
            mFieldsData[PKGVAR33FLD] = 2;
        }
    }

    protected override void AppendNameDetails([NotNull] System.Text.StringBuilder stringBuilder)
    {
        AppendNameEnumDetails(stringBuilder, SENSRECFLD, PACKIDFLD, LSTCHGTM);
        if (mSensorType == ECSRVTYP)
        {
            AppendNameEnumDetails(stringBuilder, null, ECSRV_ECTYPE_Def, PKGVAR33FLD);
        }
        else if (mSensorType == TFSMTYP)
        {
            AppendNameEnumDetails(stringBuilder, null, TFSM_ECTYPE_Def, PKGVAR33FLD);
        }
        else if (mSensorType == TECDVPTYP)
        {
            AppendNameEnumDetails(stringBuilder, null, TECD_ECTYPE_Def, PKGVAR33FLD);
        }
    }

    /// <summary>
    /// The cast to int[] requires the enum's underlying type to be int. Enum.GetValues sorts by
    /// unsigned value, so for non-negative members the last element is the largest. The minimum is
    /// fixed at 2.
    /// </summary>
    protected override void FillControls()
    {
        base.FillControls();
        sensorTypeEnum = mTypeMaker.GetDefType(CALVECTYP_DEF);
        sensorCountBox.DataSource = Enum.GetValues(sensorTypeEnum);
        sensorCountBox.Enabled = false;
        int[] array = (int[])Enum.GetValues(mAllSensorTypes);
        mDGPTypeMin = 2;
        mDGPTypeMax = array[array.Length - 1];
        // A null value means nothing is stored yet, so the combo stays hidden as the designer left
        // it.
        if (mFieldsData[PKGVAR33FLD] == null)
        {
            return;
        }

        Type type = null;
        object value = LocalGetValue(mSensorType, mFieldsData[PKGVAR33FLD], out type);
        if (type != null)
        {
            LocalSetCombo(Enum.GetValues(type), value);
        }
    }

    protected override void OnOKClick()
    {
        base.OnOKClick();
    }

    protected override string GetGUISensorID()
    {
        // Without a stored physical ID there is nothing to show.
        if (mFieldsData[PHYSID_FIELD_NAME] == null)
        {
            return null;
        }

        return DGPSensor.GetInvertedToGUI((int)mFieldsData[PHYSID_FIELD_NAME]);
    }

    protected override int GetDBSensorID()
    {
        // The text is read as hexadecimal, so "1A" gives 26 before conversion. A "0x" prefix or
        // non-hex text throws FormatException.
        return DGPSensor.GetInvertedToDB(int.Parse(SensorID_Text, System.Globalization.NumberStyles.AllowHexSpecifier));
    }

    protected override void AddFields()
    {
        mFieldsData.Add(PKGVAR33FLD, null);
        base.AddFields();
    }

    protected override void SetSensorTypes()
    {
        mAllSensorTypes = mTypeMaker.GetDefType(BYTTYP_DEF);
    }

    protected override void ReadControlsData()
    {
        // This holds the selected enum member unboxed to int, not its list position. A value of -1
        // means no selection and keeps the previously stored value.
        int selectedIndex = ((DB_Pkgvar33Ctrl.SelectedItem != null) ? ((int)DB_Pkgvar33Ctrl?.SelectedItem) : (-1));
        if (selectedIndex != -1)
        {
            mFieldsData[PKGVAR33FLD] = selectedIndex;
        }

        base.ReadControlsData();
    }

    /// <summary>
    /// The selection is set only after binding so that the value can be matched among the bound
    /// items. The combo is shown even when value is null.
    /// </summary>
    private void LocalSetCombo(Array dataSource, object value)
    {
        DB_Pkgvar33Ctrl.DataSource = dataSource;
        if (value != null)
        {
            DB_Pkgvar33Ctrl.SelectedItem = value;
        }

        DB_Pkgvar33Ctrl.Visible = true;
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
        this.DB_Pkgvar33Ctrl = new System.Windows.Forms.ComboBox();
        this.SuspendLayout();
        // 
        // sensorCountBox
        // 
        this.sensorCountBox.Margin = new System.Windows.Forms.Padding(2);
        this.sensorCountBox.Size = new System.Drawing.Size(92, 21);
        // 
        // sensorLabel
        // 
        this.sensorLabel.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        // 
        // sensorType
        // 
        this.sensorType.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
        // 
        // DB_Pkgvar33Ctrl
        // 
        this.DB_Pkgvar33Ctrl.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this.DB_Pkgvar33Ctrl.FormattingEnabled = true;
        this.DB_Pkgvar33Ctrl.Location = new System.Drawing.Point(112, 127);
        this.DB_Pkgvar33Ctrl.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
        this.DB_Pkgvar33Ctrl.Name = "DB_Pkgvar33Ctrl";
        this.DB_Pkgvar33Ctrl.Size = new System.Drawing.Size(108, 21);
        this.DB_Pkgvar33Ctrl.TabIndex = 16;
        this.DB_Pkgvar33Ctrl.Visible = false;
        // 
        // SensorSubtypeControl
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(311, 210);
        this.Controls.Add(this.DB_Pkgvar33Ctrl);
        this.Name = "Dgp_Op_Entry_Form";
        this.Controls.SetChildIndex(this.sensorCountBox, 0);
        this.Controls.SetChildIndex(this.Clear, 0);
        this.Controls.SetChildIndex(this.OKBtn, 0);
        this.Controls.SetChildIndex(this.sensorLabel, 0);
        this.Controls.SetChildIndex(this.sensorType, 0);
        this.Controls.SetChildIndex(this.DB_Pkgvar33Ctrl, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
