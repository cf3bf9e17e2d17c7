using System.Collections.Generic;
using Classic.ConfigurationControl.DGP;
using Classic.Config;
using ZalvaRel.Configuration;
using System.Data;
using UdPluginApi.Utilities;

namespace Classic.ConfigurationControl.DGP;

/// <summary>
/// Represents the PidSensorItemList class.
/// Represents the container to display sensor items.
/// </summary>
internal class PidSensorItemList : DGPBaseItemList
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="PidSensorItemList"/> class.
    /// </summary>
    /// <param name="failureLog">Represents the log manager interface.</param>
    /// <param name="data">Item data.</param>
    /// <param name="dbComm">Provides access to a database.</param>
    /// <param name="prsParser">This can be used to generate text and
    /// tree from a XML property definition file.</param>
    /// <param name="typeMaker">This can be used to create and
    /// get the various type objects of the manager.</param>
    /// <param name="needPopup">true : make pop up dialog / false : normal.</param>
    public PidSensorItemList(
        IUdFailureLog failureLog,
        DGPItemData data,
        IDbCommand dbComm,
        XmlPropertyParser prsParser,
        TypeMaker typeMaker,
        TypeEditorClass needPopup)
        : base(failureLog, data, dbComm, prsParser, typeMaker, SetCaption, needPopup)
    {
        // The base constructor has already stored SetCaption, so the caption callback is wired
        // before the form settings are applied.
        InitializeComponent();
    }

    /// <summary>
    /// Gets caption.
    /// Set the caption of the popup dialog.
    /// </summary>
    /// <param name="TransText">String to display.</param>
    /// <returns>Caption of the popup dialog.</returns>
    private static string SetCaption(string TransText)
    {
        // The bracket is left open here, so the caller is expected to supply the rest of the
        // caption.
        return CultureResources.GetString("DGP_PowerRestoreCheckSensor") + " [" + TransText;
    }

    /// <summary>
    /// Gets zone caption.
    /// Fetches zone caption.
    /// </summary>
    /// <param name="index">Index of the zone caption.</param>
    /// <returns>Zone caption.</returns>
    protected override string GetZoneCaption(int index)
    {
        // The device type is first turned into a resource key, and that key is then looked up for
        // the shown text.
        string txtDType = string.Format(
            StringTable.ni(-593031050),
            mDevType);

        // Zone numbers shown to the user start at one and are shifted by mStartingIndex, so with a
        // starting index of 16, index 0 shows as 17.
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

        var query = string.Format(StringTable.ni(-593030068),
            mExtraData.tableName,
            mExtraData.keyFieldName,
            mExtraData.keyValuesList[0].ToString(),
            mExtraData.selectedFieldName,
            index);

        // The row is picked by the first key value and by the sensor index in the selected field.
        result = DBMgr.GetArray(mDbComm, query);

        var name = string.Empty;
        // With no matching row the name stays empty rather than failing; the second column of the
        // first row is the name.
        if (result.Count > 0)
        {
            name = result[0][1].ToString();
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
        this.Text = StringTable.ni(-593029760);
    }
}
