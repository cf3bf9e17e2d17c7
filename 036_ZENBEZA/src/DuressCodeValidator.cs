/*
 * Checks whether a code can be assigned without clashing with codes already stored for a set of
 * users, by comparing encrypted forms in the database. The instance path holds one command and the
 * user ids, and CodeExists splits the ids into batches of parameters before each query. The static
 * IsCodeUnique runs a single parameterised check on a given connection and transaction. In duress
 * mode both paths also reject a code when the version with its last digit shifted up or down by
 * one already exists. Disposing the instance disposes its command.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZENBEZA.ConfigurationControl.Helpers;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

internal sealed class DuressCodeValidator : IDisposable
{
    private readonly IUdPocketCipher _cipher;
    private readonly IDbCommand _command;
    private readonly HashSet<int> _userIds;

    internal DuressCodeValidator(IUdPocketCipher cipher, DbTransactionScope scope, IEnumerable<int> userIds)
    {
        _cipher = cipher;
        _command = scope.CreateCommand();
        _userIds = new HashSet<int>(userIds);
    }

    internal bool CanUseCode(string code, Duress duress, int codeType)
    {
        if (code == null)
        {
            // A missing code is acceptable for every code type except 1.
            return codeType != 1;
        }

        byte[] encryptedCode = _cipher.EncryptData(code);
        if (CodeExists(encryptedCode, codeType))
        {
            return false;
        }

        if (duress == Duress.IncLastDigit)
        {
            // The neighbouring codes are checked with type 0, not the caller's type. For "1234"
            // these are "1233" and "1235".
            byte[] lowerCode = _cipher.EncryptData(ShiftLastDigit(code, false));
            if (CodeExists(lowerCode, 0))
            {
                return false;
            }

            byte[] higherCode = _cipher.EncryptData(ShiftLastDigit(code, true));
            if (CodeExists(higherCode, 0))
            {
                return false;
            }
        }
        return true;
    }

    private static string ShiftLastDigit(string code, bool increment)
    {
        // Expects a non-empty code. All characters but the last are copied, and the last digit
        // wraps, so "4509" incremented becomes "4500" and "4300" decremented becomes "4309".
        char[] chars = new char[code.Length];
        char lastDigit = code[code.Length - 1];
        code.CopyTo(0, chars, 0, code.Length - 1);

        if (increment)
        {
            chars[chars.Length - 1] = lastDigit == '9' ? '0' : Convert.ToChar((byte)(lastDigit + 1));
        }
        else
        {
            chars[chars.Length - 1] = lastDigit == '0' ? '9' : Convert.ToChar((byte)(lastDigit - 1));
        }
        return new string(chars);
    }

    internal static int InsertEncryptedRecord(IUdPocketCipher cipher, int id, IDbConnection connection)
    {
        using (IDbCommand cmd = connection.CreateCommand())
        {
            cmd.CommandText = StringTable.GetString2(908855348);
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = id;
            cmd.AddParameter(StringTable.GetString2(908857881), DbType.Binary, 32).Value = cipher.EncryptData(string.Empty);
            // Stores an encrypted empty string for the id and returns the first column of the
            // first result row as an int.
            return Convert.ToInt32(cmd.ExecuteScalar());
        }
    }

    internal static bool IsCodeUnique(IUdPocketCipher cipher, string code, int id, int duressMode, object excludeValue, IDbConnection connection, IDbTransaction transaction)
    {
        using (IDbCommand cmd = connection.CreateCommand())
        {
            cmd.Transaction = transaction;
            cmd.CommandText = StringTable.GetString2(908855708);

            IDbDataParameter codeParameter = cmd.AddParameter(StringTable.GetString2(908857881), DbType.Binary, 32);
            codeParameter.Value = cipher.EncryptData(code);
            cmd.AddParameter(StringTable.GetString2(908904148), DbType.Int32).Value = id;
            // The same command is reused, and only the code parameter's value changes between the
            // up to three executions below. A count above zero means a clash.
            cmd.AddParameter(StringTable.GetString2(908859353), DbType.Int32).Value = excludeValue;

            if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
            {
                return false;
            }

            if (duressMode == 1)
            {
                codeParameter.Value = cipher.EncryptData(ShiftLastDigit(code, true));
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                {
                    return false;
                }

                codeParameter.Value = cipher.EncryptData(ShiftLastDigit(code, false));
                if (Convert.ToInt32(cmd.ExecuteScalar()) > 0)
                {
                    return false;
                }
            }
        }
        return true;
    }

    private bool CodeExists(byte[] encryptedCode, int codeType)
    {
        _command.Parameters.Clear();
        // Numbering starts at 2, and a batch is sent once the index reaches 1000, after 998 ids.
        // So 1500 ids give one query of 998 and one of 502, and an empty id set runs no query.
        int parameterIndex = 2;
        List<string> parameterNames = new List<string>();

        foreach (int userId in _userIds)
        {
            string parameterName = string.Format(StringTable.GetString2(908859017), parameterIndex++);
            parameterNames.Add(parameterName);
            _command.AddParameter(parameterName, DbType.Int32).Value = userId;

            if (parameterIndex >= 1000)
            {
                if (RunExistsQuery(encryptedCode, codeType, parameterNames))
                {
                    return true;
                }
                _command.Parameters.Clear();
                parameterNames.Clear();
                parameterIndex = 2;
            }
        }

        // Nothing is pending, either because there were no ids or because the last full batch was
        // already sent and found nothing.
        if (parameterIndex <= 2)
        {
            return false;
        }

        return RunExistsQuery(encryptedCode, codeType, parameterNames);
    }

    private bool RunExistsQuery(byte[] encryptedCode, int codeType, List<string> parameterNames)
    {
        // The code and type parameters are appended after the id parameters, and the command text
        // is rebuilt from this batch's parameter names.
        _command.AddParameter(StringTable.GetString2(908857881), DbType.Binary, 32).Value = encryptedCode;
        _command.AddParameter(StringTable.GetString2(908904167), DbType.Int32).Value = codeType;
        _command.CommandText = string.Format(StringTable.GetString2(908855571), string.Join(StringTable.GetString2(908858895), parameterNames));
        return Convert.ToInt32(_command.ExecuteScalar()) > 0;
    }

    void IDisposable.Dispose()
    {
        _command.Dispose();
    }
}
