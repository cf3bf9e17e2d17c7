/*
 * Property dialog for the Calendar device type under the "schedules" parent key, plus a static,
 * cached lookup of display text keyed by schedule seq. When saved, it ensures a record exists for
 * the selected key and closes with OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using BraleNix.Utilities.common;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

internal sealed class SelectionDialog : BasePropertyForm
{
    private IContainer components;

    internal SelectionDialog(IUdFailureLog failureLog, int idPanel, int idIndex, int selectedItemId, IDbCommand dataCommand, TypeEditorClass propertiesEditor)
        : base(failureLog, idPanel, idIndex, selectedItemId, dataCommand, CDC4Devices.Calendar, propertiesEditor)
    {
        SetParentKey("schedules");
        Text = BraleNix.Config.CultureResources.GetString("SelectionProperties");
    }

    /// <summary>
    /// The key -1 in the caller's cache marks that this panel's seq values have been loaded. The
    /// first call adds one entry per seq, holding Defaults.GetItemFormat() formatted with that seq,
    /// and later calls only look values up. An id missing from the cache returns an empty string.
    /// </summary>
    internal static string GetCachedText(IDbCommand dataCommand, int idPanel, int idItem, TypeMaker typeMaker, Dictionary<int, string> cache)
    {
        if (!cache.ContainsKey(-1))
        {
            string query = "SELECT seq FROM schedules WHERE id_panel=@panelid";
            dataCommand.CommandText = query;
            dataCommand.Parameters.Clear();
            dataCommand.Parameters.Add(CreateParameter(dataCommand, "@panelid", DbType.Int32, idPanel));

            try
            {
                // Any exception here, including a duplicate seq that makes cache.Add throw, ends
                // the fill early. The entries added so far stay in the cache.
                foreach (object[] row in (List<object[]>)ZalvaRel.Configuration.DBMgr.GetArray(dataCommand, query))
                {
                    int id = Convert.ToInt32(row[0]);
                    StringBuilder text = new StringBuilder();
                    text.Append(string.Format(Defaults.GetItemFormat(), id));
                    cache.Add(id, text.ToString());
                }
            }
            catch (Exception)
            {
            }

            // The marker is added even after a failed read, so later calls with the same cache do
            // not query again.
            cache.Add(-1, string.Empty);
        }

        if (cache.ContainsKey(idItem))
            return cache[idItem];

        return string.Empty;
    }

    protected override void SaveChanges()
    {
        // The record for SelectedKey is made sure to exist before the dialog reports OK.
        EnsureRecord(SelectedKey);
        DialogResult = DialogResult.OK;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
