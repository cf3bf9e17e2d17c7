// Written: the panel's records that DevicePairEditor and DeviceDataEditor offer (ConfigurationControl.DEVICES.StandardAlarms.cs),
// and the property attribute that locks their second choice.
using System.Collections;
using System.Collections.Generic;
using System.Data;

using ZalvaRel.Extensions;

/// <summary>
/// Reads the period records of a panel when enumerated: id, ordinal, name, first and last day.
/// </summary>
internal sealed class DeviceQueryIterator : IEnumerable<AdditionalRecord>
{
    private const string RecordsQuery =
        "SELECT ID, ORDINAL, NAME, FIRST_DAY, LAST_DAY FROM PERIODS WHERE PANEL_ID = @panelId ORDER BY ORDINAL";

    private readonly IDbCommand command;
    private readonly int panelId;

    internal DeviceQueryIterator(IDbCommand command, int panelId)
    {
        this.command = command;
        this.panelId = panelId;
    }

    public IEnumerator<AdditionalRecord> GetEnumerator()
    {
        command.CommandText = RecordsQuery;
        command.Parameters.Clear();
        command.AddParameter("@panelId", DbType.Int32).Value = panelId;
        // All rows are read before any is given, so the caller may reuse the command meanwhile.
        List<AdditionalRecord> records = new List<AdditionalRecord>();
        using (IDataReader reader = command.ExecuteReader())
        {
            while (reader.Read())
                records.Add(new AdditionalRecord(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2), reader.GetDateTime(3), reader.GetDateTime(4)));
        }
        return records.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

/// <summary>
/// Names of the property attributes the editors read.
/// </summary>
internal static class MarkersConsts
{
    /// <summary>
    /// True when the property takes a single record (DevicePairEditor then locks its second choice).
    /// </summary>
    internal const string ADDITIONALCARDS = "ADDITIONALCARDS";
}
