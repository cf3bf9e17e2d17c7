// The door-reader page of a door controller, written from its callers (SensorPropertyEditor's reader text,
// BasePropertyForm's door-reader branches); after ZENBEZA 036's DeviceSettingsDialog.
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using BraleNix.Utilities.common;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Property dialog of a door controller's readers; saving ensures the selected record exists and closes with OK.
/// </summary>
internal sealed class DoorReaderValueReader : BasePropertyForm
{
    internal DoorReaderValueReader(IUdFailureLog failureLog, int ownerId, int groupId, int recordId, IDbCommand command, TypeEditorClass typeEditor)
        : base(failureLog, ownerId, groupId, recordId, command, CDC4Devices.DoorReaders, typeEditor)
    {
    }

    /// <summary>
    /// The slot of reader <paramref name="key"/> of the controller (051's READER_SLOTS); the cache is filled once (key -1 marks it loaded).
    /// </summary>
    internal static string GetValueText(IDbCommand command, int panelId, int key, TypeMaker typeMaker, Dictionary<int, string> cache)
    {
        if (!cache.ContainsKey(-1))
        {
            string cmdText = "SELECT ID, SLOT FROM READER_SLOTS WHERE PANEL_ID = @panelId";
            command.CommandText = cmdText;
            command.Parameters.Clear();
            command.Parameters.Add(CreateParameter(command, "@panelId", DbType.Int32, panelId));
            try
            {
                foreach (object[] row in (List<object[]>)DBMgr.GetArray(command, cmdText))
                {
                    int id = Convert.ToInt32(row[0]);
                    if (!cache.ContainsKey(id))
                    {
                        cache.Add(id, row[1] == null ? string.Empty : row[1].ToString());
                    }
                }
            }
            catch (Exception)
            {
            }
            cache.Add(-1, string.Empty);
        }
        return cache.ContainsKey(key) ? cache[key] : string.Empty;
    }

    protected override void SaveChanges()
    {
        EnsureRecord(SelectedKey);
        DialogResult = DialogResult.OK;
    }
}
