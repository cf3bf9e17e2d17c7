/*
 * Saves a common user as a mutual-configuration user record for one object and property pair,
 * within a caller-supplied database transaction. If a t_property row for that pair already exists,
 * its id is returned and nothing is written. Otherwise the user's full code text is checked
 * against the panel's duress setting, and any card data is checked for uniqueness; either failure
 * throws. Both rows are then inserted in one batch and the generated identity is returned.
 * TryGetRecordId is static, so callers can check for an existing record without building a saver.
 */
using System;
using System.Data;
using UdPluginApi.Utilities;
using ZalvaRel.Extensions;
using Newtonsoft.Json;
using System.Linq;
using ZENBEZA.Utilities;
using UdPluginApi.Utilities.CommonUsers;

/// <summary>
/// Holds the cipher, the object and property ids and the user data passed to its constructor;
/// SaveRecord reads them and never changes them.
/// </summary>
internal sealed class PocketUserSaver
{
    private readonly IUdPocketCipher cipher;
    private readonly int objectId;
    private readonly int propertyId;
    private readonly IUdCommonUserData userData;

    internal PocketUserSaver(IUdPocketCipher cipher, int objectId, int propertyId, IUdCommonUserData userData)
    {
        this.cipher = cipher;
        this.objectId = objectId;
        this.propertyId = propertyId;
        this.userData = userData;
    }

    /// <summary>
    /// Returns the x_id of the first matching t_property row; when no row matches, id is set to 0
    /// and false is returned. Any further matches are ignored.
    /// </summary>
    internal static bool TryGetRecordId(DbTransactionScope transaction, int objectId, int propertyId, out Int32 id)
    {
        using (IDbCommand command = transaction.CreateCommand())
        {
            command.CommandText = "SELECT x_id FROM t_property where c_object_id = @object_id and c_property_id = @property_id";
            command.AddParameter("@object_id", DbType.Int32).Value = objectId;
            command.AddParameter("@property_id", DbType.Int32).Value = propertyId;

            using (IDataReader dataReader = command.ExecuteReader())
            {
                if (!dataReader.Read())
                {
                    id = 0;
                    return false;
                }
                int orinal = dataReader.GetOrdinal("x_id");                    
                id = dataReader.GetInt32(orinal);
                return true;
            }
        }
    }

