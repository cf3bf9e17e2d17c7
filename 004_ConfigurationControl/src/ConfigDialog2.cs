/*
 * Hosts a property dialog on BasePropertyForm for one panel, screen and table, fixed to the last
 * non-spare device. When the user confirms, SaveChanges makes sure a record exists for the
 * selected key and closes the dialog with OK. The static BuildLabelCache turns device rows for a
 * panel into display labels. It fills a caller-owned dictionary only once and marks it with key
 * -1, so later calls only look labels up.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using BraleNix.Config;
using BraleNix.Utilities.common;

using UdPluginApi.Utilities;

using ZalvaRel.Configuration;

#endregion

#region Class ConfigDialog2
/// <inheritdoc/>
internal sealed class ConfigDialog2 : BasePropertyForm
{
    #region Fields

    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #endregion
    #region Constructors

    /// <inheritdoc/>
    internal ConfigDialog2(IUdFailureLog pFailLog, int panelID, int scrnID, int tableID,
        IDbCommand mCommand,
        TypeEditorClass mTypeEditor)
        : base(pFailLog, panelID, scrnID, tableID, mCommand, CDC4Devices.LastNonSpareDevice, mTypeEditor)
    {
        // The window title comes from the culture resources once the base form is built.
        this.Text = CultureResources.GetString(StringTable.bdb(-1942087363));
    }
    #endregion

    #region Methods
    #region Internal Methods

    /// <summary>
    /// Gets the label of the specified value, filling the label cache from
    /// the database on first use.
    /// </summary>
    internal static String BuildLabelCache(IDbCommand command, int panelId, int valueId, TypeMaker typeMaker,
        Dictionary<int, string> diCodes)
    {
        // Key -1 marks a dictionary as already loaded, so the query runs once for each dictionary
        // the caller passes in.
        if (!diCodes.ContainsKey(-1))
        {
            StringBuilder sb;
            {
                #region Variables

                String query = StringTable.bdb(-1942087379);

                #endregion

                command.CommandText = query;
                // The shared command may still hold parameters from an earlier query, so they are
                // cleared before the panel id parameter is bound.
                command.Parameters.Clear();
                command.Parameters.Add(BasePropertyForm.CreateParameter(command, StringTable.bdb(-1942052316), DbType.Int32, panelId));
                try
                {
                    // Each row is an object array: column 0 is the device type value, 1 an int
                    // number, 2 to 4 the location parts, and 5 the id.
                    var pairs = DBMgr.GetArray(command, query);
                    var deviceType = typeMaker.GetDefType(StringTable.bdb(-1942092256));

                    sb = new StringBuilder();
                    foreach (Object[] code in pairs)
                    {
                        if (code.Length != 0)
                        {
                            #region Variables

                            int id = Convert.ToInt32(code[5]);

                            #endregion

                            // Enum.GetName returns null for a value the type does not define, and
                            // appending null adds nothing.
                            sb.Append(Enum.GetName(deviceType, code[0]));
                            // A number of 0 leaves out the formatted number part, so a row such as
                            // (type, 0, ...) gives only the type name and the location.
                            if (((int)code[1]) != 0)
                            {
                                sb.Append(String.Format(StringTable.bdb(-1942087527),
                                    (int)code[1]));
                            }
                            sb.Append(StringTable.bdb(-1942054852)
                                + DeviceDataAccess.FormatLocation(code[2],
                                    code[3],
                                    code[4]));

                            // Add throws if the id is already present, and that exception ends the
                            // loop in the catch below.
                            diCodes.Add(id, sb.ToString());
                            sb.Clear();
                        }
                    }
                    // The sentinel goes in only after every row has been added, so after any
                    // exception the dictionary keeps the rows added so far but has no -1 key.
                    diCodes.Add(-1, String.Empty);
                }
                catch (Exception)
                {
                }
            }
        }

        // An unknown id, or a panel whose load failed, gives an empty label, not an exception.
        if (diCodes.ContainsKey(valueId))
        {
            return diCodes[valueId];
        }
        else
        {
            return String.Empty;
        }
    }

    #endregion
    protected override void SaveChanges()
    {
        // The record for the selected key is ensured before the result is set, so the caller sees
        // OK only after that call returns.
        EnsureRecord(SelectedKey);
        this.DialogResult = System.Windows.Forms.DialogResult.OK;
    }

    #region Protected Methods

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

    #endregion
    #region Private Methods

    private void InitializeComponent()
    {
        this.MainTabs.SuspendLayout();
        this.DetailsTab.SuspendLayout();
        this.SuspendLayout();
        // 
        // ConfirmButton
        // 
        this.ConfirmButton.DialogResult = System.Windows.Forms.DialogResult.OK;
        // 
        // ConfigDialog2
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(584, 461);
        this.Name = StringTable.bdb(-1942087543);
        this.Text = StringTable.bdb(-1942087553);
        this.MainTabs.ResumeLayout(false);
        this.DetailsTab.ResumeLayout(false);
        this.ResumeLayout(false);
    }
    #endregion
    #endregion

}
#endregion
