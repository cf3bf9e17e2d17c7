/*
 * Reads user property rows from a database command into per-user property dictionaries and hands
 * each to a callback. LoadUsers resolves every column ordinal once, then for each row creates a
 * CommonUserData and copies its non-null columns under numeric ids. It decrypts the two encrypted
 * byte columns with the cipher and calls fillCallback. Rows whose user_type_l column is non-zero
 * are also recorded in linkedUserInfos. GetProperty reads a value back by the same flag and id
 * pair, returning null when it is absent.
 */
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;
using EvteTix.Utilities;

/// <summary>
/// Each key pairs a flag with a property id. The flag is true only for the two enum values and the
/// card number, so one id can hold two entries, as 1003 does for user type and phone.
/// </summary>
internal sealed class CommonUserData : Dictionary<KeyValuePair<bool, int>, object>, IUdCommonUserData
{
    /// <summary>
    /// Each row read produces one callback. linkedUserInfos is filled in place, keyed by userId.
    /// </summary>
    internal static void LoadUsers(
        IUdPocketCipher cipher,
        TypeMaker typeMaker,
        Action<int, IUdCommonUserData> fillCallback,
        IDbCommand commandGetProperties,
        IDictionary<int, int> linkedUserInfos)
    {
        var userId = 0;
        int obj_struct_id;
        int scenario_id;
        int company_phone;
        int fn;
        int email;
        int address;
        int state;
        int country;
        int zip_code;
        int obj_desc;
        int company;
        int phone;
        int extended_card_number;
        int card_data;
        int qualification_code;
        int card_number;
        int crew_number;
        int user_type_l;
        int visitor_want_visit;
        int user_has_access;
        int user_type;
        using (var reader = commandGetProperties.ExecuteReader())
        {
            // Ordinals are resolved once, before any row is read; GetOrdinal throws if the result
            // set lacks any of these columns.
            var ocUserId = reader.GetOrdinal(StringLookup.Lookup(653535070));
            var ocObjId = reader.GetOrdinal(StringLookup.Lookup(653572441));
            obj_struct_id = reader.GetOrdinal(StringLookup.Lookup(653540659));
            scenario_id = reader.GetOrdinal(StringLookup.Lookup(653540638));
            company_phone = reader.GetOrdinal(StringLookup.Lookup(653540708));
            fn = reader.GetOrdinal(StringLookup.Lookup(653540720));
            email = reader.GetOrdinal(StringLookup.Lookup(653540674));
            address = reader.GetOrdinal(StringLookup.Lookup(653540690));
            state = reader.GetOrdinal(StringLookup.Lookup(653540797));
            country = reader.GetOrdinal(StringLookup.Lookup(653540746));
            zip_code = reader.GetOrdinal(StringLookup.Lookup(653540763));
            obj_desc = reader.GetOrdinal(StringLookup.Lookup(653540836));
            company = reader.GetOrdinal(StringLookup.Lookup(653540854));
            phone = reader.GetOrdinal(StringLookup.Lookup(653540805));
            extended_card_number = reader.GetOrdinal(StringLookup.Lookup(653562443));
            card_data = reader.GetOrdinal(StringLookup.Lookup(653562560));
            qualification_code = reader.GetOrdinal(StringLookup.Lookup(653563151));
            card_number = reader.GetOrdinal(StringLookup.Lookup(653562615));
            crew_number = reader.GetOrdinal(StringLookup.Lookup(653540821));
            user_type_l = reader.GetOrdinal(StringLookup.Lookup(653540413));
            visitor_want_visit = reader.GetOrdinal(StringLookup.Lookup(653540354));
            user_has_access = reader.GetOrdinal(StringLookup.Lookup(653540452));
            user_type = reader.GetOrdinal(StringLookup.Lookup(653540466));

            // One 16-byte buffer is reused for both encrypted columns across all rows.
            var hash = new byte[16];

            // These property descriptions supply the enum types for ids 1001 and 1003.
            // ToDictionary throws if two descriptions share an identifier, and the indexers below
            // throw if either id is missing.
            var propsMap = CommonUserProperty.List(typeMaker, 0).ToDictionary(p => p.Identifier);

            while (reader.Read())
            {
                // userId comes from the ocObjId column and objId from the ocUserId column. userId
                // keys both the callback and linkedUserInfos, with objId as the linked value.
                userId = reader.GetInt32(ocObjId);
                var objId = reader.GetInt32(ocUserId);

                var data = new CommonUserData();

                // A column is stored only when it is non-null, so GetProperty returns null for a
                // missing column rather than DBNull.
                if (!reader.IsDBNull(obj_struct_id))
                    data.SetProperty(false, 1004, reader.GetString(obj_struct_id));
                if (!reader.IsDBNull(scenario_id))
                    data.SetProperty(false, 1005, reader.GetString(scenario_id));
                if (!reader.IsDBNull(fn))
                    data.SetProperty(false, 1006, reader.GetString(fn));
                if (!reader.IsDBNull(email))
                    data.SetProperty(false, 1007, reader.GetString(email));
                if (!reader.IsDBNull(address))
                    data.SetProperty(false, 1008, reader.GetString(address));
                if (!reader.IsDBNull(state))
                    data.SetProperty(false, 1009, reader.GetString(state));
                if (!reader.IsDBNull(country))
                    data.SetProperty(false, 1010, reader.GetString(country));
                if (!reader.IsDBNull(zip_code))
                    data.SetProperty(false, 1011, reader.GetString(zip_code));
                if (!reader.IsDBNull(obj_desc))
                    data.SetProperty(false, 2003, reader.GetString(obj_desc));
                if (!reader.IsDBNull(company))
                    data.SetProperty(false, 1012, reader.GetString(company));
                if (!reader.IsDBNull(crew_number))
                    data.SetProperty(false, 2006, reader.GetBoolean(crew_number));
                if (!reader.IsDBNull(visitor_want_visit))
                    data.SetProperty(false, 2005, reader.GetBoolean(visitor_want_visit));
                if (!reader.IsDBNull(user_has_access))
                    data.SetProperty(false, 2004, reader.GetBoolean(user_has_access));

                if (!reader.IsDBNull(qualification_code))
                {
                    // An integer that is not defined in the property's enum type is dropped rather
                    // than stored; for example, 99 leaves 1001 unset unless that enum defines 99.
                    var value = reader.GetInt32(qualification_code);
                    var type = propsMap[1001].Type;
                    if (Enum.IsDefined(type, value))
                        data.SetProperty(true, 1001, Enum.ToObject(type, value));
                }

                if (!reader.IsDBNull(user_type))
                {
                    var value = reader.GetInt32(user_type);
                    var type = propsMap[1003].Type;
                    if (Enum.IsDefined(type, value))
                        data.SetProperty(true, 1003, Enum.ToObject(type, value));
                }

                // Company phone wins unless it is null or whitespace, then work phone is used. If
                // both are present but blank, the (false, 1003) entry is still added with a null
                // value; if both are DBNull, nothing is added.
                var hasCompanyPhone = !reader.IsDBNull(company_phone);
                var hasWorkPhone = !reader.IsDBNull(phone);
                if (hasCompanyPhone || hasWorkPhone)
                {
                    var companyPhone = hasCompanyPhone ? reader.GetString(company_phone) : null;
                    var workPhone = hasWorkPhone ? reader.GetString(phone) : null;
                    var phoneValue = !string.IsNullOrWhiteSpace(companyPhone)
                        ? companyPhone
                        : !string.IsNullOrWhiteSpace(workPhone)
                            ? workPhone
                            : null;

                    data.SetProperty(false, 1003, phoneValue);
                }

                if (!reader.IsDBNull(extended_card_number))
                {
                    // GetBytes copies at most 16 bytes, so the buffer is cleared first: a shorter
                    // value would otherwise keep bytes from the previous column or row.
                    Array.Clear(hash, 0, hash.Length);
                    // A value longer than 16 bytes contributes only its first 16 bytes to
                    // decryption.
                    reader.GetBytes(extended_card_number, 0, hash, 0, hash.Length);
                    var extendedCardNumberValue = cipher.DecryptData(hash);
                    
                    // Blank decrypted text stores nothing, so GetProperty(false, 2001) returns
                    // null.
                    if (!string.IsNullOrWhiteSpace(extendedCardNumberValue))
                        data.SetProperty(false, 2001, extendedCardNumberValue);
                }

                if (!reader.IsDBNull(card_data))
                {
                    var cardDataValue = reader.GetString(card_data);
                    
                    if (!string.IsNullOrWhiteSpace(cardDataValue))
                        data.SetProperty(false, 2002, cardDataValue);
                }

                if (!reader.IsDBNull(card_number))
                {
                    Array.Clear(hash, 0, hash.Length);
                    reader.GetBytes(card_number, 0, hash, 0, hash.Length);
                    var cardNumberValue = cipher.DecryptData(hash);
                    if (!string.IsNullOrWhiteSpace(cardNumberValue))
                        data.SetProperty(true, 1000, cardNumberValue);
                }

                // The callback receives the completed row data before the linked-user check runs
                // for that row.
                fillCallback(userId, data);

                // Add, unlike the indexer, throws if the same userId is linked twice.
                if (!reader.IsDBNull(user_type_l) && reader.GetInt32(user_type_l) != 0)
                    linkedUserInfos.Add(userId, objId);
            }
        }
    }

    private void SetProperty(bool convert, int id, object value)
    {
        // Only DBNull is filtered and null is stored as-is. Because Add is used, setting the same
        // flag and id twice on one instance throws; LoadUsers sets each pair at most once per row.
        if (value != DBNull.Value)
            Add(new KeyValuePair<bool, int>(convert, id), value);
    }

    #region IUdCommonUserData Members

    object IUdCommonUserData.GetProperty(bool convert, int columnId)
    {
        object value;
        // A miss returns null, so callers cannot tell an absent property from one stored as null.
        return TryGetValue(new KeyValuePair<bool, int>(convert, columnId), out value) ? value : null;
    }

    #endregion
}
