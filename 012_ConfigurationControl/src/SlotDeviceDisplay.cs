/*
 * Produces one display entry for each of units 1 to 16. A single command runs one scalar query per
 * unit, with the device id and the unit number as its parameters. When a unit's name is missing or
 * blank, its number, formatted in the current culture, is used instead.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class SlotDeviceDisplay : UITypeEditorDisplay
{
    #region Protected implementation.

    private static IEnumerable<UIDeviceData> CreateDevices(IDbConnection connection, int deviceId)
    {
        using (var command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.Lookup(653554906);
            command.AddParameter("Id", DbType.Int32).Value = deviceId;
            // Only this unnamed parameter changes per unit, so the command is built once and
            // reused.
            var unit = command.AddParameter("", DbType.Int32);

            for (int value = 1; value <= 16; ++value)
            {
                //
                // Determine data device name for this unit type.
                //
                unit.Value = value;
                var result = command.ExecuteScalar();
                // A null scalar leaves device null, which the blank check below replaces.
                string device = result == null ? null : result.ToString();
                if (string.IsNullOrWhiteSpace(device))
                    device = GetDefaultName(value);

                // The unit number is passed as both of the first two values.
                yield return new UIDeviceData(value, value, device);
            }
        }
    }
    /// <summary>
    /// Name shown for a unit that has none stored: its number.
    /// </summary>
    private static string GetDefaultName(int unit)
    {
        return unit.ToString(System.Globalization.CultureInfo.CurrentCulture);
    }
    #endregion
}
