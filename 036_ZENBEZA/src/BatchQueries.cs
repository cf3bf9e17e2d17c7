/*
 * Deletes DeviceFunction rows for one device using commands from the given scope. WriteSingle
 * removes one row by device and IdFefield. WriteBatch and ClearBatch remove the rows whose IdFec
 * or IdFefField value is in a list. Those two bind every id as its own parameter and send the
 * delete in chunks, so each statement stays under 1000 parameters counting the device parameter.
 */
using System.Collections.Generic;

using System.Data;

using ZalvaRel.Extensions;


internal static class BatchQueries {
  internal static void WriteBatch(DbTransactionScope scope, int parentDeviceId, System.Collections.Generic.IEnumerable<int> ids) {
    using (var command = scope.CreateCommand()) {
      command.AddParameter("@parentDeviceId", System.Data.DbType.Int32).Value = (object)parentDeviceId;
      List<string> parameterNames = new System.Collections.Generic.List<string>();
      foreach (int id in ids) {
        // Names come from the current parameter count, so the first id after the device parameter
        // is @id1, and numbering restarts at @id1 after each flush; names stay unique within one
        // statement.
        string name = string.Format("@id{0}", command.Parameters.Count);
        parameterNames.Add(name);
        command.AddParameter(name, System.Data.DbType.Int32).Value = id;
        // The device parameter counts toward the limit, so a chunk holds 999 ids: 2500 ids run as
        // 999, then 999, then 502 in the final statement.
        if ((command.Parameters.Count >= 1000)) {
          command.CommandText = string.Format("delete from DeviceFunction where IdDev = @parentDeviceId and IdFec in ({0})", string.Join(",", parameterNames));
          int affected = command.ExecuteNonQuery();
          // Clearing drops the device parameter as well, so it is added back before the next
          // chunk.
          command.Parameters.Clear();
          parameterNames.Clear();
          command.AddParameter("@parentDeviceId", System.Data.DbType.Int32).Value = parentDeviceId;
        }
      }
      // Sends the leftover ids; an empty sequence sends no statement at all.
      if (ArrayHelper.HasItems(parameterNames)) {
        command.CommandText = string.Format("delete from DeviceFunction where IdDev = @parentDeviceId and IdFec in ({0})", string.Join(",", parameterNames));
        command.ExecuteNonQuery();
      }
    }
  }

  internal static void WriteSingle(DbTransactionScope scope, int deviceId, int fieldId) {
    using (var command = scope.CreateCommand()) {
      command.CommandText = "DELETE FROM DeviceFunction WHERE IdDev = @idDev AND IdFefield = @idFefield";
      command.AddParameter("@idDev", System.Data.DbType.Int32).Value = deviceId;
      command.AddParameter("@idFefield", System.Data.DbType.Int32).Value = fieldId;
      command.ExecuteNonQuery();
    }
  }

  internal static void ClearBatch(DbTransactionScope scope, int deviceId, System.Collections.Generic.IEnumerable<int> fieldIds) {
    using (var command = scope.CreateCommand()) {
      command.AddParameter("@idDev", System.Data.DbType.Int32).Value = deviceId;
      List<string> parameterNames = new System.Collections.Generic.List<string>();
      foreach (int fieldId in fieldIds) {
        string name = string.Format("@id{0}", command.Parameters.Count);
        parameterNames.Add(name);
        command.AddParameter(name, System.Data.DbType.Int32).Value = fieldId;
        if ((command.Parameters.Count >= 1000)) {
          command.CommandText = string.Format("delete from DeviceFunction where IdDev = @idDev and IdFefField in ({0})", string.Join(",", parameterNames));
          int affected = command.ExecuteNonQuery();
          command.Parameters.Clear();
          parameterNames.Clear();
          command.AddParameter("@idDev", System.Data.DbType.Int32).Value = deviceId;
        }
      }
      if (ArrayHelper.HasItems(parameterNames)) {
        command.CommandText = string.Format("delete from DeviceFunction where IdDev = @idDev and IdFefField in ({0})", string.Join(",", parameterNames));
        command.ExecuteNonQuery();
      }
    }
  }
}
