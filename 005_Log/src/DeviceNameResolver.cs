/*
 * Looks up a device name for a device kind and equipment id by running a per-kind scalar query,
 * and memoises each answer. LookupDeviceName checks the cache first, asks GetQuery for the command
 * text, then runs it on a fresh connection from the factory. Once a key has returned a value, it
 * is answered from the cache and never queried again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using BraleNix.Utilities;
using ZalvaRel.Extensions;

internal sealed class DeviceNameResolver
{
    private readonly Func<IDbConnection> connectionFactory;

    /// <summary>
    /// Bound as the first Int32 parameter of every query, ahead of the equipment id.
    /// </summary>
    private readonly int parameterIndex;

    /// <summary>
    /// Keyed on device kind and equipment id together. An empty string is stored both for kinds
    /// without a query and for null or DBNull results, so those misses are also remembered.
    /// </summary>
    private readonly IDictionary<KeyValuePair<ATSDevices, int>, string> cache;

    internal DeviceNameResolver(Func<IDbConnection> connectionFactory, int parameterIndex)
    {
        this.connectionFactory = connectionFactory;
        this.parameterIndex = parameterIndex;
        cache = new Dictionary<KeyValuePair<ATSDevices, int>, string>();
    }

    internal string LookupDeviceName(ATSDevices device, int equipmentId)
    {
        KeyValuePair<ATSDevices, int> key = new KeyValuePair<ATSDevices, int>(device, equipmentId);
        string value;

        if (cache.TryGetValue(key, out value))
        {
            return value;
        }

        string text = GetQuery(device);

        if (string.IsNullOrWhiteSpace(text))
        {
            cache.Add(key, string.Empty);
            return string.Empty;
        }

        // If the factory or the query throws, the key stays out of the cache, so the next call
        // tries again.
        using (IDbConnection dbConnection = connectionFactory.Invoke())
        {

            using (IDbCommand dbCommand = dbConnection.CreateCommand())
            {
                dbCommand.CommandText = text;
                dbCommand.AddParameter(StringDecryptor.Decrypt(-381008592), DbType.Int32).Value = parameterIndex;
                dbCommand.AddParameter(StringDecryptor.Decrypt(-381008603), DbType.Int32).Value = equipmentId;

                object obj = dbCommand.ExecuteScalar();

                string name = (obj == null || obj == DBNull.Value) ? string.Empty : obj.ToString();

                cache.Add(key, name);

                return name;
            }
        }
    }

    private string GetQuery(ATSDevices device)

    {
        // The unsigned cast turns kinds below 9 into huge values that fall to default. For
        // example, kind 16 gives 7u here. Kinds 35 and 41 are caught by the inner switch, and
        // every other kind yields null.
        switch ((uint)(device - 9))
        {
            case 0u:
                return StringDecryptor.Decrypt(-381008756);
            case 1u:
                return StringDecryptor.Decrypt(-381008598);
            case 2u:
                return StringDecryptor.Decrypt(-381008399);
            case 7u:
                return StringDecryptor.Decrypt(-381008576);
            default:
                switch ((uint)(device - 35))
                {
                    case 0u:
                        return StringDecryptor.Decrypt(-381008804);
                    case 6u:
                        return StringDecryptor.Decrypt(-381008852);
                    default:
                        return null;
                }
        }
    }
}
