/*
 * Looks up manufacturer names for a JSON array of one to twelve non-blank asset ids and returns
 * them as a JSON object keyed by database id. The constructor validates the input, then Run binds
 * one parameter per id between the two command text parts and reads each row's AS_DB_ID and
 * AS_MANUFACTURER into a dictionary.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

internal sealed class BatchQuery : DatabaseCommandBase
{
    private readonly string[] assetId;

    internal BatchQuery(IUdDbConnectionFactory dbFactory, string jsonValue)
        : base(dbFactory)
    {
        assetId = JsonConvert.DeserializeObject<string[]>(jsonValue);

        if (assetId == null)
        {
            throw new ArgumentNullException();
        }
        // Rejects an empty array, more than twelve ids, or any null, empty or whitespace entry, so
        // a JSON value like ["A1",""] fails here.
        if (assetId.Length == 0 || assetId.Length > 12 || assetId.Any(string.IsNullOrWhiteSpace))
        {
            throw new ArgumentException();
        }
    }

    internal override string Run()
    {
        using (var command = GetDbConnection().CreateCommand())
        {
            var parameters = new List<string>();
            for (int i = 0; i < assetId.Length; i++)
            {
                // Names run @AssetId0, @AssetId1 and so on, so three ids join into
                // "@AssetId0,@AssetId1,@AssetId2" between the two command text parts.
                var p = string.Format("@AssetId{0}", i);
                parameters.Add(p);
                command.AddParameter(p, DbType.String, 20).Value = assetId[i];
            }
            command.CommandText = CommandSetConnectedAssetsUsed + string.Join(",", parameters) + CommandSetConnectedAssetsUsed2;

            var sv = new Dictionary<Int32, string>();
            using (var reader = command.ExecuteReader())
            {
                var assetDbIdPosition = reader.GetOrdinal("AS_DB_ID");
                var assetManufacturerPosition = reader.GetOrdinal("AS_MANUFACTURER");
                while (reader.Read())
                {
                    var assetDbId_local = reader.GetInt32(assetDbIdPosition);
                    var assetManufacturer_local = reader.GetString(assetManufacturerPosition);
                    // Add throws if the reader returns the same AS_DB_ID twice.
                    sv.Add(assetDbId_local, assetManufacturer_local);
                }
            }
            // No rows gives null rather than an empty JSON object.
            return sv.Any() ? JsonConvert.SerializeObject(sv) : null;
        }
    }
}
