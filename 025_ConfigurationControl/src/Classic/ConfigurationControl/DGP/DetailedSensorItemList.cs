using System;
using System.Collections.Generic;
using Classic.ConfigurationControl.DGP;
using Classic.Config;
using ZalvaRel.Configuration;
using System.Data;
using UdPluginApi.Utilities;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// Represents the DetailedSensorItemList class.
/// Represents the container to display detailed sensor items.
/// </summary>
internal class DetailedSensorItemList : DGPBaseItemList
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="DetailedSensorItemList"/> class.
    /// </summary>
    /// <param name="failureLog">Represents the log manager interface.</param>
    /// <param name="data">Item data.</param>
    /// <param name="dbComm">Provides access to a database.</param>
    /// <param name="prsParser">This can be used to
    /// generate text and tree from a XML property definition file.</param>
    /// <param name="typeMaker">This can be used to
    /// create and get the various type objects of the manager.</param>
    /// <param name="needPopup">true : make pop up dialog / false : normal.</param>
    public DetailedSensorItemList(
        IUdFailureLog failureLog,
        DGPItemData data,
        IDbCommand dbComm,
        XmlPropertyParser prsParser,
        TypeMaker typeMaker,
        TypeEditorClass needPopup)
        : base(failureLog, data, dbComm, prsParser, typeMaker, SetCaption, needPopup)
    {
        // The base constructor has already received SetCaption, so the caption is wired before the
        // form settings.
        this.InitializeComponent();
    }

    /// <summary>
    /// Gets caption.
    /// Set the caption of the popup dialog.
    /// </summary>
    /// <param name="TransText">String to display.</param>
    /// <returns>Caption of the popup dialog.</returns>
    private static string SetCaption(string TransText)
    {
        // The closing bracket is left for the caller's text to supply.
        return CultureResources.GetString("DGP_AnalogSensor")
                        + " [" + TransText;
    }

    /// <summary>
    /// Gets zone caption.
    /// Fetches zone caption.
    /// </summary>
    /// <param name="index">Index of the zone caption.</param>
    /// <returns>Zone caption.</returns>
    protected override string GetZoneCaption(int index)
    {
        string txtDType = string.Format(
            StringTable.ni(-593031050),
            mDevType);

        // The shown number starts at one and is offset by mStartingIndex.
        return string.Format(
            StringTable.ni(-593031070),
            CultureResources.GetString(txtDType),
            index + 1 + mStartingIndex);
    }

    /// <summary>
    /// Gets sensor name.
    /// Fetches sensor name using the provided index.
    /// </summary>
    /// <param name="index">Index of the sensor name data table.</param>
    /// <returns>Sensor name to display.</returns>
    protected override string GetSensorName(int index)
    {
        List<object[]> result = null;

        var query = string.Format(StringTable.ni(-593029263),
            mExtraData.tableName,
            mExtraData.keyFieldName,
            mExtraData.keyValuesList[0].ToString(),
            mExtraData.selectedFieldName,
            index);

        // The query must return at least five columns: four readings and a sensor type.
        result = DBMgr.GetArray(mDbComm, query);

        var name = string.Empty;
        // With no matching row the name stays empty.
        if (result.Count > 0)
        {
            name = string.Format(
                StringTable.ni(-593030005),
                CultureResources.GetString("LBL_TEMPER"), result[0][0].ToString(),
                CultureResources.GetString("LBL_HUMID"), result[0][1].ToString(),
                CultureResources.GetString("LBL_CO"), result[0][2].ToString(),
                CultureResources.GetString("LBL_CO2"), result[0][3].ToString(),
                Enum.GetName(mTypeMaker.GetDefType("PanelLineInputSensorType"), result[0][4]));
        }

        return name;
    }

    /// <summary>
    /// Executes Dispose action.
    /// Cleans the resources used.
    /// </summary>
    /// <param name="disposing">If set to <c>true</c>
    /// the resources will be disposed.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Initializes the form settings.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
    }
}
