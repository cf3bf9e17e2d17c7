/*
 * Saves one user record into och_ldap for a subscriber and object type index, inside the caller's
 * transaction scope. Save first looks for an existing row with TryGetExistingId and returns that
 * id without writing. Otherwise it checks pinCode and secondPinCode against EncryptedLookup and
 * the card-data address against IdLookup, throwing on a clash, and only then runs REPLACE INTO and
 * returns the new row id. Field values come from the user data through CommonUserDataExtensions,
 * and both codes are stored encrypted by the same cipher the uniqueness check uses.
 */
using System;
using System.Data;
using System.Linq;

using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;

internal sealed class UserRecordWriter
{
    /// <summary>
    /// These are set once in the constructor and read by Save; the cipher both backs the uniqueness
    /// lookup and encrypts the two stored codes.
    /// </summary>
    readonly IUdPocketCipher cipher;
    readonly int subscriberId;
    readonly int objTypeIdx;
    readonly IUdCommonUserData userData;
    internal UserRecordWriter(IUdPocketCipher cipher, int subscriberId, int objTypeIdx, IUdCommonUserData userData)
    {
        this.cipher = cipher;
        this.subscriberId = subscriberId;
        this.objTypeIdx = objTypeIdx;
        this.userData = userData;
    }

    /// <summary>
    /// Reads only the first matching row; with no row, id is 0 and the result is false. The query
    /// has no ORDER BY, so if several rows match, the query does not fix which id comes back.
    /// </summary>
    internal static bool TryGetExistingId(DbTransactionScope scope, int subscriberId, int objTypeIdx, out int id)
    {
        using (IDbCommand cmd = scope.CreateCommand())
        {
            cmd.CommandText = @"
SELECT id
FROM och_ldap
WHERE subscriber_id=:subscriber_id AND obj_type_idx=:obj_type_index";
            cmd.AddParameter(@"subscriber_id", DbType.Int32).Value = subscriberId;
            cmd.AddParameter(@"obj_type_index", DbType.Int32).Value = objTypeIdx;
            using (IDataReader odr = cmd.ExecuteReader())
            {
                if (!odr.Read())
                {
                    id = 0;
                    return false;
                }
                int nIdOrd = odr.GetOrdinal(@"id");
                id = odr.GetInt32(nIdOrd);
                return true;
            }
        }
    }

