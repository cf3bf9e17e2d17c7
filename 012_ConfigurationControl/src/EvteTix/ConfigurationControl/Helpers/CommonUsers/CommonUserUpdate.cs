/*
 * Writes one user's data to the same user index on every device in a set, after validating codes
 * and the supervisor password against all of those devices. Execute opens a transaction on the
 * first device's connection factory and runs the validations and then the batched UPDATE. It then
 * refreshes parameters for all device keys and returns the transaction uncommitted for the caller
 * to finish. The cipher taken from the first device's context encrypts the identification and PIN
 * before they are stored. Any validation failure throws before the UPDATE runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UdPluginApi.Data;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;
using EvteTix.Config;

namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{   
    public class CommonUserUpdate
    {
        private readonly IDictionary<int, IUdContext> _commonUserDevices;
        private readonly int _userIndex;
        private readonly IUdCommonUserData _userData;
        /// <summary>
        /// The cipher is null when the dictionary is empty, but Execute calls Keys.First() first,
        /// which throws InvalidOperationException on an empty dictionary.
        /// </summary>
        private readonly IUdPocketCipher _cipher;

        public CommonUserUpdate(IDictionary<int, IUdContext> commonUserDevices, int userIndex, IUdCommonUserData userData)
        {
            _commonUserDevices = commonUserDevices;
            _userIndex = userIndex;
            _userData = userData;
            _cipher = commonUserDevices.Values.Any() 
                ? commonUserDevices.Values.First().Resolve<IUdPocketCipher>()
                : null;
        }

        /// <summary>
        /// The scope is disposed here only when an exception escapes. On success, the returned
        /// transaction is neither committed nor disposed, so the caller owns it.
        /// </summary>
        public IUdTransaction Execute()
        {
            var isTransactionCompleted = false;
            var deviceIdentifier = _commonUserDevices.Keys.First();
            var transaction = new DbTransactionScope(_commonUserDevices[deviceIdentifier].Resolve<IUdDbConnectionFactory>());
            try
            {
                ExecuteUpdate(transaction);
                // This runs after the UPDATE inside the same transaction, so both land or neither
                // does, depending on what the caller does with the returned scope.
                BulkParameterUpdater.UpdateInBatches(transaction, _userIndex, _commonUserDevices.Keys);
                isTransactionCompleted = true;
                return transaction;
            }
            finally
            {
                if (!isTransactionCompleted)
                    transaction.Dispose();
            }
        }

        private void ExecuteUpdate(DbTransactionScope transaction)
        {
            var identification = CommonUserDataExtensions.GetText2001(_userData);
            
            // User index 1 must carry an identification, and a null or empty value throws here
            // before any database lookup.
            if (_userIndex == 1 && string.IsNullOrEmpty(identification))
                throw new ArgumentException("6202-50-5");
            
            var pinCode = CommonUserDataExtensions.GetTrimmedText1000(_userData);
            // The codes are checked before the supervisor password, and both checks come before
            // the UPDATE, so a rejected value leaves the rows unchanged in this call.
            EnsureCodesAreValidAndAvailable(transaction, identification, pinCode);

            var supervisorPassword = CommonUserDataExtensions.GetCardData2002(_userData);
            EnsureSupervisorPasswordIsNotUsed(transaction, supervisorPassword);

            // One command object is reused across batches: parameters are cleared after each flush
            // and the fixed set is added again.
            using (var cmd = transaction.CreateCommand())
            {
                FillUpdateParameters(cmd, identification, supervisorPassword, pinCode);

                var deviceParameters = new List<string>();
                foreach (var deviceIdentifier in _commonUserDevices.Keys)
                {
                    // Names follow the current parameter count. FillUpdateParameters adds 21
                    // parameters, so the first device becomes @param21, the next @param22, and
                    // after each flush the numbering starts again at @param21.
                    var identifierParam = string.Format("@param{0}", cmd.Parameters.Count);

                    deviceParameters.Add(identifierParam);
                    
                    cmd.AddParameter(identifierParam, DbType.Int32).Value = deviceIdentifier; //Device Identifier

                    // The batch is flushed once the command holds 1000 parameters. With 21 fixed
                    // parameters, each full batch covers 979 devices, so 2000 devices give two
                    // full batches and a remainder of 42.
                    if (cmd.Parameters.Count >= 1000)
                    {
                        cmd.CommandText = string.Format(
                            @"UPDATE COMUSER_USER SET ID_READER1 = @id_reader, ID_READER2 = @id_reader2, 
                                PASSWORD = @password, IDENTIFICATION = @identification,
                                    NAME = @name, SURNAME = @surname, SURNAME2 = @surname2, DOCUMENT = @document, NATIONI = @nationi, NATION = @nation, BIRTHDAY = @birthday, BEGIN_DATE = @begin_date, END_DATE = @end_date, 
                                    RESTRIC_END_DATE = @restric_end_date, BIRTHPLACE = @birthplace, SEX = @sex, ADDRESS = @address, NOTES = @notes, 
                                    PIN_CODE = @pin_code, SECTORS = @sectors, ALLOW_THIRD_PARTY = @allow_third_party, 
                                    EXECUTE_ACTION_1= @execute_action_1, EXECUTE_ACTION_2 = @execute_action_2, MAX_GRANTED_ACCESS = @max_granted_access, USER_OPTIONS = @user_options
                                        WHERE ID_DEVICE IN ({0}) AND USERINDEX = @id", string.Join(", ", deviceParameters));
                        cmd.ExecuteNonQuery();
                        // Both lists are cleared together, so the next IN list only names
                        // parameters that exist on the command.
                        cmd.Parameters.Clear();
                        deviceParameters.Clear();

                        FillUpdateParameters(cmd, identification, supervisorPassword, pinCode);
                    }
                }

                // This writes the final partial batch. It is skipped when the device count is an
                // exact multiple of the batch size, because the loop has already flushed
                // everything.
                if (deviceParameters.Any())
                {
                    cmd.CommandText = string.Format(
                        @"UPDATE COMUSER_USER SET ID_READER1 = @id_reader, ID_READER2 = @id_reader2, 
                            PASSWORD = @password, IDENTIFICATION = @identification,
                                NAME = @name, SURNAME = @surname, SURNAME2 = @surname2, DOCUMENT = @document, NATIONI = @nationi, NATION = @nation, BIRTHDAY = @birthday, 
                                    BEGIN_DATE = @begin_date, END_DATE = @end_date, RESTRIC_END_DATE = @restric_end_date, BIRTHPLACE = @birthplace, SEX = @sex, ADDRESS = @address, NOTES = @notes, 
                                    PIN_CODE = @pin_code, SECTORS = @sectors, ALLOW_THIRD_PARTY = @allow_third_party, 
                                    EXECUTE_ACTION_1= @execute_action_1, EXECUTE_ACTION_2 = @execute_action_2, MAX_GRANTED_ACCESS = @max_granted_access, USER_OPTIONS = @user_options
                                        WHERE ID_DEVICE IN ({0}) AND USERINDEX = @id", string.Join(", ", deviceParameters));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Reads each field from the user data and adds it as a typed parameter. Casting to object
        /// before ?? lets a null string or a null nullable value become DBNull.Value, so missing
        /// fields are stored as NULL.
        /// </summary>
        private void FillUpdateParameters(IDbCommand cmd, string identification, string supervisorPassword, string pinCode)
        {
            cmd.AddParameter("@id", DbType.Int32).Value = _userIndex;
            var passwordValue = CommonUserDataExtensions.GetText1004(_userData); 
            cmd.AddParameter("@password", DbType.String, 32).Value = (object)passwordValue ?? DBNull.Value;
            var firstNameValue = CommonUserDataExtensions.GetText1005(_userData); 
            cmd.AddParameter("@name", DbType.String, 32).Value = (object)firstNameValue ?? DBNull.Value;
            var lastNameValue = CommonUserDataExtensions.GetText1003(_userData); 
            cmd.AddParameter("@surname", DbType.String, 32).Value = (object)lastNameValue ?? DBNull.Value;
            var secondLastNameValue = CommonUserDataExtensions.GetText1006(_userData);
            cmd.AddParameter("@surname2", DbType.String, 32).Value = (object)secondLastNameValue ?? DBNull.Value;
            var documentValue = CommonUserDataExtensions.GetText1007(_userData); 
            cmd.AddParameter("@document", DbType.String, 32).Value = (object)documentValue ?? DBNull.Value;
            var nationalityIValue = CommonUserDataExtensions.GetText1008(_userData); 
            cmd.AddParameter("@nationi", DbType.String, 32).Value = (object)nationalityIValue ?? DBNull.Value;
            var nationalityValue = CommonUserDataExtensions.GetText1009(_userData); 
            cmd.AddParameter("@nation", DbType.String, 32).Value = (object)nationalityValue ?? DBNull.Value;
            var birthDayValue = CommonUserDataExtensions.GetText1010(_userData); 
            cmd.AddParameter("@birthday", DbType.String, 32).Value = (object)birthDayValue ?? DBNull.Value;
            var birthPlaceValue = CommonUserDataExtensions.GetShortText1011(_userData); 
            cmd.AddParameter("@birthplace", DbType.String, 16).Value = (object)birthPlaceValue ?? DBNull.Value;
            var sexValue = CommonUserDataExtensions.GetShortText2003(_userData); 
            cmd.AddParameter("@sex", DbType.String, 20).Value = (object)sexValue ?? DBNull.Value;
            var addressValue = CommonUserDataExtensions.GetShortText1012(_userData); 
            cmd.AddParameter("@address", DbType.String, 16).Value = (object)addressValue ?? DBNull.Value;
            var notesValue = CommonUserDataExtensions.GetShortText1003(_userData);
            cmd.AddParameter("@notes", DbType.String, 16).Value = (object)notesValue ?? DBNull.Value;
            // The identification and PIN are encrypted with the cipher from the first device. Null
            // values are not encrypted and are stored as NULL.
            cmd.AddParameter("@id_reader", DbType.Binary, 16).Value = identification == null ? DBNull.Value : (object)_cipher.EncryptData(identification);
            cmd.AddParameter("@supervisor_password", DbType.String, 59).Value = supervisorPassword ?? (object)DBNull.Value;
            var id_reader2Value = CommonUserDataExtensions.GetNonZeroInt1001(_userData); 
            cmd.AddParameter("@id_reader2", DbType.Int32).Value = (object)id_reader2Value ?? DBNull.Value;
            cmd.AddParameter("@pin_code", DbType.Binary, 16).Value = pinCode == null ? DBNull.Value : (object)_cipher.EncryptData(pinCode);
            var allowThirdPartyValue = CommonUserDataExtensions.GetFlag2006(_userData);
            cmd.AddParameter("@allow_third_party", DbType.Boolean).Value = (object)allowThirdPartyValue ?? DBNull.Value;
            var executeAction1Value = CommonUserDataExtensions.GetFlag2005(_userData);
            cmd.AddParameter("@execute_action_1", DbType.Boolean).Value = (object)executeAction1Value ?? DBNull.Value;
            var executeAction2Value = CommonUserDataExtensions.GetFlag2004(_userData);
            cmd.AddParameter("@execute_action_2", DbType.Boolean).Value = (object)executeAction2Value ?? DBNull.Value;
            var maxGrantedAccessValue = CommonUserDataExtensions.GetInt1003(_userData);
            cmd.AddParameter("@max_granted_access", DbType.Int32).Value = (object)maxGrantedAccessValue ?? DBNull.Value;
        }

        private void EnsureCodesAreValidAndAvailable(DbTransactionScope transaction, string identification, string pinCode)
        {
            // The panel rules for length and duress come from the first device only, and are
            // applied to the whole set.
            var deviceIdentifier = _commonUserDevices.Keys.First();
            var panelConfiguration = new PanelConfiguration(transaction, deviceIdentifier);
            // With neither code present there is nothing to validate, so both the length check and
            // the lookups are skipped.
            if (string.IsNullOrEmpty(identification) && string.IsNullOrEmpty(pinCode))
                return;

            // The error message is formatted with the panel's PIN length taken from the resource
            // string.
            if (!panelConfiguration.IsValidLength(identification) || !panelConfiguration.IsValidLength(pinCode))
                throw new ArgumentException(string.Format(Config.CultureResources.GetString("6202-50-2"), panelConfiguration.GetPinLength()));

            // The lookup covers every device in the set, and each check receives the current user
            // index along with the panel's duress setting.
            using (var encryptedLookup = new EncryptedLookup(_cipher, transaction, _commonUserDevices.Keys))
            {
                // The identification is checked with the any-order lookup, while the PIN below
                // uses the plain IsNumberAvailable check.
                if (!string.IsNullOrEmpty(identification) &&
                    !encryptedLookup.IsNumberAvailableAnyOrder(identification, panelConfiguration.GetDuress(), _userIndex))
                    throw new ArgumentException(Config.CultureResources.GetString("6202-50-3"));

                if (!string.IsNullOrEmpty(pinCode) &&
                    !encryptedLookup.IsNumberAvailable(pinCode, panelConfiguration.GetDuress(), _userIndex))
                    throw new ArgumentException(Config.CultureResources.GetString("6202-50-3"));
            }
        }

        private void EnsureSupervisorPasswordIsNotUsed(DbTransactionScope transaction, string supervisorPassword)
        {
            // A null or empty supervisor password is not checked at all.
            if (string.IsNullOrEmpty(supervisorPassword))
                return;

            using (var idLookup = new IdLookup(transaction, _commonUserDevices.Keys))
            {
                // ExistsInSet is given the user index along with the password, and a match throws
                // NotSupportedException.
                if (idLookup.ExistsInSet(supervisorPassword, _userIndex))
                    throw new NotSupportedException(Config.CultureResources.GetString("6202-50-9"));
            }
        }
    }
}
