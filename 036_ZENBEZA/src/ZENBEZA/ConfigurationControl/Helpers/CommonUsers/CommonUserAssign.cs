/*
 * Applies common-user settings to one device inside a single database transaction. Execute first
 * checks the device against the settings. It then sorts the device's users into two sets and
 * either rewrites the PIN-holding users from the supplied data or reloads the other users through
 * the insert callback, committing at the end. PIN settings are either checked for an exact match
 * with the device or, when forced, imposed on it, which can lengthen every stored PIN.
 * UpdateExistingUsers fills the two collections that the later update methods read, so it must run
 * before them. Queries that take lists of user indexes are sent in batches of at most 1000
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ZENBEZA.ConfigurationControl.Helpers.Sql;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;

namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    public class CommonUserAssign
    {
        private readonly int m_DeviceIdentifier;
        private readonly IUdDbConnectionFactory m_DbConnectionFactory;
        private readonly IUdCommonUsersSettings m_Settings;
        private readonly IUdPocketCipher m_PocketCipher;
        private readonly TypeMaker m_TypeMaker;
        /// <summary>
        /// Keyed by pocket user index; a device user whose pocket index is a key here is treated as
        /// a PIN user and written from this data.
        /// </summary>
        private readonly IDictionary<int, IUdCommonUserData> m_Users;
        /// <summary>
        /// When null, Execute always takes the PIN-user path, even if no device user matched
        /// m_Users.
        /// </summary>
        private readonly Action<int, IUdCommonUserData> m_InsertUser;
        /// <summary>
        /// Chooses which ValidatePinSettings overload runs: true lets the settings change the
        /// device's duress level and PIN length, false requires them to match the device already.
        /// </summary>
        private readonly bool m_Force;

        public CommonUserAssign(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory, IUdCommonUsersSettings settings, IUdPocketCipher pocketCipher, TypeMaker typeMaker, bool force, IDictionary<int, IUdCommonUserData> users, Action<int, IUdCommonUserData> insertUser)
        {
            m_DeviceIdentifier = deviceIdentifier;
            m_DbConnectionFactory = dbConnectionFactory;
            m_Settings = settings;
            m_PocketCipher = pocketCipher;
            m_TypeMaker = typeMaker;
            m_Force = force;
            m_Users = users;
            m_InsertUser = insertUser;
        }

        public void Execute()
        {
            using (var cn = new DbTransactionScope(m_DbConnectionFactory))
            {
                var device = new PanelLoader(cn, m_DeviceIdentifier);
                // The minimum user number in the settings must not exceed the device value from
                // GetIntegerValue; otherwise the call throws before any data is changed.
                if (m_Settings.MinimumUserNumber > device.GetIntegerValue())
                {
                    throw new NotSupportedException(Resources2.GetBatteryCapacity());
                }

                if (m_Force)
                {
                    ValidatePinSettings(device, cn);
                }
                else
                {
                    ValidatePinSettings(device);
                }

                // Both collections start empty and are filled by UpdateExistingUsers:
                // pinUpdateUsers maps pocket index to device user index for users present in
                // m_Users, and updateUsers holds the device user indexes of the rest.
                var updateUsers = new HashSet<int>();
                var pinUpdateUsers = new Dictionary<int, int>();
                UpdateExistingUsers(cn, updateUsers, pinUpdateUsers);

                // Taken whenever any user matched m_Users or there is no insert callback, so the
                // else branch is reached only with an insert callback and an empty pinUpdateUsers.
                if (pinUpdateUsers.Count > 0 || m_InsertUser == null)
                {
                    // Sends the unmatched device users to the common-users update, each index
                    // checked by PanelLoader.ThrowIfInvalid before it is bound.
                    UpdatePinUserCommonUsersTable(cn, updateUsers);
                    DeleteCommonUserRecords(cn);
                    UpdatePinPrivileges(device, cn, pinUpdateUsers);
                    // Records the minimum user number for this device through BatchQueries.
                    BatchQueries.WriteSingle(cn, m_DeviceIdentifier, m_Settings.MinimumUserNumber);
                }
                else if (updateUsers.Count > 0)
                {
                    // Loads the unmatched users through CommonUserRecord.LoadFromReader, which
                    // receives the insert callback and the pinUpdateUsers dictionary.
                    UpdateUserCommonUsersTable(cn, updateUsers, pinUpdateUsers);
                    // Checked again after the load: pinUpdateUsers was empty when this branch was
                    // entered, so this block runs only if entries were added during the load.
                    if (pinUpdateUsers.Count > 0)
                    {
                        UpdatePinUserPinTable(device, cn, pinUpdateUsers);
                        BatchQueries.ClearBatch(cn, m_DeviceIdentifier, pinUpdateUsers.Keys);
                    }
                }

                // Reached only when no earlier step threw; any exception leaves the scope to be
                // disposed without this commit.
                cn.Commit();
            }
        }

        /// <summary>
        /// Maps the four matching values by name; Undefined and any other value become Duress.None,
        /// which the forced validation rejects.
        /// </summary>
        private static Duress ConvertToDuress(UdCommonUsers.Duress value)
        {
            switch (value)
            {
                case UdCommonUsers.Duress.Disable: 
                    return Duress.Disable;
                case UdCommonUsers.Duress.IncLastDigit: 
                    return Duress.IncLastDigit;
                case UdCommonUsers.Duress.AddLastDigit: 
                    return Duress.AddLastDigit;
                case UdCommonUsers.Duress.AddFirstDigit: 
                    return Duress.AddFirstDigit;
                default:
                    return Duress.None;
            }
        }

        /// <summary>
        /// Non-forced check: the device must already use the duress mode and PIN length from the
        /// settings. An Undefined duress setting always fails, and a device code length below 4
        /// fails even if the settings agree; for example, device length 6 with a setting of 4 fails
        /// the second test.
        /// </summary>
        private void ValidatePinSettings(PanelLoader device)
        {
            var duress = device.GetDuress();
            if (m_Settings.Duress == UdCommonUsers.Duress.Undefined || duress != ConvertToDuress(m_Settings.Duress))
            {
                throw new NotSupportedException(Resources2.GetAutoRestore_ImgLocation());
            }

            var pinLength = device.GetCodeLength();
            if (pinLength < 4 || pinLength != m_Settings.PinLength)
            {
                throw new NotSupportedException(Resources2.GetAuxFld());
            }
        }

        /// <summary>
        /// Returns the PIN re-encrypted with segment appended to its decrypted text, or null for a
        /// null input; a stored PIN that decrypts to 1234, given segment 00, comes back as the
        /// encryption of 123400.
        /// </summary>
        private byte[] AddPinSegment(byte[] rawValue, string segment)
        {
            if (rawValue == null)
            {
                return null;
            }

            var value = m_PocketCipher.DecryptData(rawValue);
            return m_PocketCipher.EncryptData(value + segment);
        }

        /// <summary>
        /// Forced check that brings the device in line with the settings. Duress must map to a
        /// defined value other than None, and PIN length must be 4 to 10 and not below the device's
        /// current code length. A longer length pads the stored PINs with zeros, and the duress
        /// level is written last in every case.
        /// </summary>
        private void ValidatePinSettings(PanelLoader device, DbTransactionScope cn)
        {
            var duress = ConvertToDuress(m_Settings.Duress);
            if (duress == Duress.None || !Enum.IsDefined(typeof(Duress), duress))
            {
                throw new NotSupportedException(Resources2.GetAutoRestore());
            }

            if (m_Settings.PinLength < 4 || m_Settings.PinLength > 10)
            {
                throw new NotSupportedException(Resources2.GetBatteryCapacity_ImgLocation());
            }

            var currentPinLength = device.GetCodeLength();
            if (m_Settings.PinLength < currentPinLength)
            {
                throw new NotSupportedException(Resources2.GetAuxFld());
            }

            // Padding runs only when the length grows and the minimum user number is above 1; an
            // equal length skips straight to the duress update.
            if (m_Settings.PinLength > currentPinLength && m_Settings.MinimumUserNumber > 1)
            {
                using (var command = cn.CreateCommand())
                {
                    // The first statement receives the new length; the PINs are then read and
                    // rewritten one by one in the same transaction.
                    command.CommandText = ChgSQLDBQuery.UpdatePinUserPinTable1;
                    command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                    command.AddParameter("pinBinaryLength", DbType.Int32).Value = m_Settings.PinLength;
                    command.ExecuteNonQuery();

                    command.Parameters.Clear();
                    // All rows are buffered in userInfos so the reader is closed before the same
                    // command object is reused for the updates.
                    var userInfos = new List<Tuple<int, byte[]>>();
                    command.CommandText = ChgSQLDBQuery.UpdatePinUserPinTable2;
                    command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                    using (var reader = command.ExecuteReader())
                    {
                        var columnUserIndex = reader.GetOrdinal("UserIndex");
                        var columnPinBinary = reader.GetOrdinal("PinBinary");
                        while (reader.Read())
                        {
                            // A null PIN column gives a null entry that the write loop skips;
                            // otherwise up to 16 bytes are copied into a new 16-byte buffer.
                            var userInfo = new Tuple<int, byte[]>(reader.GetInt32(columnUserIndex), reader.IsDBNull(columnPinBinary) ? null : new byte[16]);
                            if (userInfo.Item2 != null)
                            {
                                reader.GetBytes(columnPinBinary, 0, userInfo.Item2, 0, 16);
                            }

                            userInfos.Add(userInfo);
                        }
                    }

                    command.Parameters.Clear();
                    command.CommandText = ChgSQLDBQuery.UpdatePinUserPinTable3;
                    var parameterUserIndex = command.AddParameter("userIndex", DbType.Int32);
                    var parameterPinBinary = command.AddParameter("pinBinary", DbType.Binary, 16);
                    // Zeros make up the difference in length; with a current length of 4 and a
                    // setting of 6 the suffix is 00.
                    var pinSuffix = new string('0', m_Settings.PinLength - currentPinLength);
                    foreach (var userInfo in userInfos)
                    {
                        if (userInfo.Item2 != null)
                        {
                            var rawValue = AddPinSegment(userInfo.Item2, pinSuffix);
                            parameterUserIndex.Value = userInfo.Item1;
                            parameterPinBinary.Value = rawValue ?? (object)DBNull.Value;
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }

            // Runs whether or not padding happened, storing the integer value of the converted
            // duress as the level.
            using (var command = cn.CreateCommand())
            {
                command.CommandText = ChgSQLDBQuery.UpdatePinUserDataTable;
                command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                command.AddParameter("level", DbType.Int32).Value = (int)duress;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads the device's users at or above the minimum user number and splits them by whether
        /// their pocket index is a key of m_Users. A pocket index seen twice makes Dictionary.Add
        /// throw ArgumentException.
        /// </summary>
        private void UpdateExistingUsers(DbTransactionScope cn, ICollection<int> updateUsers, IDictionary<int, int> pinUpdateUsers)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = ChgSQLDBQuery.SelectUpdateableUsers;
                command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                command.AddParameter("lowestUserIndex", DbType.Int32).Value = m_Settings.MinimumUserNumber;
                using (var reader = command.ExecuteReader())
                {
                    var columnUserIndex = reader.GetOrdinal("UserIndex");
                    var columnPocketIndex = reader.GetOrdinal("PocketIndex");
                    while (reader.Read())
                    {
                        var chgUserIndex = reader.GetInt32(columnUserIndex);
                        var pocketUserIndex = reader.GetInt32(columnPocketIndex);
                        if (m_Users.ContainsKey(pocketUserIndex))
                        {
                            pinUpdateUsers.Add(pocketUserIndex, chgUserIndex);
                        }
                        else
                        {
                            updateUsers.Add(chgUserIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Binds the device user indexes into the query's placeholder list, 1000 per statement;
        /// 2500 indexes give statements of 1000, 1000 and 500. An invalid index throws from
        /// ThrowIfInvalid after any earlier full batches have already run.
        /// </summary>
        private void UpdatePinUserCommonUsersTable(DbTransactionScope cn, IEnumerable<int> userIndexes)
        {
            using (var command = cn.CreateCommand())
            {
                var parameterNames = new List<string>();
                foreach (var userIndex in userIndexes)
                {
                    PanelLoader.ThrowIfInvalid(userIndex);
                    var parameterName = $"@userIndex{parameterNames.Count}";
                    parameterNames.Add(parameterName);
                    command.AddParameter(parameterName, DbType.Int32).Value = userIndex;
                    if (parameterNames.Count >= 1000)
                    {
                        command.CommandText = string.Format(ChgSQLDBQuery.UpdatePinUserCommonUsersTable3, string.Join(",", parameterNames));
                        command.ExecuteNonQuery();
                        command.Parameters.Clear();
                        parameterNames.Clear();
                    }
                }

                // Sends the remainder; an empty input runs no statement at all.
                if (parameterNames.Count > 0)
                {
                    command.CommandText = string.Format(ChgSQLDBQuery.UpdatePinUserCommonUsersTable3, string.Join(",", parameterNames));
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                }
            }
        }

        /// <summary>
        /// Same batching as UpdatePinUserCommonUsersTable, without index validation, but each batch
        /// is executed by CommonUserRecord.LoadFromReader together with the cipher, insert
        /// callback, usersWithPins and type maker.
        /// </summary>
        private void UpdateUserCommonUsersTable(DbTransactionScope cn, IEnumerable<int> userIndexes, IDictionary<int, int> usersWithPins)
        {
            using (var command = cn.CreateCommand())
            {
                var updateableUserIndexes = new List<string>();
                foreach (var userIndex in userIndexes)
                {
                    var parameterName = $"@userIndex{updateableUserIndexes.Count}";
                    updateableUserIndexes.Add(parameterName);
                    command.AddParameter(parameterName, DbType.Int32).Value = userIndex;
                    if (updateableUserIndexes.Count >= 1000)
                    {
                        command.CommandText = string.Format(ChgSQLDBQuery.UpdateUserCommonUsersTable2, string.Join(",", updateableUserIndexes));
                        CommonUserRecord.LoadFromReader(m_PocketCipher, m_InsertUser, command, usersWithPins, m_TypeMaker);
                        command.Parameters.Clear();
                        updateableUserIndexes.Clear();
                    }
                }

                if (updateableUserIndexes.Count > 0)
                {
                    command.CommandText = string.Format(ChgSQLDBQuery.UpdateUserCommonUsersTable2, string.Join(",", updateableUserIndexes));
                    CommonUserRecord.LoadFromReader(m_PocketCipher, m_InsertUser, command, usersWithPins, m_TypeMaker);
                    command.Parameters.Clear();
                }
            }
        }

        /// <summary>
        /// Removes the device's common user records from the minimum pocket index upward and
        /// returns the affected row count from ExecuteNonQuery.
        /// </summary>
        private int DeleteCommonUserRecords(DbTransactionScope cn)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = ChgSQLDBQuery.DeleteCommonUserRecords;
                command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                command.AddParameter("lowPocketIndex", DbType.Int32).Value = m_Settings.MinimumUserNumber;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// A null PIN passes without checks; otherwise its length must equal the device code length
        /// and the validator must accept it for the device duress mode. userIndex is the pocket
        /// index and also appears in the error text.
        /// </summary>
        private void ValidatePin(PanelLoader device, DuressCodeValidator validator, string pinValue, int userIndex)
        {
            if (pinValue == null)
            {
                return;
            }

            if (pinValue.Length != device.GetCodeLength() || !validator.CanUseCode(pinValue, device.GetDuress(), userIndex))
            {
                throw new NotSupportedException(string.Format(Resources2.GetAutoRestore_ImgSize(), userIndex));
            }
        }

        /// <summary>
        /// Null or empty values are skipped; a value the checker already finds in its set for this
        /// user throws.
        /// </summary>
        private void ValidateUserGroup(IdExistenceChecker checker, string userGroup, int userIndex)
        {
            if (string.IsNullOrEmpty(userGroup))
            {
                return;
            }

            if (checker.ExistsInSet(userGroup, userIndex))
            {
                throw new NotSupportedException(string.Format(Resources2.GetAutoLoss_ImgLocation(), userGroup, userIndex));
            }
        }

        /// <summary>
        /// Same rule as ValidateUserGroup but through ExistenceChecker.Exists, reporting with the
        /// same message.
        /// </summary>
        private void ValidateDoorGroup(ExistenceChecker checker, string doorGroup, int userIndex)
        {
            if (string.IsNullOrEmpty(doorGroup))
            {
                return;
            }

            if (checker.Exists(doorGroup, userIndex))
            {
                throw new NotSupportedException(string.Format(Resources2.GetAutoLoss_ImgLocation(), doorGroup, userIndex));
            }
        }

        /// <summary>
        /// Writes by device user index, taken from the dictionary values, in batches of 1000
        /// placeholders like the other list updates; the device argument is not read.
        /// </summary>
        private void UpdatePinUserPinTable(PanelLoader device, DbTransactionScope cn, IEnumerable<KeyValuePair<int, int>> usersWithPins)
        {
            using (var command = cn.CreateCommand())
            {
                var parameterNames = new List<string>();
                foreach (var userWithPin in usersWithPins)
                {
                    var parameterName = $"@userIndex{parameterNames.Count}";
                    parameterNames.Add(parameterName);
                    command.AddParameter(parameterName, DbType.Int32).Value = userWithPin.Value;
                    if (parameterNames.Count >= 1000)
                    {
                        command.CommandText = string.Format(ChgSQLDBQuery.UpdateUserPinTable, string.Join(",", parameterNames));
                        command.ExecuteNonQuery();
                        command.Parameters.Clear();
                        parameterNames.Clear();
                    }
                }

                if (parameterNames.Count > 0)
                {
                    command.CommandText = string.Format(ChgSQLDBQuery.UpdateUserPinTable, string.Join(",", parameterNames));
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                }
            }
        }

        /// <summary>
        /// Writes each matched user from m_Users onto its device user row with one command whose
        /// parameters are created once and reassigned per user. Each user is validated just before
        /// its write, so a failing user throws after earlier users were written in this
        /// transaction, and Execute then skips the commit.
        /// </summary>
        private void UpdatePinPrivileges(PanelLoader device, DbTransactionScope cn, IDictionary<int, int> usersWithPins)
        {
            var deviceIdentifiers = new[] { m_DeviceIdentifier };
            using (var command = cn.CreateCommand())
            {
                using (var userGroupChecker = new IdExistenceChecker(cn, deviceIdentifiers))
                {
                    using (var doorGroupChecker = new ExistenceChecker(cn, deviceIdentifiers))
                    {
                        using (var pinValidator = new DuressCodeValidator(m_PocketCipher, cn, deviceIdentifiers))
                        {
                            command.Parameters.Clear();
                            command.CommandText = ChgSQLDBQuery.UpdatePinUserPinTable;
                            var parameterUserIndex = command.AddParameter("userIndex", DbType.Int32);
                            var parameterUserGroup = command.AddParameter("userGroup", DbType.String, 32);
                            var parameterDoorGroup = command.AddParameter("doorGroup", DbType.String, 32);
                            var parameterKeypadGroup = command.AddParameter("keypadGroup", DbType.String, 32);
                            var parameterEvacGroup = command.AddParameter("evacGroup", DbType.String, 32);
                            var parameterSTGroup = command.AddParameter("stGroup", DbType.String, 32);
                            var parameterLiftGroup = command.AddParameter("liftGroup", DbType.String, 32);
                            var parameterSTSchedule = command.AddParameter("stSchedule", DbType.String, 32);
                            var parameterSTScheduleData = command.AddParameter("stScheduleData", DbType.String, 32);
                            var parameterSTPeriod = command.AddParameter("stPeriod", DbType.String, 16);
                            var parameterAPGroup = command.AddParameter("apGroup", DbType.String, 20);
                            var parameterPHGroup = command.AddParameter("phGroup", DbType.String, 16);
                            var parameterPNValidity = command.AddParameter("pnValidity", DbType.String, 16);
                            var parameterPinBinary = command.AddParameter("pinBinary", DbType.Binary, 16);
                            var parameterUAGroupLong = command.AddParameter("uaGroupLong", DbType.String, 59);
                            var parameterBaseUserIndex = command.AddParameter("baseUserIndex", DbType.Int32);
                            var parameterActivation = command.AddParameter("activation", DbType.Boolean);
                            var parameterUA = command.AddParameter("ua", DbType.Boolean);
                            var parameterUnlock = command.AddParameter("unlock", DbType.Boolean);
                            var parameterNGUserIndex = command.AddParameter("ngUserIndex", DbType.Int32);
                            foreach (var userWithPin in usersWithPins)
                            {
                                // The key is always present, because pinUpdateUsers is built only
                                // from pocket indexes found in m_Users.
                                var user = m_Users[userWithPin.Key];
                                var pinValue = CommonUserDataExtensions.GetFullText(user);
                                var userGroup = CommonUserDataExtensions.GetFormattedCardData(user);
                                var doorGroup = CommonUserDataExtensions.GetCardNumberText(user);
                                // Validation uses the pocket index, while the row written is
                                // chosen by the device user index in userWithPin.Value.
                                ValidateUserGroup(userGroupChecker, userGroup, userWithPin.Key);
                                ValidateDoorGroup(doorGroupChecker, doorGroup, userWithPin.Key);
                                ValidatePin(device, pinValidator, pinValue, userWithPin.Key);
                                parameterUserIndex.Value = userWithPin.Value;
                                // Null text from the user data is stored as DBNull; the cast to
                                // object gives the ?? operands a common type.
                                parameterUserGroup.Value = CommonUserDataExtensions.GetNameText(user) as object ?? DBNull.Value;
                                parameterDoorGroup.Value = CommonUserDataExtensions.GetSurnameText(user) as object ?? DBNull.Value;
                                parameterKeypadGroup.Value = CommonUserDataExtensions.GetFirstNameText(user) as object ?? DBNull.Value;
                                parameterEvacGroup.Value = CommonUserDataExtensions.GetMiddleNameText(user) as object ?? DBNull.Value;
                                parameterSTGroup.Value = CommonUserDataExtensions.GetEmailText(user) as object ?? DBNull.Value;
                                parameterLiftGroup.Value = CommonUserDataExtensions.GetPhoneText(user) as object ?? DBNull.Value;
                                parameterSTSchedule.Value = CommonUserDataExtensions.GetAddressText(user) as object ?? DBNull.Value;
                                parameterSTScheduleData.Value = CommonUserDataExtensions.GetCityText(user) as object ?? DBNull.Value;
                                parameterSTPeriod.Value = CommonUserDataExtensions.GetPostalCodeText(user) as object ?? DBNull.Value;
                                // The card number text checked by ValidateDoorGroup is stored
                                // here, and the formatted card data checked by ValidateUserGroup
                                // goes to uaGroupLong.
                                parameterAPGroup.Value = doorGroup ?? (object)DBNull.Value;
                                parameterPHGroup.Value = CommonUserDataExtensions.GetCodeText(user) as object ?? DBNull.Value;
                                parameterPNValidity.Value = CommonUserDataExtensions.GetShortFirstNameText(user) as object ?? DBNull.Value;
                                // The PIN text is encrypted with the pocket cipher before it is
                                // stored; a null PIN stores DBNull.
                                parameterPinBinary.Value = pinValue == null ? (object)DBNull.Value : m_PocketCipher.EncryptData(pinValue);
                                parameterUAGroupLong.Value = userGroup ?? (object)DBNull.Value;
                                // The object casts let ?? apply to these results; a null box is
                                // stored as DBNull.
                                parameterBaseUserIndex.Value = (object)CommonUserDataExtensions.GetPinNumber(user) ?? DBNull.Value;
                                parameterActivation.Value = (object)CommonUserDataExtensions.IsActiveFlag(user) ?? DBNull.Value;
                                parameterUA.Value = (object)CommonUserDataExtensions.IsLockedFlag(user) ?? DBNull.Value;
                                parameterUnlock.Value = (object)CommonUserDataExtensions.IsAdminFlag(user) ?? DBNull.Value;
                                parameterNGUserIndex.Value = (object)CommonUserDataExtensions.GetBadgeNumber(user) ?? DBNull.Value;
                                command.ExecuteNonQuery();
                            }
                        }
                    }
                }
            }
        }
    }
}
