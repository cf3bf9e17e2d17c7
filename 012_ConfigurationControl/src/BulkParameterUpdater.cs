using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;

/// <summary>
/// Static class with useful methods
/// </summary>
static class BulkParameterUpdater
{
    /// <summary>
    /// Set all Device IDs to default value for selected value
    /// </summary>
    /// <param name="scope">Database transaction scope</param>
    /// <param name="id">Id to set to devices</param>
    /// <param name="ids">Devices to set his device id to selected device</param>
    internal static void UpdateInBatches(DbTransactionScope scope, int id, IEnumerable<int> ids)
    {
        // Shared batching pattern: ids are bound one parameter each and flushed whenever the
        // command holds 1000 parameters, counting @AttachedID. An empty sequence runs no
        // statement.
        using (var cmd = scope.CreateCommand())
        {
            cmd.AddParameter("@AttachedID", DbType.Int32).Value = id;
            var inArray = new List<string>();
            foreach (var item in ids)
            {
                // Names come from the running parameter count, so after a flush they restart at
                // @p1, since @AttachedID takes slot 0.
                var param = $"@p{cmd.Parameters.Count}";
                inArray.Add(param);
                cmd.AddParameter(param, DbType.Int32).Value = item;

                // The first batch sends 999 ids because @AttachedID is already one of the 1000
                // parameters. Example: 2500 ids run as 999, 999 and 502.
                if (cmd.Parameters.Count >= 1000)
                {
                    // Execute in batches of 1000 to prevent Max Limit Expection
                    cmd.CommandText = $"UPDATE Device SET AttachedID = @AttachedID WHERE id in ({string.Join(",", inArray)}); ";
                    cmd.ExecuteNonQuery();
                    // Parameters and the name list are cleared together so each batch binds only
                    // its own ids.
                    cmd.Parameters.Clear();
                    inArray.Clear();

                    //Clear and recreate the same parameter
                    cmd.AddParameter("@AttachedID", DbType.Int32).Value = id;
                }
            }

            // Execute if anything still remaining
            if (inArray.IsNotEmpty())
            {
                cmd.CommandText = $"UPDATE Device SET AttachedID = @AttachedID WHERE id in ({string.Join(",", inArray)}); ";
                cmd.ExecuteNonQuery();
            }
        }
    }

    /// <summary>
    /// Udpate one device ID to another device ID
    /// on a table according to configuration
    /// </summary>
    /// <param name="scope">Database transaction scope</param>
    /// <param name="idNew">Id to set in selected devices</param>
    /// <param name="idOld">Id to check in the configuration</param>
    internal static void UpdateValue(DbTransactionScope scope, int idNew, int idOld)
    {
        using (var cmd = scope.CreateCommand())
        {
            // Moves every ElectricalEquipment row attached to idOld over to idNew in one
            // statement; with no matching rows nothing changes.
            cmd.CommandText = @"UPDATE ElectricalEquipment SET AttachedID = @idNew where AttachedID = @idOld";

            cmd.AddParameter("@idNew", DbType.Int32).Value = idNew;
            cmd.AddParameter("@idOld", DbType.Int32).Value = idOld;

            cmd.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Update all devices IDs to an aggregate device ID
    /// </summary>
    /// <param name="scope">Database transaction scope</param>
    /// <param name="id">Id to set as AttachedId to all devices</param>
    /// <param name="ids">Devices to Update to Attached ID</param>
    internal static void SetInBatches(DbTransactionScope scope, int id, IEnumerable<int> ids)
    {
        using (var cmd = scope.CreateCommand())
        {
            cmd.AddParameter("@AttachedID", DbType.Int32).Value = id;

            var inArray = new List<string>();
            foreach (var item in ids)
            {
                var param = $"@p{cmd.Parameters.Count}";
                inArray.Add(param);
                cmd.AddParameter(param, DbType.Int32).Value = item;

                if (cmd.Parameters.Count >= 1000)
                {
                    // Execute in batches of 1000 to prevent Max Limit Expection
                    cmd.CommandText = $"UPDATE Device SET AttachedID = @AttachedID WHERE id in ({string.Join(",", inArray)}); ";
                    cmd.ExecuteNonQuery();
                    cmd.Parameters.Clear();
                    inArray.Clear();

                    //Clear and recreate the same parameter
                    cmd.AddParameter("@AttachedID", DbType.Int32).Value = id;
                }
            }

            // Execute if anything still remaining
            if (inArray.IsNotEmpty())
            {
                cmd.CommandText = $"UPDATE Device SET AttachedID = @AttachedID WHERE id in ({string.Join(",", inArray)}); ";
                cmd.ExecuteNonQuery();
            }
        }
    }
}
