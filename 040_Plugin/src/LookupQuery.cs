/*
 * Runs one parameterised lookup for a key taken from a JSON request body. The matching rows are
 * returned as a JSON object that maps each integer type to its name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

internal sealed class LookupQuery : DbCommandBase
{
    private readonly string lookupKey;

    internal LookupQuery(IUdDbConnectionFactory connectionFactory, string requestContent)
        : base(connectionFactory)
    {
        // The body must be a JSON string. A JSON null gives ArgumentNullException, and a blank key
        // or a key over 30 characters gives ArgumentException, which matches the 30-character
        // parameter size below.
        lookupKey = JsonConvert.DeserializeObject<string>(requestContent);
        if (lookupKey == null)
            throw new ArgumentNullException();
        if (string.IsNullOrWhiteSpace(lookupKey) || lookupKey.Length > 30)
            throw new ArgumentException();
    }

    internal override string QueryJson()
    {
        using (IDbCommand cmd = GetConnection().CreateCommand())
        {
            cmd.CommandText = ResourceStringDecoder.GetString(-523756432);
            cmd.AddParameter(ResourceStringDecoder.GetString(-523756817), DbType.String, 30)
                .Value = lookupKey;
            Dictionary<int, string> sensorMap = new Dictionary<int, string>();
            using (IDataReader rdr = cmd.ExecuteReader())
            {
                int typeCol = rdr.GetOrdinal(ResourceStringDecoder.GetString(-523752306));
                int nameCol = rdr.GetOrdinal(ResourceStringDecoder.GetString(-523756238));
                while (rdr.Read())
                {
                    int type = rdr.GetInt32(typeCol);
                    string name = rdr.GetString(nameCol);
                    // Add throws if two rows share the same type value.
                    sensorMap.Add(type, name);
                }
            }
            // An empty result yields null rather than an empty object. Rows (1, "A") and (2, "B")
            // give {"1":"A","2":"B"}.
            return sensorMap.Any()
                ? JsonConvert.SerializeObject(sensorMap)
                : null;
        }
    }
}
