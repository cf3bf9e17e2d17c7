// The device list DeviceSelectorEditor (UITypeEditor.Checkbox.cs, the fuller copy) offers: the sixteen device codes with
// their names, its query and fallback label as in the other copy's GetDevices (DeviceSelectorEditor.cs, left out).
using System.Collections;
using System.Collections.Generic;
using System.Data;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal sealed partial class DeviceSelectorEditor
{
  private sealed class PossibleDevices : IEnumerable<UIDeviceData>
  {
    private readonly IDbConnection connection;
    private readonly int deviceId;

    internal PossibleDevices(IDbConnection connection, int deviceId)
    {
      this.connection = connection;
      this.deviceId = deviceId;
    }

    public IEnumerator<UIDeviceData> GetEnumerator()
    {
      using (IDbCommand command = this.connection.CreateCommand())
      {
        // One prepared command is reused for all sixteen codes, and only @Type changes between
        // runs.
        command.CommandText = StringTable.GetString2(908979887);

        var parameter = command.AddParameter("@OID", DbType.Int32);
        parameter.Value = this.deviceId;
        var type = command.AddParameter("@Type", DbType.Int32);

        for (int code = 1; code <= 16; code++)
        {
          type.Value = code;

          object value = command.ExecuteScalar();
          // A null result or a blank name falls back to the generated label, so the list always
          // holds exactly sixteen entries.
          string name = value == null ? null : value.ToString();
          if (string.IsNullOrWhiteSpace(name))
          {
            name = FormatDeviceLabel(code);
          }

          yield return new UIDeviceData(code, code, name);
        }
      }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
  }
}
