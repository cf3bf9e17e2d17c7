/*
 * Looks up one integer for a device name in the database and returns it as JSON. The constructor
 * parses and checks the name once. QueryJson then runs a parameterised scalar query on a
 * connection from the base class.
 */
using System;
using System.Data;
using Newtonsoft.Json;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

internal sealed class DeviceNameQuery : DbCommandBase
{
    private readonly string deviceName;

    public DeviceNameQuery(IUdDbConnectionFactory connectionFactory, string parameter)
        : base(connectionFactory)
    {
        // The parameter must be a JSON string literal, so "\"Panel 1\"" yields Panel 1. A JSON
        // null yields null and is rejected just below.
        deviceName = JsonConvert.DeserializeObject<string>(parameter);
        if (deviceName == null)
        {
            throw new ArgumentNullException();
        }

        // The 30-character limit matches the size given to the query parameter.
        if (string.IsNullOrWhiteSpace(deviceName) || deviceName.Length > 30)
        {
            throw new ArgumentException();
        }
    }

    internal override string QueryJson()
    {
        using (IDbCommand dbCommand = GetConnection().CreateCommand())
        {
            dbCommand.CommandText = ResourceStringDecoder.GetString(-523756549);
            dbCommand.AddParameter(ResourceStringDecoder.GetString(-523756817), DbType.String, 30).Value = deviceName;
            object value = dbCommand.ExecuteScalar();
            // Both a missing row and a database NULL give null instead of JSON.
            if (value != null && value != DBNull.Value)
            {
                return JsonConvert.SerializeObject(Convert.ToInt32(value));
            }

            return null;
        }
    }
}
