/*
 * Checks codes for a panel against codes already stored in encrypted form. IsCodeLongEnough looks
 * up the panel's minimum code length on its own command. IsCodeAvailable encrypts a code with the
 * supplied cipher, hex-encodes it and queries for a match. AreCodesAvailable reverses that
 * encoding for stored hex strings, decrypts them and reruns the same check on each.
 */
using System.Data;
using System.Collections;
using UdPluginApi.Utilities;

internal sealed class PocketCodeValidator
{
    public PocketCodeValidator()
    {
    }

    public static bool IsCodeLongEnough(int panelId, string code, System.Data.IDbCommand dbCommand, out int minimumLength)
    {
        int requiredLength;
        // A separate command on the same connection leaves the caller's command text and
        // parameters untouched and is disposed when the block ends.
        using(System.Data.IDbCommand command = dbCommand.Connection.CreateCommand())
        {
            command.CommandText = StringTable.ni(-593013220);
            ZalvaRel.Extensions.IDbCommandExtensions.AddParameter(command, StringTable.ni(-593017748), System.Data.DbType.Int32).Value = panelId;
            object result = command.ExecuteScalar();
            try
            {
                // Null or DBNull counts as 0 and gives the default length. Example: a result of 3
                // requires 6 characters, so code 12345 returns false with minimumLength 6. Only
                // the conversion is guarded; an ExecuteScalar failure propagates.
                switch(result == null || result == System.DBNull.Value ? 0 : System.Convert.ToInt32(result))
                {
                    case 2:
                        requiredLength = 5;
                        break;
                    case 3:
                        requiredLength = 6;
                        break;
                    default:
                        requiredLength = 4;
                        break;
                }
            }

            catch(System.Exception)
            {
                requiredLength = 4;
            }
        }

        minimumLength = requiredLength;
        return code.Length >= requiredLength;
    }

    private static string ToHexString(byte[] data)
    {
        // The builder starts with a string-table prefix and then receives each byte through a
        // string-table format.
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringTable.ni(-593013174));
        foreach(byte value in data)
        {
            builder.Append(string.Format(StringTable.ni(-593013181), value));
        }

        return builder.ToString();
    }

    private static byte[] FromHexString(string hex)
    {
        byte[] data = new byte[16];
        int position = 0;
        // Starts at index 2, skipping the first two characters, and reads two characters per byte
        // into a fixed 16-byte buffer. Shorter input leaves trailing zero bytes; more than 16
        // pairs, or an odd count of characters after the skip, throws IndexOutOfRangeException.
        for(int index = 2; index < hex.Length; index += 2)
        {
            string pair = string.Format(StringTable.ni(-593012816), hex[index], hex[index + 1]);
            data[position] = System.Convert.ToByte(pair, 16);
            position++;
        }

        return data;
    }

    private static string EncryptAdjacentCode(UdPluginApi.Utilities.IUdPocketCipher cipher, string code, bool increment)
    {
        char[] chars;
        string result = string.Empty;
        chars = new char[code.Length];
        // Only the last character changes, with no carry, wrapping within the digits: incrementing
        // turns 1239 into 1230 and decrementing turns 1230 into 1239. The code must be non-empty.
        char lastChar = code[code.Length - 1];
        code.CopyTo(0, chars, 0, code.Length - 1);
        if(increment)
        {
            if(lastChar == '9')
            {
                chars[chars.Length - 1] = '0';
            }
            else
            {
                // A last character other than a digit moves to its neighbouring code point.
                chars[chars.Length - 1] = System.Convert.ToChar((byte)(lastChar + 1));
            }
        }
        else if(lastChar == '0')
        {
            chars[chars.Length - 1] = '9';
        }
        else
        {
            chars[chars.Length - 1] = System.Convert.ToChar((byte)(lastChar - 1));
        }

        result = new string(chars);
        result = ToHexString(cipher.EncryptData(result));
        return result;
    }

    internal static int GetScalarInt(System.Data.IDbConnection connection, int panelId)
    {
        using(System.Data.IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = StringTable.ni(-593012819);
            ZalvaRel.Extensions.IDbCommandExtensions.AddParameter(command, StringTable.ni(-593017748), System.Data.DbType.Int32).Value = panelId;
            // Convert.ToInt32 turns a null result into 0 but throws InvalidCastException on
            // DBNull.
            return System.Convert.ToInt32(command.ExecuteScalar());
        }
    }

    public static bool IsCodeAvailable(UdPluginApi.Utilities.IUdPocketCipher cipher, string code, int panelId, int checkMode, System.Data.IDbCommand command)
    {
        string encryptedCode = ToHexString(cipher.EncryptData(code));
        // The hex text and the panel id are formatted straight into the query text; any returned
        // row means the code is already in use.
        string query = string.Format(StringTable.ni(-593012756), encryptedCode, panelId);
        if(ZalvaRel.Configuration.DBMgr.GetSingleValuesArray(command, query).Count > 0)
        {
            return false;
        }

        // Mode 0 also rejects a code when either last-digit neighbour is stored: for 1234 it
        // checks 1235 and 1233 as well. Other modes test only the exact code.
        if(checkMode == 0)
        {
            encryptedCode = EncryptAdjacentCode(cipher, code, true);
            query = string.Format(StringTable.ni(-593012756), encryptedCode, panelId);
            if(ZalvaRel.Configuration.DBMgr.GetSingleValuesArray(command, query).Count > 0)
            {
                return false;
            }

            encryptedCode = EncryptAdjacentCode(cipher, code, false);
            query = string.Format(StringTable.ni(-593012756), encryptedCode, panelId);
            if(ZalvaRel.Configuration.DBMgr.GetSingleValuesArray(command, query).Count > 0)
            {
                return false;
            }
        }

        return true;
    }

    public static bool AreCodesAvailable(UdPluginApi.Utilities.IUdPocketCipher cipher, System.Collections.ArrayList encryptedCodes, int panelId, int checkMode, System.Data.IDbCommand command)
    {
        // Entries must be strings or null. Null entries are skipped, the first unavailable code
        // ends the loop with false, and an empty list returns true.
        foreach(string encryptedCode in encryptedCodes)
        {
            if(encryptedCode != null)
            {
                byte[] data = FromHexString(encryptedCode);
                string code = cipher.DecryptData(data);
                if(!IsCodeAvailable(cipher, code, panelId, checkMode, command))
                {
                    return false;
                }
            }
        }

        return true;
    }
}
