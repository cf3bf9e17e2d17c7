/*
 * Two iterators select a device's validity periods for the current function type. Populate loads
 * every channel event-type period for the device and keeps those whose lookup query returns a
 * positive count. Create runs a query keyed by device, function type and a two-part channel bit
 * mask. It returns the periods from the supplied dictionary whose ids appear in the result rows.
 * Both use the caller's connection with one command per call, and they query only while being
 * enumerated.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal abstract partial class EntryListDisplay : UITypeEditorDisplay
{
    #region Protected implementation.

    private IEnumerable<ValidityPeriod> Populate(IDbConnection connection, int deviceId)
    {
        //
        // Establish database query used to acquire range reference data.
        //
        using (var filter = connection.CreateCommand())
        {
            filter.CommandText = @"SELECT * FROM [ChannelEventType] WHERE DeviceId = ?";
            filter.AddParameter("Id", DbType.Int32).Value = deviceId;
            //
            // For each presumptive log belonging to a given device, qualify reference range against the function type.
            // If applicable, item is returned and enumeration continues unimpeded.
            //
            var range = new List<ValidityPeriod>();
            // The reader must be closed before the command is reused below, so the periods are
            // buffered first.
            using (var stream = filter.ExecuteReader())
            {
                while (stream.Read())
                    range.Add(new ValidityPeriod(stream.GetInt32(0), stream.GetInt32(1), stream.GetString(2), stream.GetDateTime(3), stream.GetDateTime(4)));
            }
            filter.Parameters.Clear();
            // The statement text and parameter names come from StringLookup by key.
            filter.CommandText = StringLookup.Lookup(653556463);
            filter.AddParameter("Id", DbType.Int32).Value = deviceId;
            filter.AddParameter(StringLookup.Lookup(653556086), DbType.Int32).Value = (int)functionType;

            // The unnamed parameter is added once and rebound to each period's id, so the command
            // is built only once.
            var subparam = filter.AddParameter("", DbType.Int32);
            foreach (var reference in range)
            {
                subparam.Value = reference.GetId();
                if (Convert.ToInt32(filter.ExecuteScalar()) <= 0)
                    continue;
                yield return reference;
            }
        }
    }

    private IEnumerable<ValidityPeriod> Create(IDbConnection connection, int deviceId, int channel, IDictionary<int, ValidityPeriod> periods)
    {
        //
        // Establish database query used to acquire the entries mapped against the given channel.
        //
        using (var filter = connection.CreateCommand())
        {
            filter.CommandText = StringLookup.Lookup(653556038);
            filter.AddParameter("Id", DbType.Int32).Value = deviceId;
            filter.AddParameter(StringLookup.Lookup(653556086), DbType.Int32).Value = (int)functionType;

            // Subtraction binds tighter than the shift, so this is 1 << (channel - 1). Channel 5
            // gives 16, and channel 32 gives the sign bit. Channels outside 1..32 give 0.
            var bit = channel < 1 || channel > 32 ? 0 : 1 << channel - 1;
            filter.AddParameter(StringLookup.Lookup(653555836), DbType.Int32).Value = bit;

            // Channels 33..64 map into the second mask: channel 40 gives 1 << 7 = 128. A channel
            // in one half leaves the other mask at 0, and a channel outside 1..64 leaves both at
            // 0.
            var high = channel < 33 || channel > 64 ? 0 : 1 << channel - 33;
            filter.AddParameter(StringLookup.Lookup(653555831), DbType.Int32).Value = high;

            using (var reader = filter.ExecuteReader())
            {
                while (reader.Read())
                {
                    ValidityPeriod reference;
                    // Rows whose first-column id is not a key in periods are skipped.
                    if (periods.TryGetValue(reader.GetInt32(0), out reference))
                        yield return reference;
                }
            }
        }
    }
    #endregion
}
