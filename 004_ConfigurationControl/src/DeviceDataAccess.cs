// Joined from ZENBEZA 036 (DeviceDataAccess.cs) into the BraleNix family with the names AtsDeviceConfigurator calls for a
// DGP's pages: GetClassCode (036's GetPanelModel), GetTypeMaker (GetTypeMaker2), GetControllerId (GetScalarByIdPair),
// GetDeviceNumber (GetScalarById), GetDeviceKind (GetCountByPanelId), FindRecordId (GetNullableValueByName); the SQL is 036's.
using System;
using System.Data;
using System.Text.RegularExpressions;
using BraleNix.Utilities;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal static partial class DeviceDataAccess
{
    /// <summary>
    /// A missing or NULL dgptype yields class code 0.
    /// </summary>
    internal static DgpClassCode GetClassCode(this IDbConnection connection, int position)
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = "SELECT dgptype FROM tbldgposition WHERE position = @position;";
            command.AddParameter("@position", DbType.Int32).Value = position;
            object result = command.ExecuteScalar();

            return (DgpClassCode) (result == null || result == DBNull.Value ? 0 : Convert.ToInt32(result));
        }
    }

    internal static TypeMaker GetTypeMaker(this IDbConnection connection, IUdFailureLog log, int panelId, DgpClassCode classCode)
    {
        string extraClass = PanelModelData.GetExtraClassForDgp((int) classCode);
        // No extra class for this class code means no TypeMaker; callers receive null.
        if (string.IsNullOrWhiteSpace(extraClass))
            return null;

        using (IDbCommand command = connection.CreateCommand())
        {
            DeviceItemData panel = PanelModelData.GetPanelData(command, panelId);
            return PanelModelData.ValueOf((PanelModel) panel.Model)
                .GetTypeMaker(log, panel.FwVersion, extraClass);
        }
    }

    /// <summary>
    /// Throws if no row matches, since a null scalar cannot be unboxed to int.
    /// </summary>
    internal static int GetControllerId(
        IDbCommand command,
        int dgpType,
        int position)
    {
        command.CommandText =
            "SELECT panelindex FROM tbldgposition WHERE dgpType = @dgpType AND position = @position";

        command.Parameters.Clear();
        command.AddParameter("@position", DbType.Int32).Value = position;
        command.AddParameter("@dgpType", DbType.Int32).Value = dgpType;

        return (int) command.ExecuteScalar();
    }

    internal static int GetDeviceNumber(
        IDbCommand command,
        int panelIndex)
    {
        command.CommandText =
            "SELECT position FROM tbldgposition WHERE panelindex = @panelindex";

        command.Parameters.Clear();
        command.AddParameter("@panelindex", DbType.Int32).Value = panelIndex;
        // With several rows, ExecuteScalar takes the first row's value.
        return (int) command.ExecuteScalar();
    }

    internal static int? FindRecordId(
        IDbCommand command,
        string columnName,
        int panelId,
        int position)
    {
        // A column name cannot be a parameter, so it is limited to an identifier pattern before
        // being put into the SQL text.
        if (columnName == null || !Regex.IsMatch(columnName, "^[A-Za-z_][A-Za-z0-9_]*$"))
            throw new ArgumentException("Invalid column name.", nameof(columnName));

        command.CommandText = $"SELECT {columnName} FROM tbldevices WHERE panelId = @panelId AND position = @position";

        command.Parameters.Clear();

        command.AddParameter("@panelId", DbType.Int32).Value = panelId;
        command.AddParameter("@position", DbType.Int32).Value = position;

        // A missing row gives null; a DBNull value or non-int column throws on the cast.
        return (int?) command.ExecuteScalar();
    }

    internal static int GetDeviceKind(
        IDbCommand command,
        int address)
    {
        command.CommandText = "SELECT clcbVerLimit5Addr FROM tblClcb WHERE addr = @addr;";

        command.Parameters.Clear();
        command.AddParameter("@addr", DbType.Int32).Value = address;
        return (int) command.ExecuteScalar();
    }
}
