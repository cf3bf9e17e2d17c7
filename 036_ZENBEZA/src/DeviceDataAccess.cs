/*
 * Helpers that read single values from the device, device position and CLCB tables through ADO.NET
 * commands, plus a message formatter that never throws. GetPanelModel and GetTypeMaker2 create and
 * dispose their own command from a connection. The other query helpers reuse a command the caller
 * owns: each one overwrites its CommandText, clears its Parameters, binds Int32 values and reads
 * one result. A command passed from one helper to the next therefore keeps none of its earlier
 * text or parameters. GetTypeMaker2 chains three lookups: the extra class for the page kind, the
 * panel's data, then a type maker chosen by model and firmware version.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using UdPluginApi.Utilities;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

internal static class DeviceDataAccess
{
    internal static DgpPageKind GetPanelModel(this IDbConnection connection, int position)
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = "SELECT dgptype FROM tbldgposition WHERE position = @position;";
            command.AddParameter("@position", DbType.Int32).Value = position;
            object result = command.ExecuteScalar();

            // Convert.ToInt32 accepts whatever numeric type the provider returns. A missing row
            // (null) or a NULL column (DBNull) both become kind 0, so callers cannot tell them
            // apart from a stored 0.
            return (DgpPageKind) (result == null || result == DBNull.Value ? 0 : Convert.ToInt32(result));
        }
    }

    /// <summary>
    /// Returns null before any command is created when the page kind has no extra class. The
    /// panel-data command exists only for this lookup and is disposed before the type maker is
    /// used.
    /// </summary>
    internal static TypeMaker GetTypeMaker2(this IDbConnection connection, IUdFailureLog log, int panelId, DgpPageKind kind)
    {
        string extraClass = ZENBEZA.Utilities.PanelModelData.GetExtraClassForDgp((int) kind);
        if (string.IsNullOrWhiteSpace(extraClass))
            return null;

        using (IDbCommand command = connection.CreateCommand())
        {
            DeviceItemData panel = ZENBEZA.Utilities.PanelModelData.GetPanelData(command, panelId);
            return ZENBEZA.Utilities.PanelModelData.ValueOf((ZENBEZA.Utilities.PanelModel) panel.Model)
                .GetTypeMaker(log, panel.FwVersion, extraClass);
        }
    }

    /// <summary>
    /// The unboxing cast needs kind to be a boxed int exactly; a boxed long or enum of another type
    /// throws. That exception, like any failure inside string.Format, is turned into an empty
    /// string.
    /// </summary>
    internal static string FormatMessage(object kind, object first, object second)
    {
        try
        {
            return FormatMessageCore((int) kind, first, second);
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Kind 1 formats only second, kind 2 both values, kind 3 only first; any other kind yields an
    /// empty string.
    /// </summary>
    private static string FormatMessageCore(int kind, object first, object second)
    {
        switch (kind)
        {
            case 1: return string.Format(Resources2.GetACFeld_ImgSize(), second);
            case 2: return string.Format(Resources2.GetACFeld_ImgLocation(), first, second);
            case 3: return string.Format(Resources2.GetACFieldText(), first);
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Parameters are cleared both before and after, so the shared command is handed back with an
    /// empty parameter collection. The enum value is bound as the parameter value under
    /// DbType.Int32.
    /// </summary>
    internal static void InsertCdc4Entry(
        IDbCommand command,
        ZENBEZA.Utilities.common.CDC4Devices device,
        int panelIndex,
        int position)
    {
        string sql = "SELECT Description FROM tbldgposition WHERE panelindex = @paneindex AND dgpType = @dgpType AND position = @position";

        command.Parameters.Clear();
        command.CommandText = sql;

        command.AddParameter("@paneindex", DbType.Int32).Value = panelIndex;
        command.AddParameter("@dgpType", DbType.Int32).Value = device;
        command.AddParameter("@position", DbType.Int32).Value = position;

        command.ExecuteNonQuery();

        command.Parameters.Clear();
    }

    /// <summary>
    /// The parameters are named, so the order they are added in does not have to match the SQL. The
    /// (int) cast unboxes the result: no row gives null and a NullReferenceException, and a value
    /// the provider does not box as Int32 gives an InvalidCastException.
    /// </summary>
    internal static int GetScalarByIdPair(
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

    /// <summary>
    /// If several rows share the panel index, ExecuteScalar returns the position from the first row
    /// only.
    /// </summary>
    internal static int GetScalarById(
        IDbCommand command,
        int panelIndex)
    {
        command.CommandText =
            "SELECT position FROM tbldgposition WHERE panelindex = @panelindex";

        command.Parameters.Clear();
        command.AddParameter("@panelindex", DbType.Int32).Value = panelIndex;
        return (int) command.ExecuteScalar();
    }

    internal static int? GetNullableValueByName(
        IDbCommand command,
        string columnName,
        int panelId,
        int position)
    {
        // The column name is put into the SQL text rather than bound, so only identifiers are let
        // through. For example "zone_2" passes, while "2zone" or "a b" throws ArgumentException.
        if (columnName == null || !Regex.IsMatch(columnName, "^[A-Za-z_][A-Za-z0-9_]*$"))
            throw new ArgumentException("Invalid column name.", nameof(columnName));

        command.CommandText = $"SELECT {columnName} FROM tbldevices WHERE panelId = @panelId AND position = @position";

        command.Parameters.Clear();

        command.AddParameter("@panelId", DbType.Int32).Value = panelId;
        command.AddParameter("@position", DbType.Int32).Value = position;

        // A missing row gives null. A DBNull result cannot be cast to int? and throws
        // InvalidCastException.
        return (int?) command.ExecuteScalar();
    }

    /// <summary>
    /// Returns the clcbVerLimit5Addr column of the tblClcb row whose addr matches, with the same
    /// unboxing rules as the helpers above.
    /// </summary>
    internal static int GetCountByPanelId(
        IDbCommand command,
        int address)
    {
        command.CommandText = "SELECT clcbVerLimit5Addr FROM tblClcb WHERE addr = @addr;";

        command.Parameters.Clear();
        command.AddParameter("@addr", DbType.Int32).Value = address;
        return (int) command.ExecuteScalar();
    }
}
