// DeviceDataEditor's BuildDeviceRows (its EditValue calls it): the panel's schedules, read from the table AccessRecord's loaders read.
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Extensions;

internal sealed partial class DeviceDataEditor
{
    private static IEnumerable<AccessRecord> BuildDeviceRows(IDbCommand command, int panelId)
    {
        var result = new List<AccessRecord>();
        command.Parameters.Clear();
        command.CommandText = $"SELECT IdSchedule, IdIndex, Name, StartDate, EndDate FROM {DBBConstants.ModelName}_Schedules WHERE IdPanel = @IdPanel";
        command.AddParameter("@IdPanel", DbType.Int32).Value = panelId;
        using (IDataReader reader = command.ExecuteReader())
        {
            while (reader.Read())
            {
                result.Add(new AccessRecord(reader.GetInt32(0), reader.GetInt32(1), reader.GetString(2), reader.GetDateTime(3), reader.GetDateTime(4)));
            }
        }
        return result;
    }
}
