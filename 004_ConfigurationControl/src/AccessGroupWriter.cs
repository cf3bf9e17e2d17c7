// Marks a shared user's accounts on panels for writing again (MarkPocketRecordsForUpdate):
// joined from EvteTix 012's BulkParameterUpdater.UpdateInBatches, onto a plain table of BraleNix's (051 DevComUserUpdate:
// one row per panel and shared user to write). Called by 004's CommonUserAdd*Group/Remove*Group.
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;

static class AccessGroupWriter
{
    /// <summary>
    /// Marks user <paramref name="userIndex"/> on each of <paramref name="deviceIds"/> once; the panels go in batches
    /// of at most 999 parameters beside the user's.
    /// </summary>
    internal static void MarkPocketRecordsForUpdate(DbSession session, int userIndex, IEnumerable<int> deviceIds)
    {
        using (var cmd = session.CreateCommand())
        {
            cmd.AddParameter("@UserIndex", DbType.Int32).Value = userIndex;
            var inArray = new List<string>();
            foreach (var deviceId in deviceIds)
            {
                var param = $"@p{cmd.Parameters.Count}";
                inArray.Add(param);
                cmd.AddParameter(param, DbType.Int32).Value = deviceId;

                if (cmd.Parameters.Count >= 1000)
                {
                    Mark(cmd, inArray);
                    cmd.Parameters.Clear();
                    inArray.Clear();
                    cmd.AddParameter("@UserIndex", DbType.Int32).Value = userIndex;
                }
            }

            if (inArray.Count > 0)
            {
                Mark(cmd, inArray);
            }
        }
    }

    private static void Mark(IDbCommand cmd, List<string> inArray)
    {
        cmd.CommandText = $"DELETE FROM [DevComUserUpdate] WHERE [USER_INDEX] = @UserIndex AND [ID_DEVICE] IN ({string.Join(",", inArray)}); "
            + $"INSERT INTO [DevComUserUpdate] ([ID_DEVICE], [USER_INDEX]) VALUES ({string.Join(", @UserIndex), (", inArray)}, @UserIndex);";
        cmd.ExecuteNonQuery();
    }
}
