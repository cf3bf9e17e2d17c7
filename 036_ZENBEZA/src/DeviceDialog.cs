using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Data;
using ZENBEZA.Config;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using ZENBEZA.Utilities.common;

#pragma warning disable 1591

internal sealed class DeviceDialog : DevicePropertyDialog
{
    #region Class Members
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;
    #endregion Class Members

    #region Constructor
    /// <summary>
    /// DeviceDialog constructor for editing account type.
    /// </summary>
    /// <param name="_failureLog">Log of failures</param>
    /// <param name="_plugin_id">PlugInID of the device being edited</param>
    /// <param name="_object_id">Account type ID</param>
    /// <param name="_devtype_id">Account type ID</param>
    /// <param name="myconnection">Database connection</param>
    /// <param name="myEditor">The editor that is being configured</param>
    internal DeviceDialog(IUdFailureLog _failureLog,
        int _plugin_id, int _object_id, int _devtype_id,
        IDbCommand myconnection, TypeEditorClass myEditor)
        : base(_failureLog, _plugin_id, _object_id, _devtype_id, myconnection, CDC4Devices.PLUGIN_ID_CONFIGURATIONCONTROL_ACCOUNT, myEditor)
    {
        // Set the id column
        SetIdColumn(StringTable.GetString2(908915972));
        // Set the title
        this.Text = CultureResources.GetString("CDC4ConfigurationControlAccountTypeFormTitle");
    }
    #endregion

    #region Methods
    /// <summary>
    /// Gets the account type name.
    /// </summary>
    /// <param name="mydbconnection">The database connection</param>
    /// <param name="plugin_id">The plug in id</param>
    /// <param name="type_id">The device type we want the name of</param>
    /// <param name="my_tm">TypesEditor</param>
    /// <param name="types">Cache of the account type names</param>
    /// <returns>Device type name</returns>
    internal static string LookupText(IDbCommand mydbconnection, int plugin_id, int type_id, TypeMaker my_tm, Dictionary<int, string> types)
    {
        // The key -1 marks the cache as loaded; it is added after the query even when the query
        // fails, so the database is queried at most once per dictionary, and a failed load leaves
        // only the empty entry.
        string sql;

        // fill the dictionary if we need to
        if (types.ContainsKey(-1) == false)
        {
            // Load the account types of this plugin
            sql = "SELECT ACCOUNT_TYPE_ID, NAME FROM CONFIGURATIONCONTROL_ACCOUNT_TYPE WHERE PLUGIN_ID = ?";
            // The command object is shared, so its text and parameters are replaced here before
            // every query.
            mydbconnection.CommandText = sql;
            mydbconnection.Parameters.Clear();
            mydbconnection.AddParameter("PLUGIN_ID", DbType.Int32).Value = plugin_id;
            try
            {
                // Any exception while reading rows is swallowed; rows added before the failure
                // stay in the cache.
                List<object[]> array_DT = (List<object[]>)DBMgr.GetArray(mydbconnection, sql);
                int accountID;
                string accountName;
                foreach (object[] row in array_DT)
                {
                    // Get the current
                    accountID = Convert.ToInt32(row[0]);
                    // Get the Name
                    accountName = Convert.ToString(row[1]);
                    // Add the account type to the list
                    types.Add(accountID, accountName);
                }
            }
            catch (Exception)
            {
            }
            // add the null account type (just in case)
            types.Add(-1, string.Empty);
        }
        // return the dictionary entry
        if (types.ContainsKey(type_id))
        {
            // Unknown IDs, including ones missing because the load failed, give an empty string
            // rather than an exception.
            return types[type_id];
        }
        else
        {
            return string.Empty;
        }
    }
    #endregion

    #region From CDC4FormControl

    #region Event Handlers
    /// <summary>
    /// Saves the selection of the edited account type
    /// </summary>
    protected override void SaveChanges()
    {
        // The selection is stored before the dialog closes, so the caller sees it once ShowDialog
        // returns OK.
        PersistSelection(SelectedValue);
        DialogResult = DialogResult.OK;
    }
    #endregion Event Handlers

    #region Dispose
    /// <summary>
    /// Dispose all used resources.
    /// </summary>
    /// <param name="disposing">Whether to release the managed resources</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion Dispose

    #region VS Generated
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(800, 450);
        this.Text = "TypeEditorClass";
    }
    #endregion VS Generated

    #endregion From CDC4FormControl
}
#pragma warning restore 1591
