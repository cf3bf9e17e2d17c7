/*
 * Lazily builds the device choices for the device editor. It starts with a fixed zero entry, then
 * adds one entry per database row for the configuration key, then adds the current value at the
 * end if no row matched it.
 */
using System.Collections.Generic;
using System.Data;

using SYTELOR.Config;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class DeviceEditor : UITypeEditorDisplay
{
    /// <summary>
    /// Enumerate the selectable devices, adding the current value if it is not configured.
    /// </summary>
    /// <param name="currentValue">Current value</param>
    /// <param name="connection">Database connection</param>
    /// <param name="key">Configuration key</param>
    /// <returns>Devices</returns>
    private IEnumerable<UIDeviceData> GetDeviceItems(int currentValue, IDbConnection connection, int key)
    {
        // addMissing starts true only when currentValue lies strictly between the two translator
        // bounds; for example, with bounds 0 and 100, the value 5 qualifies but 0 and 100 do not.
        var addMissing = currentValue > valueTranslator.TimezoneIndexAlways
            && currentValue < valueTranslator.TimezoneIndexDisabled;

        yield return new UIDeviceData(0, 0, CultureResources.GetString(""));

        var format = CultureResources.GetString("");
        using (var command = connection.CreateCommand())
        {
            command.CommandText = "";
            command.Parameters.Clear();
            command.AddParameter("", DbType.Int32).Value = key;
            // Because the method yields, the command and the reader stay open while the caller
            // keeps enumerating.
            using (var reader = command.ExecuteReader())
            {
                var keyOrdinal = reader.GetOrdinal("");
                var valueOrdinal = reader.GetOrdinal("");
                while (reader.Read())
                {
                    var deviceKey = reader.GetInt32(keyOrdinal);
                    var value = reader.GetInt32(valueOrdinal);
                    yield return new UIDeviceData(deviceKey, value, string.Format(format, value));

                    // Once a row matches, the flag is cleared, so the current value is not added
                    // again at the end.
                    if (value == currentValue)
                    {
                        addMissing = false;
                    }
                }
            }
        }

        if (addMissing)
        {
            // The appended current value gets key -1 and the same display format as the rows.
            yield return new UIDeviceData(-1, currentValue, string.Format(format, currentValue));
        }
    }
}