    /// <summary>
    /// Repeated calls for the same object and property return the same id, because the existence
    /// check runs before any validation or insert.
    /// </summary>
    internal int SaveRecord(DbTransactionScope transaction)
    {
        int id;
        if (TryGetRecordId(transaction, objectId, propertyId, out id))
        {
            return id;
        }

        var panelLoader = new PanelLoader(transaction, objectId);
        var fullText = CommonUserDataExtensions.GetFullText(userData);
        var cardData = CommonUserDataExtensions.GetFormattedCardData(userData);
        // Enumerable.Range(objectId, 1) gives a one-element sequence, so both validators look at
        // this single object only; for objectId 42 the sequence is just {42}.
        using (var codeValidator = new DuressCodeValidator(cipher, transaction, Enumerable.Range(objectId, 1)))
        {
            // Runs before anything is written, so a rejected code leaves the transaction without
            // new rows from this call.
            if (!codeValidator.CanUseCode(fullText, panelLoader.GetDuress(), propertyId))
            {
                throw new Exception("Selected mutual auth user is not permitted for Certificate type." +
                    "  Please go to File | User Management, select or modify the desired User," +
                    " set Credential Type to Certificate, select desired Certificate, and then click OK");
            }
        }

        // The uniqueness check runs only when formatted card data exists; empty or null card data
        // skips it.
        if (!string.IsNullOrEmpty(cardData))
        {
            using (var existenceChecker = new IdExistenceChecker(transaction, Enumerable.Range(objectId, 1)))
            {
                if (existenceChecker.ExistsInSet(cardData, propertyId))
                {
                    throw new Exception("Error: Mutual Config Password is not unique. Please use a different password");
                }
            }
        }

        using (IDbCommand command = transaction.CreateCommand())
        {
            command.Parameters.Clear();
            // Both inserts go in one command, so the t_property row is created only when the
            // mutual-config insert succeeds in the same batch.
            command.CommandText = @"INSERT INTO [dbo].[t_mutualconfiguser](                    
                    [c_cred_user_name],
                    [c_cred_policy],
                    [c_cert_common_name],
                    [c_cert_org_name],
                    [c_cert_org],
                    [c_can_set_rpm],
                    [c_can_set_board],
                    [c_can_set_net],
                    [c_can_set_ssl],
                    [c_max_connects],
                    [c_salted_hash],
                    [c_cert_category]
                 ) VALUES (
                    @cred_user_name,
                    @cred_policy,
                    @cert_common_name,
                    @cert_org_name,
                    @cert_org,
                    @can_set_rpm,
                    @can_set_board,
                    @can_set_net,
                    @can_set_ssl,
                    @max_connects,
                    @salted_hash,
                    @cert_category
                );
                INSERT INTO [t_property] ([c_object_id], [c_property_id]) VALUES (@object_id, @property_id)";

            command.AddParameter("@object_id", DbType.Int32).Value = objectId;
            command.AddParameter("@property_id", DbType.Int32).Value = propertyId;
            // Each text value falls back to DBNull when the extension returns null. String sizes
            // such as 32, 16 and 20 set the declared parameter length.
            command.AddParameter("@cred_user_name", DbType.String, 32).Value = CommonUserDataExtensions.GetNameText(userData) ?? (object)DBNull.Value;
            command.AddParameter("@cred_policy", DbType.String, 32).Value = CommonUserDataExtensions.GetSurnameText(userData) ?? (object)DBNull.Value;
            command.AddParameter("@cert_common_name", DbType.String, 32).Value = CommonUserDataExtensions.GetFirstNameText(userData) ?? (object)DBNull.Value;
            command.AddParameter("@cert_org_name", DbType.String, 32).Value = CommonUserDataExtensions.GetMiddleNameText(userData) ?? (object)DBNull.Value;
            command.AddParameter("@cert_org", DbType.String, 32).Value = CommonUserDataExtensions.GetEmailText(userData) ?? (object)DBNull.Value;
            command.AddParameter("@can_set_rpm", DbType.String, 32).Value = CommonUserDataExtensions.GetPhoneText(userData) ?? (object)DBNull.Value;
            command.AddParameter("@can_set_board", DbType.String, 32).Value = CommonUserDataExtensions.GetAddressText(userData) ?? (object)DBNull.Value;
            command.AddParameter("@can_set_net", DbType.String, 32).Value = CommonUserDataExtensions.GetCityText(userData) ?? (object)DBNull.Value;
            command.AddParameter("@can_set_ssl", DbType.String, 16).Value = CommonUserDataExtensions.GetPostalCodeText(userData) ?? (object)DBNull.Value;
            command.AddParameter("@max_connects", DbType.String, 20).Value = CommonUserDataExtensions.GetCardNumberText(userData) ?? (object)DBNull.Value;
            command.AddParameter("@salted_hash", DbType.String, 16).Value = CommonUserDataExtensions.GetCodeText(userData) ?? (object)DBNull.Value;
            command.AddParameter("@cert_category", DbType.String, 16).Value = CommonUserDataExtensions.GetShortFirstNameText(userData) ?? (object)DBNull.Value;                
            // The full text is encrypted only when present; a null full text is stored as DBNull.
            command.AddParameter("@cert_id", DbType.Binary, 16).Value = fullText != null ? (object)cipher.EncryptData(fullText) : (object)DBNull.Value;                
            command.AddParameter("@cred_type", DbType.String, 59).Value = cardData ?? (object)DBNull.Value;

            // Casting a nullable value to object gives null when it has no value, which lets ??
            // replace it with DBNull; a PIN of 1234 is boxed as 1234.
            command.AddParameter("@cert_valid_for_days", DbType.Int32).Value = (object)CommonUserDataExtensions.GetPinNumber(userData) ?? DBNull.Value;
            command.AddParameter("@include_L1", DbType.Boolean).Value = (object)CommonUserDataExtensions.IsActiveFlag(userData) ?? DBNull.Value;
            command.AddParameter("@include_L2", DbType.Boolean).Value = (object)CommonUserDataExtensions.IsLockedFlag(userData) ?? DBNull.Value;
            command.AddParameter("@include_L3", DbType.Boolean).Value = (object)CommonUserDataExtensions.IsAdminFlag(userData) ?? DBNull.Value;
            command.AddParameter("@min_kh_len", DbType.Int32).Value = (object)CommonUserDataExtensions.GetBadgeNumber(userData) ?? DBNull.Value;

            // The credentials object can be null, so the ?. operator sends DBNull for login, salt
            // and hash together.
            RemoteCredentials privilige = CommonUserDataExtensions.GetRemoteCredentials(userData);
            command.AddParameter("@login", DbType.String, 32).Value = privilige?.Login ?? (object)DBNull.Value;
            command.AddParameter("@salt", DbType.Binary, 16).Value = privilige?.Salt ?? (object)DBNull.Value;
            command.AddParameter("@hash", DbType.Binary, 32).Value = privilige?.Hash ?? (object)DBNull.Value;                
            
            command.ExecuteNonQuery();
            // The parameters are cleared so the identity query runs with an empty parameter
            // collection on the same command and transaction.
            command.Parameters.Clear();
            // Reads back the identity generated on this connection, inside the same transaction,
            // by the object and property row, as the new record id.
            command.CommandText = "SELECT @@IDENTITY";
            return Convert.ToInt32(command.ExecuteScalar());
        }
    }
}
