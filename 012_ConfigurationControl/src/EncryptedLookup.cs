/*
 * Checks whether a key, once encrypted with the supplied cipher, is free to use. It does this by
 * running scalar count queries against the database, where any positive count means the key is
 * taken. Instance methods share one command and a deduplicated set of ids, and IsInAddresses
 * rebuilds that command for every query, splitting the ids into batches. Static methods create
 * their own command for each query and can join a caller's transaction. For last-digit duress (or
 * type 1), the keys with the last digit raised and lowered by one are checked too, so a neighbour
 * in use also blocks the key.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using EvteTix.ConfigurationControl.Helpers;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;

internal sealed class EncryptedLookup : IDisposable
{
    readonly IUdPocketCipher cipher;
    /// <summary>
    /// Created once by the constructor and reused by every IsInAddresses call, which clears its
    /// parameters first; Dispose releases it.
    /// </summary>
    readonly IDbCommand command;
    /// <summary>
    /// Duplicates are dropped here, so each id is bound only once per IsInAddresses query.
    /// </summary>
    readonly HashSet<int> ids;

    internal EncryptedLookup(IUdPocketCipher cipher, DbTransactionScope connection, IEnumerable<int> ids)
    {
        this.cipher = cipher;
        command = connection.CreateCommand();
        this.ids = new HashSet<int>(ids);
    }

    internal EncryptedLookup(IUdPocketCipher cipher, IDbConnection connection, IEnumerable<int> ids)
    {
        this.cipher = cipher;
        command = connection.CreateCommand();
        this.ids = new HashSet<int>(ids);
    }

    /// <summary>
    /// Returns false at the first match, in this order: the valid=true query at keyAccess, then
    /// (for last-digit duress) the valid=false query for the lowered and raised keys at access 0,
    /// and finally the valid=false query at keyAccess.
    /// </summary>
    internal bool IsNumberAvailable(string key, Duress keyDuressValue, int keyAccess)
    {
        // A null key skips the database: it is available unless keyAccess is 1.
        if (key == null)
            return keyAccess != 1;

        byte[] iv = cipher.EncryptData(key);
        if (IsInAddresses(true, iv, keyAccess))
            return false;
        if (keyDuressValue == Duress.IncLastDigit)
        {
            if (IsInAddresses(false, cipher.EncryptData(SetKeyForDuress(key, false)), 0))
                return false;
            if (IsInAddresses(false, cipher.EncryptData(SetKeyForDuress(key, true)), 0))
                return false;
        }
        if (IsInAddresses(false, iv, keyAccess))
            return false;
        return true;
    }

    /// <summary>
    /// Does the same checks as IsNumberAvailable, but each encrypted variant is run against both
    /// the valid=false and valid=true queries, the neighbours again at access 0.
    /// </summary>
    internal bool IsNumberAvailableAnyOrder(string key, Duress keyDuressValue, int keyAccess)
    {
        if (key == null)
            return keyAccess != 1;

        byte[] iv = cipher.EncryptData(key);
        if (IsInAddresses(false, iv, keyAccess) || IsInAddresses(true, iv, keyAccess))
            return false;

        if (keyDuressValue == Duress.IncLastDigit)
        {
            // Passing false lowers the last digit (4567 gives 4566); the call with true below
            // raises it (4568).
            byte[] ivPlus = cipher.EncryptData(SetKeyForDuress(key, false));
            if (IsInAddresses(false, ivPlus, 0) || IsInAddresses(true, ivPlus, 0))
                return false;

            byte[] ivMinus = cipher.EncryptData(SetKeyForDuress(key, true));
            if (IsInAddresses(false, ivMinus, 0) || IsInAddresses(true, ivMinus, 0))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Reads the string two characters at a time from index 2, with the inner ++i consuming the
    /// second of each pair. Each pair is put through a looked-up format and parsed as base 16 into
    /// the next byte. Only 16 bytes are allocated, and bytes that no pair reaches stay zero.
    /// </summary>
    static byte[] GetKeyFromString(string key)
    {
        byte[] keyBytes = new byte[16];
        int j = 0;
        for (int i = 2; i < key.Length; i++)
        {
            string s = string.Format(StringLookup.Lookup(653580671), key[i], key[++i]);
            keyBytes[j] = Convert.ToByte(s, 16);
            j++;
        }
        return keyBytes;
    }

    /// <summary>
    /// Copies all but the last character and replaces the last digit with its neighbour, wrapping
    /// at the ends: with increment, 1239 becomes 1230; without it, 1230 becomes 1239 and 1235
    /// becomes 1234. The key must be non-empty, since its last character is read directly.
    /// </summary>
    static string SetKeyForDuress(string key, bool increment)
    {
        char[] chars = new char[key.Length];
        char lastChar = key[key.Length - 1];
        key.CopyTo(0, chars, 0, key.Length - 1);

        if (increment)
        {
            if (lastChar == '9')
                chars[chars.Length - 1] = '0';
            else
                chars[chars.Length - 1] = Convert.ToChar((byte)(lastChar + 1));
        }
        else 
        {
            if (lastChar == '0')
                chars[chars.Length - 1] = '9';
            else
                chars[chars.Length - 1] = Convert.ToChar((byte)(lastChar - 1));
        }
        return new string(chars);
    }

    /// <summary>
    /// Returns the scalar count for the given access, with the cipher's encryption of an empty
    /// string bound as the key parameter; the command is disposed once the query has run.
    /// </summary>
    internal static int CountEncryptedEntries(IUdPocketCipher cipher, int access, IDbConnection connection)
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            command.CommandText = StringLookup.Lookup(653527760);
            command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = access;
            command.AddParameter(StringLookup.Lookup(653535222), DbType.Binary, 32).Value = cipher.EncryptData(string.Empty);
            return Convert.ToInt32(command.ExecuteScalar());
        }
    }

    /// <summary>
    /// Runs up to four scalar queries on the caller's transaction and returns false at the first
    /// positive count. First the key goes through one query with access and address. For type 1,
    /// the lowered and then the raised key go through a query bound by access only. Last, the key
    /// goes through another query with access and address. True means every count was zero.
    /// </summary>
    internal static bool CanInsertEncryptedValue(IUdPocketCipher cipher, string key, int access, int type, object address, IDbConnection connection, IDbTransaction transaction)
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            command.CommandText = StringLookup.Lookup(653527368);
            command.AddParameter(StringLookup.Lookup(653535222), DbType.Binary, 32).Value = cipher.EncryptData(key);
            command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = access;
            command.AddParameter(StringLookup.Lookup(653534167), DbType.Int32).Value = address;
            if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                return false;
        }

        if (type == 1)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = StringLookup.Lookup(653527539);
                command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = access;
                // The parameter object is kept so that the second run only swaps its value.
                IDbDataParameter keyParam = command.AddParameter(StringLookup.Lookup(653535222), DbType.Binary, 32);
                keyParam.Value = cipher.EncryptData(SetKeyForDuress(key, false));
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    return false;
                keyParam.Value = cipher.EncryptData(SetKeyForDuress(key, true));
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    return false;
            }
        }

        using (IDbCommand command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            command.CommandText = StringLookup.Lookup(653527041);
            command.AddParameter(StringLookup.Lookup(653535222), DbType.Binary, 32).Value = cipher.EncryptData(key);
            command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = access;
            command.AddParameter(StringLookup.Lookup(653534167), DbType.Int32).Value = address;
            if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Uses the same two address queries as CanInsertEncryptedValue, in reversed order, plus a
    /// different neighbour query, for up to six queries. Any positive count returns false.
    /// </summary>
    internal static bool CanInsertEncryptedValueAnyOrder(IUdPocketCipher cipher, string key, int access, int type, object address, IDbConnection connection, IDbTransaction transaction)
    {
        using (IDbCommand command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            command.CommandText = StringLookup.Lookup(653527041);
            IDbDataParameter keyParam = command.AddParameter(StringLookup.Lookup(653535222), DbType.Binary, 32);
            keyParam.Value = cipher.EncryptData(key);
            command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = access;
            command.AddParameter(StringLookup.Lookup(653534167), DbType.Int32).Value = address;
            if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                return false;

            // The neighbours reuse this command, so here they are also matched with the access and
            // address parameters, unlike in the later neighbour query.
            if (type == 1)
            {
                keyParam.Value = cipher.EncryptData(SetKeyForDuress(key, true));
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    return false;
                keyParam.Value = cipher.EncryptData(SetKeyForDuress(key, false));
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    return false;
            }
        }

        using (IDbCommand command = connection.CreateCommand())
        {
            command.Transaction = transaction;
            command.CommandText = StringLookup.Lookup(653527368);
            command.AddParameter(StringLookup.Lookup(653535222), DbType.Binary, 32).Value = cipher.EncryptData(key);
            command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = access;
            command.AddParameter(StringLookup.Lookup(653534167), DbType.Int32).Value = address;
            if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                return false;
        }

        if (type == 1)
        {
            using (IDbCommand command = connection.CreateCommand())
            {
                command.Transaction = transaction;
                command.CommandText = StringLookup.Lookup(653527178);
                command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = access;
                IDbDataParameter keyParam = command.AddParameter(StringLookup.Lookup(653535222), DbType.Binary, 32);
                keyParam.Value = cipher.EncryptData(SetKeyForDuress(key, true));
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    return false;
                keyParam.Value = cipher.EncryptData(SetKeyForDuress(key, false));
                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Each entry must be a string, or the foreach cast throws; null entries are skipped. An entry
    /// is turned back into bytes, decrypted to the plain key and checked with
    /// CanInsertEncryptedValueAnyOrder, using a DBNull address and no transaction. The first entry
    /// that fails returns false; an empty or all-null list gives true.
    /// </summary>
    internal static bool CanInsertAllEncrypted(IUdPocketCipher cipher, ArrayList ivs, int access, int type, DbConnection connection)
    {
        foreach (string e in ivs)
        {
            if (e == null)
                continue;
            byte[] iv = GetKeyFromString(e);
            string s = cipher.DecryptData(iv);
            if (!CanInsertEncryptedValueAnyOrder(cipher, s, access, type, DBNull.Value, connection, null))
                return false;
        }
        return true;
    }

    /// <summary>
    /// Binds each id as its own Int32 parameter, named from a looked-up pattern and a running
    /// number starting at 2. It joins those names into the query text chosen by valid and binds iv
    /// and access after them. Returns true as soon as any batch counts above zero.
    /// </summary>
    bool IsInAddresses(bool valid, byte[] iv, int access)
    {
        command.Parameters.Clear();

        int parNum = 2;
        List<string> pars = new List<string>();
        foreach (int id in ids)
        {
            string param = string.Format(StringLookup.Lookup(653533959), parNum++);
            pars.Add(param);
            command.AddParameter(param, DbType.Int32).Value = id;

            // When the number reaches 1000, the 998 ids gathered so far are queried at once and
            // numbering restarts at 2. For example, 2500 ids give batches of 998 and 998, and the
            // remaining 504 go to the final query below.
            if (parNum >= 1000)
            {
                command.AddParameter(StringLookup.Lookup(653535222), DbType.Binary, 16).Value = iv;
                command.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = access;

                command.CommandText = string.Format
                (
                    valid ? StringLookup.Lookup(653528951) : StringLookup.Lookup(653527258),
                    string.Join(StringLookup.Lookup(653534089), pars)
                );

                if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    return true;

                command.Parameters.Clear();
                pars.Clear();
                parNum = 2;
            }
        }

        // A parNum of 2 means no ids are pending, either because the set is empty or because the
        // last id closed a full batch.
        if (parNum <= 2)
            return false;

        command.AddParameter(StringLookup.Lookup(653535222), DbType.Binary, 16).Value = iv;
        command.AddParameter(StringLookup.Lookup(653582478), DbType.Int32).Value = access;

        command.CommandText = string.Format
        (
            valid ? StringLookup.Lookup(653528951) : StringLookup.Lookup(653527258),
            string.Join(StringLookup.Lookup(653534089), pars)
        );

        return Convert.ToInt32(command.ExecuteScalar()) > 0;
    }

    /// <summary>
    /// Disposes only the shared command; the connection or scope passed to the constructor is not
    /// touched.
    /// </summary>
    void IDisposable.Dispose()
    {
        command.Dispose();
    }
}
