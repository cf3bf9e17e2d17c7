/*
 * Turns rows from a database reader into per-user property bags keyed by a flag and a numeric
 * property key, and hands each bag to a callback along with the row's CAppID. LoadFromReader
 * resolves every column ordinal once. For each row it feeds only non-null columns into a fresh
 * CommonUserRecord, turns two integer columns into enum values and decrypts one binary column
 * through the supplied cipher. Rows whose mapped flag is nonzero also record CAppID to ResID in
 * the caller's dictionary. Consumers read values back through IUdCommonUserData.GetProperty.
 */
using System.Collections.Generic;
using System;
using System.Data;
using System.Linq;
using ZENBEZA.Utilities;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;

/// <summary>
/// The key pairs a flag with a property id, so (true, 1003) and (false, 1003) are separate entries.
/// LoadFromReader sets the flag to true only for the two enum-typed values.
/// </summary>
internal sealed class CommonUserRecord : Dictionary<KeyValuePair<bool, int>, object>, IUdCommonUserData
{
    public CommonUserRecord() { }

    internal static void LoadFromReader(IUdPocketCipher pocket, Action<int, IUdCommonUserData> itemsAppListReceived, IDbCommand dbCommand, IDictionary<int, int> appIDsByResIDTemp, TypeMaker typeMaker)
    {
        using (var r = dbCommand.ExecuteReader())
        {
            var iResID = r.GetOrdinal(@"ResID");
            var iCAppID = r.GetOrdinal(@"CAppID");
            int iCLogin = r.GetOrdinal(@"CLogin");
            int iCFirstName = r.GetOrdinal(@"CFirstName");
            int iCLanguage = r.GetOrdinal(@"CLanguage");
            int iCMidName = r.GetOrdinal(@"CMidName");
            int iCLastName = r.GetOrdinal(@"CLastName");
            int iCAddr1 = r.GetOrdinal(@"CAddr1");
            int iCAddr2 = r.GetOrdinal(@"CAddr2");
            int iCTitle = r.GetOrdinal(@"CTitle");
            int iCIssueCode = r.GetOrdinal(@"CIssueCode");
            int iUDField = r.GetOrdinal(@"UDField");
            int iIDName = r.GetOrdinal(@"IDName");
            int iCGender = r.GetOrdinal(@"CGender");
            int iCDuress = r.GetOrdinal(@"CDuress");
            int iCWinAcct = r.GetOrdinal(@"CWinAcct");
            int iCSerialDataOutput = r.GetOrdinal(@"CSerialDataOutput");
            int iBoolOption1 = r.GetOrdinal(StringTable.GetString2(908854332));
            int iAppMapped = r.GetOrdinal(StringTable.GetString2(908854740));
            int iBoolOption2 = r.GetOrdinal(StringTable.GetString2(908854775));
            int iBoolOption3 = r.GetOrdinal(StringTable.GetString2(908854669));
            var iIDSerOutputSettings = r.GetOrdinal(@"IDSerOutputSettings");
            // One 16-byte buffer is reused for every row's encrypted column.
            byte[] bRandom = new byte[16];
            // Property metadata indexed by identifier. Only entries 1001 and 1003 are looked up
            // below, and a missing entry throws KeyNotFoundException on the first row that has
            // that column set.
            var dicId = CommonUserProperty.List(0, typeMaker).ToDictionary(key => (int)key.Identifier);

            while (r.Read())
            {
                var collParentID = r.GetInt32(iResID);
                var collAppID = r.GetInt32(iCAppID);

                var coll = new CommonUserRecord();

                if (!r.IsDBNull(iCLogin))
                    coll.Feed(false, 1004, r.GetString(iCLogin));
                if (!r.IsDBNull(iCFirstName))
                    coll.Feed(false, 1005, r.GetString(iCFirstName));
                if (!r.IsDBNull(iCMidName))
                    coll.Feed(false, 1006, r.GetString(iCMidName));
                if (!r.IsDBNull(iCLastName))
                    coll.Feed(false, 1007, r.GetString(iCLastName));
                if (!r.IsDBNull(iCAddr1))
                    coll.Feed(false, 1008, r.GetString(iCAddr1));
                if (!r.IsDBNull(iCAddr2))
                    coll.Feed(false, 1009, r.GetString(iCAddr2));
                if (!r.IsDBNull(iCTitle))
                    coll.Feed(false, 1010, r.GetString(iCTitle));
                if (!r.IsDBNull(iCIssueCode))
                    coll.Feed(false, 1011, r.GetString(iCIssueCode));
                if (!r.IsDBNull(iUDField))
                    coll.Feed(false, 2003, r.GetString(iUDField));
                if (!r.IsDBNull(iIDName))
                    coll.Feed(false, 1012, r.GetString(iIDName));
                if (!r.IsDBNull(iBoolOption1))
                    coll.Feed(false, 2006, r.GetBoolean(iBoolOption1));
                if (!r.IsDBNull(iBoolOption2))
                    coll.Feed(false, 2005, r.GetBoolean(iBoolOption2));
                if (!r.IsDBNull(iBoolOption3))
                    coll.Feed(false, 2004, r.GetBoolean(iBoolOption3));
                if (!r.IsDBNull(iCSerialDataOutput))
                {
                    var iBitSerOutput = r.GetInt32(iCSerialDataOutput);
                    var enumType = dicId[1001].Type;
                    // Integers that are not defined members of the property's enum type are
                    // skipped rather than stored.
                    if (Enum.IsDefined(enumType, iBitSerOutput))
                    {
                        coll.Feed(true, 1001, Enum.ToObject(enumType, iBitSerOutput));
                    }
                }
                if (!r.IsDBNull(iIDSerOutputSettings))
                {
                    var iIDBitSerOutput = r.GetInt32(iIDSerOutputSettings);
                    var typIDSerOut = dicId[1003].Type;
                    if (Enum.IsDefined(typIDSerOut, iIDBitSerOutput))
                    {
                        coll.Feed(true, 1003, Enum.ToObject(typIDSerOut, iIDBitSerOutput));
                    }
                }

                var hasCLanguage = !r.IsDBNull(iCLanguage);
                var hasCGender = !r.IsDBNull(iCGender);
                if (hasCLanguage | hasCGender)
                {
                    var uLanguage = hasCLanguage ? r.GetString(iCLanguage) : null;
                    var uGender = hasCGender ? r.GetString(iCGender) : null;
                    // Language wins when it has visible text, then gender, then null. For example,
                    // a blank language and gender "F" store "F". Feed rejects only DBNull, so a
                    // null is stored when both are blank.
                    var cIdentity = !string.IsNullOrWhiteSpace(uLanguage) ? uLanguage : !string.IsNullOrWhiteSpace(uGender) ? uGender : null;
                    coll.Feed(false, 1003, cIdentity);
                }
                if (!r.IsDBNull(iCDuress))
                {
                    // Clearing first stops a value shorter than 16 bytes from keeping trailing
                    // bytes from the previous row. At most 16 bytes are read.
                    Array.Clear(bRandom, 0, bRandom.Length);
                    r.GetBytes(iCDuress, 0, bRandom, 0, bRandom.Length);
                    var userDecrypt = pocket.DecryptData(bRandom);
                    if (!string.IsNullOrWhiteSpace(userDecrypt))
                        coll.Feed(false, 2001, userDecrypt);
                }
                if (!r.IsDBNull(iCWinAcct))
                {
                    var windowsAccount = r.GetString(iCWinAcct);
                    if (!string.IsNullOrWhiteSpace(windowsAccount))
                        coll.Feed(false, 2002, windowsAccount);
                }
                // The callback runs once per row, after all of that row's values are set and
                // before the mapping is recorded.
                itemsAppListReceived(collAppID, coll);

                // This uses Add rather than the indexer, so with a standard Dictionary a CAppID
                // seen twice with a nonzero flag throws.
                if (!r.IsDBNull(iAppMapped) && r.GetInt32(iAppMapped) != 0)
                    appIDsByResIDTemp.Add(collAppID, collParentID);
            }
        }
    }

    private void Feed(bool isDev, int key, object value)
    {
        if (value == DBNull.Value) return;
        // Add throws ArgumentException if the same flag and key pair is fed twice into one record.
        // A null value is accepted and stored.
        Add(new KeyValuePair<bool, int>(isDev, key), value);
    }

    object IUdCommonUserData.GetProperty(bool isDev, int resKey)
    {
        object value;
        // A missing key and a stored null both come back as null.
        return TryGetValue(new KeyValuePair<bool, int>(isDev, resKey), out value) ? value : null;
    }
}
