using Newtonsoft.Json;
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using UdPluginApi.Framework;
using ZalvaRel.Extensions;

/// <summary>
/// Gets numeric identifiers and names from the database for a given name.
/// </summary>
internal sealed class ReportQuery : DatabaseTaskBase
{
    /// <summary>
    /// The name passed to the query.
    /// </summary>
    private readonly string _atsName;

    /// <summary>
    /// Initializes a new instance of the <see cref="ReportQuery"/> class.
    /// </summary>
    internal ReportQuery(IUdDbConnectionFactory factory, string request) :
        base(factory)
    {
        // Attempt to decode the request from JSON format.
        this._atsName = JsonConvert.DeserializeObject<string>(request);

        // Ensure that the request was deserialized.
        if (this._atsName == null)
        {
            // A JSON null or literal null request deserializes to null; malformed JSON throws from
            // the deserializer instead.
            throw new ArgumentNullException();
        }

        // Ensure that the name deserialized from the request is acceptable.
        if (string.IsNullOrWhiteSpace(this._atsName) || this._atsName.Length > 30)
        {
            // The 30-character limit matches the size of the query parameter below, so the name is
            // never truncated.
            throw new ArgumentException();
        }
    }

    /// <summary>
    /// Performs the request.
    /// </summary>
    /// <returns>A JSON formatted representation of the numeric identifiers and names if any; otherwise, <c>null</c>.</returns>
    internal override string BuildReport()
    {
        using (var command = this.GetConnection().CreateCommand())
        {
            command.CommandText = StringDecoder.Decode(-721622948);
            var nameParameter = command.AddParameter(StringDecoder.Decode(-721621467), DbType.String, 30);
            nameParameter.Value = this._atsName;

            var results = new Dictionary<int, string>();

            using (var reader = command.ExecuteReader())
            {
                var identifierOrdinal = reader.GetOrdinal(StringDecoder.Decode(-721621430));
                var nameOrdinal = reader.GetOrdinal(StringDecoder.Decode(-721622814));

                while (reader.Read())
                {
                    var identifier = reader.GetInt32(identifierOrdinal);
                    var name = reader.GetString(nameOrdinal);

                    // Add throws if the query returns the same identifier twice.
                    results.Add(identifier, name);
                }
            }

            // Return the collection of numeric identifiers and names if anything; else, return null.
            return results.Any() ? JsonConvert.SerializeObject(results) : null;
        }
    }
}
