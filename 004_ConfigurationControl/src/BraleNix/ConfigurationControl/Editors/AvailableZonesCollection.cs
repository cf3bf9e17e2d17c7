// Written: the zones ZoneSelectorEditor (004) offers for a panel's zone mask.
using System.Collections;
using System.Collections.Generic;
using System.Data;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Reads the zones of a panel when enumerated: the input users' numbers and their devices' names, in zone order.
/// </summary>
internal sealed class AvailableZonesCollection : IEnumerable<UIDeviceData>
{
    private const string ZonesQuery =
        "SELECT InputUser.InUSR_NO, Person.PD_Name FROM InputUser LEFT JOIN Person ON InputUser.PD_NO = Person.ID WHERE InputUser.PANEL_NO = @panelId ORDER BY InputUser.InUSR_NO";

    private readonly IDbConnection connection;
    private readonly int panelId;

    internal AvailableZonesCollection(IDbConnection connection, int panelId)
    {
        this.connection = connection;
        this.panelId = panelId;
    }

    public IEnumerator<UIDeviceData> GetEnumerator()
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = ZonesQuery;
            command.AddParameter("@panelId", DbType.Int32).Value = panelId;
            using (IDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    int zone = reader.GetInt32(0);
                    yield return new UIDeviceData(zone, zone, reader.IsDBNull(1) ? string.Empty : reader.GetString(1));
                }
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