    /// <summary>
    /// An existing row for the pair is returned as it is, and userData is not written to it. Every
    /// check throws before the write, so a rejected record leaves och_ldap unchanged.
    /// </summary>
    internal int Save(DbTransactionScope scope)
    {
        int existingId;
        if (TryGetExistingId(scope, this.subscriberId, this.objTypeIdx, out existingId))
        {
            return existingId;
        }
        // The panel is read only for its duress value, which both code checks take.
        PanelConfiguration panel = new PanelConfiguration(scope, this.subscriberId);
        string pinCode = CommonUserDataExtensions.GetText2001(this.userData);
        string secondPinCode = CommonUserDataExtensions.GetTrimmedText1000(this.userData);
        // ldapSrvAddr is read from card data, checked for clashes below and stored in the online
        // column.
        string ldapSrvAddr = CommonUserDataExtensions.GetCardData2002(this.userData);

        // Enumerable.Range(subscriberId, 1) yields a one-item sequence, so 42 gives {42} and the
        // lookup covers just this subscriber.
        using (EncryptedLookup cpiTrigger = new EncryptedLookup(this.cipher, scope, Enumerable.Range(this.subscriberId, 1)))
        {
            // pinCode is checked order-independently and secondPinCode order-sensitively; both failures throw the
            // same message.
            if (!cpiTrigger.IsNumberAvailableAnyOrder(pinCode, panel.GetDuress(), this.objTypeIdx))
            {
                throw new Exception("Subscriber FirstName should be unique.");
            }
            if (!cpiTrigger.IsNumberAvailable(secondPinCode, panel.GetDuress(), this.objTypeIdx))
            {
                throw new Exception("Subscriber FirstName should be unique.");
            }
        }

        // A null or empty address skips the clash check; an empty string is still written to
        // online as an empty string, since only null becomes DBNull.
        if (!string.IsNullOrEmpty(ldapSrvAddr))
        {
            using (IdLookup cpiTrig = new IdLookup(scope, Enumerable.Range(this.subscriberId, 1)))
            {
                if (cpiTrig.ExistsInSet(ldapSrvAddr, this.objTypeIdx))
                {
                    throw new Exception("Vmail subscriber with same service address already exists.");
                }
            }
        }

        // The try/finally disposes the command even when a query or a parameter getter throws.
        IDbCommand cmd = scope.CreateCommand();
        try
        {
            cmd.Parameters.Clear();
            cmd.CommandText = @"
REPLACE INTO och_ldap(
    subscriber_id, obj_type_idx, display_name, first_name,
    last_name, acd_class_code, trunk_group, user_class,
    par_dial_string, lcr_group, e911_id, sa,
    ldap_srv_address, ldap_srv_tcp_port, ldap_bind_dn, ldap_bind_pswrd,
    online, sip_login, authentication, is_encrypted_wip_pwd)
VALUES(
    :subscriber_id, :obj_type_index, :display_name, :first_name,
    :last_name, :acd_class_code, :trunk_group, :user_class,
    :par_dial_string, :lcr_group, :e911_id, :sa,
    :ldap_srv_address, :ldap_srv_tcp_port, :ldap_bind_dn, :ldap_bind_pswrd,
    :online, :sip_login, :authentication, :is_encrypted_wip_pwd);";
            cmd.AddParameter(@"subscriber_id", DbType.Int32).Value = this.subscriberId;
            cmd.AddParameter(@"obj_type_index", DbType.Int32).Value = this.objTypeIdx;
            // Each text getter that returns null is stored as DBNull through the object cast and
            // ??; the number after DbType is the declared parameter size.
            cmd.AddParameter(@"acd_class_code", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetText1004(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"trunk_group", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetText1005(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"user_class", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetText1003(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"par_dial_string", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetText1006(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"lcr_group", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetText1007(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"e911_id", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetText1008(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"display_name", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetText1009(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"first_name", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetText1002(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"last_name", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetText1010(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"sa", DbType.String, 16).Value = (object)CommonUserDataExtensions.GetShortText1011(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"ldap_srv_address", DbType.String, 20).Value = (object)CommonUserDataExtensions.GetShortText2003(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"ldap_srv_tcp_port", DbType.String, 16).Value = (object)CommonUserDataExtensions.GetShortText1012(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"ldap_bind_dn", DbType.String, 16).Value = (object)CommonUserDataExtensions.GetShortText1003(this.userData) ?? DBNull.Value;
            // The plain pinCode and secondPinCode never reach the table: the cipher encrypts each
            // one, and a null code is stored as DBNull rather than encrypted.
            cmd.AddParameter(@"ldap_bind_pswrd", DbType.Binary, 16).Value = pinCode == null ? DBNull.Value : (object)this.cipher.EncryptData(pinCode);
            cmd.AddParameter(@"online", DbType.String, 59).Value = (object)ldapSrvAddr ?? DBNull.Value;
            // A null result from the nullable getter boxes to null and so becomes DBNull.
            cmd.AddParameter(@"sip_login", DbType.Int32).Value = (object)CommonUserDataExtensions.GetNonZeroInt1001(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"authentication", DbType.Binary, 16).Value = secondPinCode == null ? DBNull.Value : (object)this.cipher.EncryptData(secondPinCode);
            cmd.AddParameter(@"is_encrypted_wip_pwd", DbType.Boolean).Value = (object)CommonUserDataExtensions.GetFlag2006(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"is_ldap_srv_secure", DbType.Boolean).Value = (object)CommonUserDataExtensions.GetFlag2005(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"is_ldap_rep_secure", DbType.Boolean).Value = (object)CommonUserDataExtensions.GetFlag2004(this.userData) ?? DBNull.Value;
            cmd.AddParameter(@"ldap_login_delay", DbType.Int32).Value = (object)CommonUserDataExtensions.GetInt1003(this.userData) ?? DBNull.Value;
            cmd.ExecuteNonQuery();

            cmd.Parameters.Clear();
            cmd.CommandText = @"SELECT last_insert_rowid();";
            // last_insert_rowid() gives the rowid of the latest insert on this connection, here
            // the row just written by REPLACE; Convert.ToInt32 narrows the 64-bit value.
            return Convert.ToInt32(cmd.ExecuteScalar());
        }
        finally
        {
            if (cmd != null)
            {
                cmd.Dispose();
            }
        }
    }
}
