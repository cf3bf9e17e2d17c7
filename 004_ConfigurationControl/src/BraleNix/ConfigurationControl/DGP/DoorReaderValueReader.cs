// The door-reader page of a door controller, written from its callers (SensorPropertyEditor's reader text,
// BasePropertyForm's door-reader branches); after ZENBEZA 036's DeviceSettingsDialog.
using System.Collections.Generic;
using System.Data;
using BraleNix.Utilities.common;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// Property dialog of a door controller's readers (saving as every page's, ItemValueReader).
/// </summary>
internal sealed class DoorReaderValueReader : ItemValueReader
{
    internal DoorReaderValueReader(IUdFailureLog failureLog, int ownerId, int groupId, int recordId, IDbCommand command, TypeEditorClass typeEditor)
        : base(failureLog, ownerId, groupId, recordId, command, CDC4Devices.DoorReaders, typeEditor)
    {
    }

    /// <summary>
    /// The slot of reader <paramref name="key"/> of the controller (051's READER_SLOTS).
    /// </summary>
    internal static string GetValueText(IDbCommand command, int panelId, int key, TypeMaker typeMaker, Dictionary<int, string> cache)
    {
        return ReadCached(command, "SELECT ID, SLOT FROM READER_SLOTS WHERE PANEL_ID = @IdPanel", panelId, key, cache);
    }
}
