// Written: DeviceDataAccess's device-state write after a save (InsertCdc4Entry), which BasePropertyForm calls, on the named
// queries joined from ZENBEZA 036.
using System.Data;
using BraleNix.Utilities.common;
using ZalvaRel.Extensions;

internal static partial class DeviceDataAccess
{
    /// <summary>
    /// Joined from ZENBEZA 036 (DeviceDataAccess.InsertCdc4Entry, its SQL): the device-state step after a save.
    /// </summary>
    internal static void InsertCdc4Entry(IDbCommand command, CDC4Devices device, int panelIndex, int position)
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
