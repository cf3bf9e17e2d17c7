// Written: the property dialogs and display-text readers of four DGP controller pages SensorPropertyEditor shows
// (assigned RAS, scheduled actions, lift control levels, floor inputs), after 004's own readers (ConfigDialog.LookupLabel):
// each reads its page's numbered names once per cache. No part names BraleNix's tables for them; the queries name tables
// of their own (051 does not create them, so the text stays empty until it does).
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using BraleNix.Utilities.common;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;

/// <summary>
/// A page's property dialog: saving ensures the selected record exists and closes with OK. ReadCached fills the cache
/// once (key -1 marks it loaded, even after a failed query) and answers unknown numbers with an empty string.
/// </summary>
internal abstract class ItemValueReader : BasePropertyForm
{
    protected ItemValueReader(IUdFailureLog failureLog, int ownerId, int groupId, int recordId, IDbCommand command, CDC4Devices device, TypeEditorClass typeEditor)
        : base(failureLog, ownerId, groupId, recordId, command, device, typeEditor)
    {
    }

    protected static string ReadCached(IDbCommand command, string sql, int panelId, int key, Dictionary<int, string> cache)
    {
        if (!cache.ContainsKey(-1))
        {
            command.CommandText = sql;
            command.Parameters.Clear();
            command.Parameters.Add(CreateParameter(command, "@IdPanel", DbType.Int32, panelId));
            try
            {
                foreach (object[] row in (List<object[]>)DBMgr.GetArray(command, sql))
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

internal sealed class AssignedRasValueReader : ItemValueReader
{
    internal AssignedRasValueReader(IUdFailureLog failureLog, int ownerId, int groupId, int recordId, IDbCommand command, TypeEditorClass typeEditor)
        : base(failureLog, ownerId, groupId, recordId, command, CDC4Devices.AssignedRAS, typeEditor)
    {
    }

    internal static string GetValueText(IDbCommand command, int panelId, int key, TypeMaker typeMaker, Dictionary<int, string> cache)
    {
        return ReadCached(command, "SELECT ID_INDEX, NAME FROM ASSIGNED_RAS WHERE ID_PANEL = @IdPanel", panelId, key, cache);
    }
}

internal sealed class ScheduledActionValueReader : ItemValueReader
{
    internal ScheduledActionValueReader(IUdFailureLog failureLog, int ownerId, int groupId, int recordId, IDbCommand command, TypeEditorClass typeEditor)
        : base(failureLog, ownerId, groupId, recordId, command, CDC4Devices.ScheduledAction, typeEditor)
    {
    }

    internal static string GetValueText(IDbCommand command, int panelId, int key, TypeMaker typeMaker, Dictionary<int, string> cache)
    {
        return ReadCached(command, "SELECT ID_INDEX, NAME FROM SCHEDULED_ACTIONS WHERE ID_PANEL = @IdPanel", panelId, key, cache);
    }
}

internal sealed class LiftValueReader : ItemValueReader
{
    internal LiftValueReader(IUdFailureLog failureLog, int ownerId, int groupId, int recordId, IDbCommand command, TypeEditorClass typeEditor)
        : base(failureLog, ownerId, groupId, recordId, command, CDC4Devices.LiftControlLevel, typeEditor)
    {
    }

    internal static string GetValueText(IDbCommand command, int panelId, int key, TypeMaker typeMaker, Dictionary<int, string> cache)
    {
        return ReadCached(command, "SELECT ID_INDEX, NAME FROM LIFT_CONTROL_LEVELS WHERE ID_PANEL = @IdPanel", panelId, key, cache);
    }
}

internal sealed class FloorInputValueReader : ItemValueReader
{
    internal FloorInputValueReader(IUdFailureLog failureLog, int ownerId, int groupId, int recordId, IDbCommand command, TypeEditorClass typeEditor)
        : base(failureLog, ownerId, groupId, recordId, command, CDC4Devices.FloorInputMapping, typeEditor)
    {
    }

    internal static string GetValueText(IDbCommand command, int panelId, int key, TypeMaker typeMaker, Dictionary<int, string> cache)
    {
        return ReadCached(command, "SELECT ID_INDEX, NAME FROM FLOOR_INPUTS WHERE ID_PANEL = @IdPanel", panelId, key, cache);
    }
}
