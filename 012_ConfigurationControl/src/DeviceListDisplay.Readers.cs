/*
 * Two lazy readers run over the display's shared Connection. One lists the child devices of a
 * parent. The other loads a device's channel event-type periods and keeps those that pass a
 * per-period LogKind query. Because both are iterators, no query runs until enumeration starts.
 * Commands and readers stay open until enumeration ends or the enumerator is disposed.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class DeviceListDisplay : UITypeEditorDisplay
{
    #region Protected implementation.

    /// <summary>
    /// Columns are read by position from SELECT *, so this depends on the Device table's column
    /// order: an int, an int, then a string.
    /// </summary>
    private IEnumerable<UIDeviceData> CreateDevices(int parentId)
    {
        using (var command = Connection.CreateCommand())
        {
            command.CommandText = @"SELECT * FROM [Device] WHERE ParentId = ?";
            command.AddParameter("Id", DbType.Int32).Value = parentId;

            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var index  = reader.GetInt32(0);
                    var child  = reader.GetInt32(1);
                    var device = reader.GetString(2);
                    yield return new UIDeviceData(index, child, device);
                }
            }
        }
        yield break;
    }

    private IEnumerable<ValidityPeriod> Populate(int deviceId)
    {
        //
        // Establish database query used to acquire range reference data.
        //
        using (var filter = Connection.CreateCommand())
        {
            filter.CommandText = @"SELECT * FROM [ChannelEventType] WHERE DeviceId = ?";
            filter.AddParameter("Id", DbType.Int32).Value = deviceId;
            //
            // For each presumptive log belonging to a given device, qualify reference range.  Qualification is satisfied by
            // determining whether applicable range is mapped against a class of event type reference.  If applicable, item is
            // returned and enumeration continues unimpeded.
            //
            var range = new List<ValidityPeriod>();
            // All periods are buffered and the reader is closed before the same command is
            // rewritten for the second query.
            using (var stream = filter.ExecuteReader())
            {
                while (stream.Read())
                    range.Add(new ValidityPeriod(stream.GetInt32(0), stream.GetInt32(1), stream.GetString(2), stream.GetDateTime(3), stream.GetDateTime(4)));
            }
            // Parameters bind by position: the device id fills the first placeholder and each
            // period's id fills the second.
            filter.Parameters.Clear();
            filter.CommandText = @"SELECT Id FROM [LogKind] WHERE EventType = ? AND (CAST(Range AS BIGINT) & ?) <> 0";
            filter.AddParameter("Id", DbType.Int32).Value = deviceId;

            var subparam = filter.AddParameter("", DbType.Int32);
            foreach (var reference in range)
            {
                subparam.Value = reference.GetId();
                // A null scalar converts to 0, so a period with no matching row is skipped, as is
                // any non-positive result.
                if (Convert.ToInt32(filter.ExecuteScalar()) <= 0)
                    continue;
                yield return reference;
            }
        }
    }

    #endregion
}
