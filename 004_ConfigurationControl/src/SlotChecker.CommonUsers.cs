// The shared-user address check PanelRecordWriter makes before it inserts a shared user's record (IsUsedByOtherUser), joined from EvteTix
// 012's IdLookup (ExistsInSet; its SQL is hidden; CommonUserUpdate calls it IsUsedByOtherUser) onto BraleNix's DEF_CON: a record (PANEL_ID, user DEVICE_NO) keeps the
// address in ADDRESS.
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;

internal sealed partial class SlotChecker : IDisposable
{
    private readonly IDbCommand command;
    private readonly HashSet<int> panelIds;

    internal SlotChecker(DbSession session, IEnumerable<int> panelIds)
    {
        this.command = session.CreateCommand();
        this.panelIds = new HashSet<int>(panelIds);
    }

    /// <summary>
    /// True when a user of the panels other than <paramref name="userIndex"/> has <paramref name="address"/>; the
    /// panels go in batches of at most 998 parameters.
    /// </summary>
    internal bool IsUsedByOtherUser(string address, int userIndex)
    {
        var names = new List<string>();
        foreach (int panelId in panelIds)
        {
            string name = "@PANEL" + names.Count;
            names.Add(name);
            command.AddParameter(name, DbType.Int32).Value = panelId;
            if (names.Count >= 998 && RunBatch(address, userIndex, names))
                return true;
        }
        return names.Count > 0 && RunBatch(address, userIndex, names);
    }

    private bool RunBatch(string address, int userIndex, List<string> names)
    {
        command.AddParameter("@ADDRESS", DbType.String, 59).Value = address;
        command.AddParameter("@DEVICE_NO", DbType.Int32).Value = userIndex;
        command.CommandText = string.Format("SELECT COUNT(*) FROM [DEF_CON] WHERE [PANEL_ID] IN ({0}) AND [ADDRESS] = @ADDRESS AND [DEVICE_NO] <> @DEVICE_NO", string.Join(",", names));
        bool used = Convert.ToInt32(command.ExecuteScalar()) > 0;
        command.Parameters.Clear();
        names.Clear();
        return used;
    }

    public void Dispose()
    {
        command.Dispose();
    }
}
