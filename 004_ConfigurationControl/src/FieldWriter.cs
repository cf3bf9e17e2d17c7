// The user-code checks AtsDeviceConfigurator makes when a user's code or duress code is edited or generated; written from
// its callers on BraleNix's USER_T (USRPIN and DURESSPIN per user USERRIF of panel CFGRECID, as 007's PanelManager reads
// them), after EvteTix 012's EncryptedLookup (whose SQL is hidden): codes are compared encrypted, and with code field 1
// (duress by the last digit) the codes one away in their last digit are taken too.
using System;
using System.Data;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

internal sealed partial class FieldWriter
{
    /// <summary>
    /// The panel's users that have a code (neither NULL nor the encryption of the empty code).
    /// </summary>
    internal static int CountUserCodes(IUdPocketCipher cipher, int panelId, IDbConnection connection)
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = "SELECT COUNT(*) FROM USER_T WHERE CFGRECID = @CFGRECID AND USRPIN IS NOT NULL AND USRPIN <> @EMPTY";
            command.AddParameter("@CFGRECID", DbType.Int32).Value = panelId;
            command.AddParameter("@EMPTY", DbType.Binary).Value = cipher.EncryptData(string.Empty);
            return Convert.ToInt32(command.ExecuteScalar());
        }
    }

    /// <summary>
    /// True when no other user of the panel (<paramref name="userId"/> is the edited user, DBNull for a new one) has
    /// <paramref name="code"/> as code or duress code.
    /// </summary>
    internal static bool IsUserCodeFree(IUdPocketCipher cipher, string code, int panelId, int codeField, object userId, IDbConnection connection, IDbTransaction transaction)
    {
        return IsCodeFree(cipher, code, panelId, codeField, userId, connection, transaction);
    }

    /// <summary>
    /// A duress code takes the same rule as a user code: no other user of the panel may hold it as either.
    /// </summary>
    internal static bool IsDuressCodeFree(IUdPocketCipher cipher, string code, int panelId, int codeField, object userId, IDbConnection connection, IDbTransaction transaction)
    {
        return IsCodeFree(cipher, code, panelId, codeField, userId, connection, transaction);
    }

    private static bool IsCodeFree(IUdPocketCipher cipher, string code, int panelId, int codeField, object userId, IDbConnection connection, IDbTransaction transaction)
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            command.CommandText = "SELECT COUNT(*) FROM USER_T WHERE CFGRECID = @CFGRECID AND (USRPIN = @PIN OR DURESSPIN = @PIN) AND (@USERRIF IS NULL OR USERRIF <> @USERRIF)";
            command.AddParameter("@CFGRECID", DbType.Int32).Value = panelId;
            IDbDataParameter pin = command.AddParameter("@PIN", DbType.Binary);
            command.AddParameter("@USERRIF", DbType.Int32).Value = userId == null || userId == DBNull.Value ? (object)DBNull.Value : Convert.ToInt32(userId);

            pin.Value = cipher.EncryptData(code);
            if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                return false;
            // Duress by the last digit: a code one away from another user's code would be that user's duress code.
            if (codeField == 1 && code.Length > 0)
            {
                pin.Value = cipher.EncryptData(ShiftLastDigit(code, true));
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    return false;
                pin.Value = cipher.EncryptData(ShiftLastDigit(code, false));
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Changes only the last digit, wrapping within 0 to 9 (012's SetKeyForDuress).
    /// </summary>
    private static string ShiftLastDigit(string code, bool increment)
    {
        char[] chars = code.ToCharArray();
        char lastChar = chars[chars.Length - 1];
        if (increment)
            chars[chars.Length - 1] = lastChar == '9' ? '0' : (char)(lastChar + 1);
        else
            chars[chars.Length - 1] = lastChar == '0' ? '9' : (char)(lastChar - 1);
        return new string(chars);
    }
}
