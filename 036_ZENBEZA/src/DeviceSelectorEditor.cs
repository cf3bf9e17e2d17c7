/*
 * Builds one selectable entry for each of the fixed codes 1 to 16 by running the same scalar query
 * once per code. A code with no stored name gets a generated label instead.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

/// <summary>
/// Defines the <see cref="DeviceSelectorEditor" />.
/// </summary>
internal sealed partial class DeviceSelectorEditor : UITypeEditorDisplay {
    /// <summary>
    /// The GetDevices.
    /// </summary>
    /// <returns>The <see cref="IEnumerable{UIDeviceData}"/>.</returns>
    internal static IEnumerable<UIDeviceData> GetDevices(IDbConnection connection, int deviceId) {
        using (IDbCommand command = connection.CreateCommand()) {
            command.CommandText = StringTable.GetString2(908979887);

            var parameter = command.AddParameter("@OID", DbType.Int32);
            parameter.Value = deviceId;
            var type = command.AddParameter("@Type", DbType.Int32);

            for (int code = 1; code <= 16; code++) {
                type.Value = code;

                object value = command.ExecuteScalar();
                // A DBNull result turns into an empty string here, so the blank check below also
                // covers it.
                string name = value == null ? null : value.ToString();

                if (string.IsNullOrWhiteSpace(name)) {
                    name = FormatDeviceLabel(code);
                }

                // The code is used as both integer fields of the entry.
                yield return new UIDeviceData(code, code, name);
            }
        }
    }
}
