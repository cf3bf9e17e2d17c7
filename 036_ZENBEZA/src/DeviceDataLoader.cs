/*
 * Supplies a DeviceMappingEditor with device data, access records and the function-to-field slots
 * stored in DeviceFunction for one device. GetSlotValues loads slots into a dictionary keyed by
 * IdFec, and SaveSlotValues writes a dictionary back by replacing every row for the device. Both
 * run their own commands on the connection of the command they receive.
 */
using System.Collections.Generic;

using System.Data;

using ZalvaRel.Configuration;

using ZalvaRel.Extensions;


internal sealed partial class DeviceDataLoader : DeviceMappingEditor {
  public DeviceDataLoader() : base() { }

  protected override string Subtitle {
    get {
      return Resources2.GetDsiChannelsConfiguration_Subtitle();
    }
  }

  protected override bool HasFunctionMapping {
    get {
      return true;
    }
  }

  protected override IEnumerable<UIDeviceData> GetDevices(IDbCommand command, int controllerId, int deviceId) {
    return new DeviceDataEnumerator(-2) {
      Command = command, 
      ControllerId = controllerId, 
      DeviceId = deviceId
    }
    ;
  }

  protected override System.Collections.Generic.IEnumerable<AccessRecord> GetAccessRecords(System.Data.IDbCommand command, int deviceId) {
    return new AccessRecordEnumerator(-2) {
      Command = command, 
      DeviceId = deviceId
    }
    ;
  }

  protected override System.Collections.Generic.IDictionary<int, SlotValues> GetSlotValues(System.Data.IDbCommand command, int deviceId) {
    var slotValues = new System.Collections.Generic.Dictionary<int, SlotValues>();
    // Only the first row seen for each IdFec becomes a slot, and later rows with the same IdFec
    // are skipped; a device with no rows yields an empty dictionary.
    using (var query = command.Connection.CreateCommand()) {
      query.CommandText = "SELECT IdFec, IdFefield FROM DeviceFunction WHERE IdDev = @idDev";
      query.AddParameter("@idDev", System.Data.DbType.Int32).Value = deviceId;
      using (var reader = query.ExecuteReader()) {
        while (reader.Read()) {
          int functionId = reader.GetInt32(0);
          int fieldId = reader.GetInt32(1);
          SlotValues slot;
          if ((!slotValues.TryGetValue(functionId, out slot))) {
            slot = new SlotValues(functionId, new int?(fieldId), default(int?));
            slotValues.Add(functionId, slot);
          }
        }
      }
    }
    return slotValues;
  }

  protected override void SaveSlotValues(System.Data.IDbCommand command, int controllerId, int deviceId, System.Collections.Generic.IDictionary<int, SlotValues> slotValues, System.Collections.Generic.IDictionary<int, AccessRecord> accessRecords) {
    // A null dictionary leaves the stored rows untouched, whereas an empty one deletes them all.
    if ((slotValues == null)) {
      return;
    }
    using (var update = command.Connection.CreateCommand()) {
      // The delete runs before the inserts so that rows for slots no longer in the dictionary do
      // not survive.
      update.CommandText = "DELETE FROM DeviceFunction WHERE IdDev = @idDev";
      update.AddParameter("@idDev", System.Data.DbType.Int32).Value = deviceId;
      update.ExecuteNonQuery();
      update.Parameters.Clear();
      update.CommandText = "insert into DeviceFunction(IdDev, IdFec, IdFefield) values(@idDev, @idFec, @idFefield)";
      update.AddParameter("@idDev", System.Data.DbType.Int32).Value = deviceId;
      System.Data.IDbDataParameter functionParameter = update.AddParameter("@idFec", System.Data.DbType.Int32);
      System.Data.IDbDataParameter fieldParameter = update.AddParameter("@idFefield", System.Data.DbType.Int32);
      // The insert is prepared once and its two parameter objects are rebound for each slot, with
      // Index going into IdFec and Low into IdFefield.
      update.Prepare();
      foreach (var slot in slotValues.Values) {
        functionParameter.Value = slot.Index;
        // A slot without a Low value produces no row, so the delete above clears it.
        if (slot.Low.HasValue) {
          fieldParameter.Value = slot.Low;
          update.ExecuteNonQuery();
        }
      }
    }
  }
}
