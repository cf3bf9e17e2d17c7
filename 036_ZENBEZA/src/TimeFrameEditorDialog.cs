/*
 * Dialog based on DevicePropertyDialog for system devices, with a static helper that builds and
 * caches display names for entries read from the database. Saving stores the selected value and
 * closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ZENBEZA.Config;
using ZENBEZA.Utilities.common;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed class TimeFrameEditorDialog : DevicePropertyDialog
{
    private IContainer components;


    internal TimeFrameEditorDialog(UdPluginApi.Utilities.IUdFailureLog failureLog, int idDevice, int deviceNo, int idPoint,
                            IDbCommand idbCommand, TypeEditorClass pointList) 
        : base(failureLog, idDevice, deviceNo, idPoint, idbCommand, CDC4Devices.System,pointList)
    {
        // The caption comes from localized resources.
        this.Text = CultureResources.GetString("Schedule_DayNightMapping_Caption");
    }

    /// <summary>
    /// Runs one query for the device on first use and caches a name per row, then adds key -1 as a
    /// marker so later calls only look up. If the query throws, no marker is added and a later call
    /// runs it again.
    /// </summary>
    internal static string LookupCachedName(IDbCommand idbCommand, int idDevice, int entryId, TypeMaker typeMaker,
                                            Dictionary<int, string> cache)
    {
        if (!cache.ContainsKey(-1))
        {
            string query = StringTable.GetString2(908877643);
            idbCommand.CommandText = query;
            idbCommand.Parameters.Clear();
            idbCommand.AddParameter(StringTable.GetString2(908915711), DbType.Int32).Value = idDevice;
            try
            {
                List<object[]> rows = DBMgr.GetArray(idbCommand, query);
                Type typeDef = typeMaker.GetDefType(StringTable.GetString2(908875334));
                StringBuilder caption = new StringBuilder();
                foreach (object[] row in rows)
                {
                    if (row.Length == 0)
                    {
                        continue;
                    }
                    // Column 5 is the cache key; column 0 is named through the enum type from
                    // typeMaker, column 1 is appended only when nonzero, and columns 2 to 4 form
                    // the rest.
                    int rowId = Convert.ToInt32(row[5]);
                    caption.Append(Enum.GetName(typeDef, row[0]));
                    if ((int)row[1] != 0)
                    {
                        caption.Append(string.Format(StringTable.GetString2(908875999), (int)row[1]));
                    }
                    caption.Append(StringTable.GetString2(908902844) + DeviceDataAccess.FormatMessage(row[2], row[3], row[4]));
                    cache.Add(rowId, caption.ToString());
                    // One builder is reused, cleared after each row.
                    caption.Clear();
                }
                cache.Add(-1, string.Empty);
            }
            catch (Exception)
            {
            }
        }
        if (cache.ContainsKey(entryId))
        {
            return cache[entryId];
        }
        // Ids not in the cache give an empty string.
        return string.Empty;
    }

    protected override void SaveChanges()
    {
        // The selection is stored before DialogResult is set, since setting it closes a modal
        // dialog.
        this.PersistSelection(this.SelectedValue);
        this.DialogResult = DialogResult.OK;
    }

    #region Disposable
    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }
    #endregion

    private void InitializeComponent()
    {
        this.MainTabs.SuspendLayout();
        this.PropertiesTab.SuspendLayout();
        this.SuspendLayout();

        // ok button
        this.OkButton.DialogResult = DialogResult.OK;

        // form
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(584, 461);
        this.Name = "Schedule_Window_DayNight";
        this.Text = "Schedule_Window_DayNight";
        this.MainTabs.ResumeLayout(false);
        this.PropertiesTab.ResumeLayout(false);
        this.ResumeLayout(false);


    }
}
