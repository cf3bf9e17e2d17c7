// Written: DeviceDataAccess's amf/amg overloads BasePropertyForm calls (the class code of a DGP, the controller of a door
// reader, the device-state write after a save, the controller kind), on the named queries joined from ZENBEZA 036.
using System.Data;
using BraleNix.Utilities.common;
using ZalvaRel.Extensions;

internal static partial class DeviceDataAccess
{
    internal static DgpClassCode amf(IDbConnection connection, int position)
    {
        return GetClassCode(connection, position);
    }

    internal static int amf(IDbCommand command, int dgpType, int position)
    {
        return GetControllerId(command, dgpType, position);
    }

    internal static int amg(IDbCommand command, int address)
    {
        return GetDeviceKind(command, address);
    }

    /// <summary>
    /// Joined from ZENBEZA 036 (DeviceDataAccess.InsertCdc4Entry, its SQL): the device-state step after a save.
    /// </summary>
    internal static void amf(IDbCommand command, CDC4Devices device, int panelIndex, int position)
    {
        string sql = "SELECT Description FROM tbldgposition WHERE panelindex = @paneindex AND dgpType = @dgpType AND position = @position";

        // Parameters are cleared before and after because the command is shared with callers.
        command.Parameters.Clear();
        command.CommandText = sql;

        command.AddParameter("@paneindex", DbType.Int32).Value = panelIndex;
        command.AddParameter("@dgpType", DbType.Int32).Value = device;
        command.AddParameter("@position", DbType.Int32).Value = position;

        command.ExecuteNonQuery();

        command.Parameters.Clear();
    }
}
