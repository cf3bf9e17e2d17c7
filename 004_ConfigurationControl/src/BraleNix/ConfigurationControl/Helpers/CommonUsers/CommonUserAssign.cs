// Joined from ZENBEZA 036 (Helpers/CommonUsers/CommonUserAssign.cs; EvteTix 012's is the same over hidden strings), called by
// 009's CommonUsers: its SQL is on BraleNix's tables (051 1.0.sql): a shared user N of a panel is the panel's DEF_CON record
// with DEVICE_NO N (written as PanelRecordWriter writes it), the panel's users' PINs are USER_T's (USRPIN, DURESSPIN per
// USERRIF of panel CFGRECID) and DevComUserRange holds the panel's shared range, PIN length and duress mode. The panel's
// own values come from DeviceConfigReader. Its messages exist under no plain name, so they are written here.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using ZalvaRel.Configuration;
using ZalvaRel.Extensions;
using Duress = UdPluginApi.Utilities.CommonUsers.UdCommonUsers.Duress;

namespace BraleNix.ConfigurationControl.Helpers.CommonUsers
{
    /// <summary>
    /// Assigns the shared users in m_Users to one panel inside a single transaction: it checks the
    /// panel against the shared settings, then writes user details and encrypted PINs. Nothing is
    /// kept unless every step succeeds.
    /// </summary>
    public class CommonUserAssign
    {
        /// <summary>The panel's shared user records, in the columns PanelRecordWriter writes.</summary>
        private const string SharedUserColumns =
            "[DEVICE_NO], [DEF_NAME], [REMARK], [LONGITUDE], [LATITUDE], [ALT], [SOURCE], [SOURCE_NO], [SOURCE1], [SOURCE2], [SOURCE3], [SOURCE4], [AREA], [ADDRESS], [RESIDENT], [AREA_NO], [TEL], [CERT_NO], [PROVIDER], [CERT]";

        private readonly int m_DeviceIdentifier;
        private readonly IUdDbConnectionFactory m_DbConnectionFactory;
        private readonly IUdCommonUsersSettings m_Settings;
        private readonly IUdPocketCipher m_PocketCipher;
        private readonly IDictionary<int, IUdCommonUserData> m_Users;
        private readonly Action<int, IUdCommonUserData> m_InsertUser;
        private readonly bool m_Force;

        /// <summary>
        /// users is keyed by the shared user index. insertUser may be null, and Execute uses that
        /// to pick the full rewrite path. The records hold no custom properties, so typeMaker
        /// isn't needed to read them back.
        /// </summary>
        public CommonUserAssign(int deviceIdentifier, IUdDbConnectionFactory dbConnectionFactory, IUdCommonUsersSettings settings, IUdPocketCipher pocketCipher, TypeMaker typeMaker, bool force, IDictionary<int, IUdCommonUserData> users, Action<int, IUdCommonUserData> insertUser)
        {
            m_DeviceIdentifier = deviceIdentifier;
            m_DbConnectionFactory = dbConnectionFactory;
            m_Settings = settings;
            m_PocketCipher = pocketCipher;
            m_Force = force;
            m_Users = users;
            m_InsertUser = insertUser;
        }

        public void Execute()
        {
            using (var cn = new DbSession(m_DbConnectionFactory))
            {
                var device = new DeviceConfigReader(cn, m_DeviceIdentifier);
                // The panel must already cover the shared numbering range. If the shared minimum
                // user number is above the value the panel reports, assignment stops before any
                // write.
                if (m_Settings.MinimumUserNumber > device.GetIntegerValue())
                {
                    throw new NotSupportedException("The panel holds fewer users than the common users need.");
                }

                // With force, the panel is adapted to the shared settings, which may lengthen
                // stored PINs. Without it, the panel must already match exactly or the call
                // throws.
                if (m_Force)
                {
                    ValidatePinSettings(device, cn);
                }
                else
                {
                    ValidatePinSettings(device);
                }

                var updateUsers = new HashSet<int>();
                var pinUpdateUsers = new Dictionary<int, int>();
                // Shared records whose user is in m_Users end up in pinUpdateUsers; the rest go to
                // updateUsers.
                UpdateExistingUsers(cn, updateUsers, pinUpdateUsers);

                // A null insertUser always takes this branch, even when no user matched.
                if (pinUpdateUsers.Count > 0 || m_InsertUser == null)
                {
                    DeleteSharedRecords(cn, updateUsers);
                    DeleteCommonUserRecords(cn);
                    UpdatePinPrivileges(device, cn, pinUpdateUsers);
                    WriteUserNumberLimit(cn);
                }
                else if (updateUsers.Count > 0)
                {
                    // The panel's shared users go into the shared list; pinUpdateUsers gets the
                    // ones handed over, so the Count check below is made afterwards.
                    UpdateUserCommonUsersTable(cn, updateUsers, pinUpdateUsers);
                    if (pinUpdateUsers.Count > 0)
                    {
                        UpdatePinUserPinTable(cn, pinUpdateUsers);
                        // The users handed over are written to the panel again.
                        foreach (var userIndex in pinUpdateUsers.Keys)
                        {
                            AccessGroupWriter.MarkPocketRecordsForUpdate(cn, userIndex, new[] { m_DeviceIdentifier });
                        }
                    }
                }

                // Without Commit, disposing the session discards every statement above.
                cn.Commit();
            }
        }

        /// <summary>
        /// Strict check: the panel's duress mode and code length must equal the shared settings.
        /// Code lengths below 4 are always refused.
        /// </summary>
        private void ValidatePinSettings(DeviceConfigReader device)
        {
            if (m_Settings.Duress == Duress.Undefined || device.GetDuress() != m_Settings.Duress)
            {
                throw new NotSupportedException("The panel's duress mode differs from the common users' one.");
            }

            var pinLength = device.GetExpectedLength();
            if (pinLength < 4 || pinLength != m_Settings.PinLength)
            {
                throw new NotSupportedException("The panel's PIN length differs from the common users' one.");
            }
        }

        /// <summary>
        /// A null PIN stays null. Otherwise the PIN is decrypted, the segment is appended to the
        /// text, and the result is encrypted again, so the stored PIN grows by segment.Length
        /// digits.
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
        /// Forced check: settings must name a real duress mode and a PIN length from 4 to 10. The
        /// panel's PINs may only grow, never shrink.
        /// </summary>
        private void ValidatePinSettings(DeviceConfigReader device, DbSession cn)
        {
            var duress = m_Settings.Duress;
            if (duress == Duress.None || !Enum.IsDefined(typeof(Duress), duress))
            {
                throw new NotSupportedException("The common users' duress mode is not set.");
            }

            if (m_Settings.PinLength < 4 || m_Settings.PinLength > 10)
            {
                throw new NotSupportedException("The common users' PIN length must be 4 to 10.");
            }

            var currentPinLength = device.GetExpectedLength();
            if (m_Settings.PinLength < currentPinLength)
            {
                throw new NotSupportedException("The panel's PIN length differs from the common users' one.");
            }

            // PIN widening runs only when the length increases and the minimum user number is
            // above 1.
            if (m_Settings.PinLength > currentPinLength && m_Settings.MinimumUserNumber > 1)
            {
                using (var command = cn.CreateCommand())
                {
                    var userInfos = new List<Tuple<int, byte[], byte[]>>();
                    command.CommandText = "SELECT [USERRIF], [USRPIN], [DURESSPIN] FROM [USER_T] WHERE [CFGRECID] = @deviceIdentifier";
                    command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                    using (var reader = command.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            // NULL PINs are kept as null and stay NULL.
                            userInfos.Add(new Tuple<int, byte[], byte[]>(reader.GetInt32(0),
                                reader.IsDBNull(1) ? null : (byte[])reader.GetValue(1),
                                reader.IsDBNull(2) ? null : (byte[])reader.GetValue(2)));
                        }
                    }

                    command.Parameters.Clear();
                    command.CommandText = "UPDATE [USER_T] SET [USRPIN] = @pinBinary, [DURESSPIN] = @duressPinBinary WHERE [CFGRECID] = @deviceIdentifier AND [USERRIF] = @userIndex";
                    command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                    var parameterUserIndex = command.AddParameter("userIndex", DbType.Int32);
                    var parameterPinBinary = command.AddParameter("pinBinary", DbType.Binary, 16);
                    var parameterDuressPinBinary = command.AddParameter("duressPinBinary", DbType.Binary, 16);
                    // Existing PINs are padded with trailing zeros. Example: a panel length of 4
                    // and a shared length of 6 give the suffix "00", so 1234 becomes 123400.
                    var pinSuffix = new string('0', m_Settings.PinLength - currentPinLength);
                    foreach (var userInfo in userInfos)
                    {
                        parameterUserIndex.Value = userInfo.Item1;
                        parameterPinBinary.Value = AddPinSegment(userInfo.Item2, pinSuffix) ?? (object)DBNull.Value;
                        parameterDuressPinBinary.Value = AddPinSegment(userInfo.Item3, pinSuffix) ?? (object)DBNull.Value;
                        command.ExecuteNonQuery();
                    }
                }
            }

            // Runs even when no PIN was widened, so the panel's PIN length and duress mode always
            // follow the shared settings after a forced check.
            using (var command = cn.CreateCommand())
            {
                command.CommandText = "UPDATE [DevComUserRange] SET [PIN_LENGTH] = @pinLength, [DURESS] = @level WHERE [ID_DEVICE] = @deviceIdentifier;" +
                    " INSERT INTO [DevComUserRange] ([ID_DEVICE], [PIN_LENGTH], [DURESS]) SELECT @deviceIdentifier, @pinLength, @level WHERE NOT EXISTS (SELECT 1 FROM [DevComUserRange] WHERE [ID_DEVICE] = @deviceIdentifier)";
                command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                command.AddParameter("pinLength", DbType.Int32).Value = m_Settings.PinLength;
                command.AddParameter("level", DbType.Int32).Value = (int)duress;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The panel's shared user records from the lowest shared number.
        /// </summary>
        private void UpdateExistingUsers(DbSession cn, ICollection<int> updateUsers, IDictionary<int, int> pinUpdateUsers)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = "SELECT [DEVICE_NO] FROM [DEF_CON] WHERE [PANEL_ID] = @deviceIdentifier AND [DEVICE_NO] >= @lowestUserIndex";
                command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                command.AddParameter("lowestUserIndex", DbType.Int32).Value = m_Settings.MinimumUserNumber;
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var userIndex = reader.GetInt32(0);
                        if (m_Users.ContainsKey(userIndex))
                        {
                            pinUpdateUsers.Add(userIndex, userIndex);
                        }
                        else
                        {
                            updateUsers.Add(userIndex);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The panel's users that are no longer shared lose their shared records, in batches of at
        /// most 1000 per statement.
        /// </summary>
        private void DeleteSharedRecords(DbSession cn, IEnumerable<int> userIndexes)
        {
            RunInBatches(cn, userIndexes, "DELETE FROM [DEF_CON] WHERE [PANEL_ID] = @deviceIdentifier AND [DEVICE_NO] IN ({0})", command => command.ExecuteNonQuery(), true);
        }

        /// <summary>
        /// The panel's shared users are read back and handed to insertUser, each then holding its
        /// PIN in the shared list (usersWithPins).
        /// </summary>
        private void UpdateUserCommonUsersTable(DbSession cn, IEnumerable<int> userIndexes, IDictionary<int, int> usersWithPins)
        {
            RunInBatches(cn, userIndexes, "SELECT " + SharedUserColumns + " FROM [DEF_CON] WHERE [PANEL_ID] = @deviceIdentifier AND [DEVICE_NO] IN ({0})", command =>
            {
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var userIndex = reader.GetInt32(0);
                        m_InsertUser(userIndex, new SharedUserRecord(m_PocketCipher, reader));
                        usersWithPins[userIndex] = userIndex;
                    }
                }
            }, false);
        }

        private int DeleteCommonUserRecords(DbSession cn)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = "DELETE FROM [DEF_CON] WHERE [PANEL_ID] = @deviceIdentifier AND [DEVICE_NO] < @lowPocketIndex";
                command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                command.AddParameter("lowPocketIndex", DbType.Int32).Value = m_Settings.MinimumUserNumber;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The users whose PIN the shared user now holds lose theirs on the panel.
        /// </summary>
        private void UpdatePinUserPinTable(DbSession cn, IEnumerable<KeyValuePair<int, int>> usersWithPins)
        {
            RunInBatches(cn, usersWithPins.Select(_ => _.Value), "UPDATE [USER_T] SET [USRPIN] = NULL, [DURESSPIN] = NULL WHERE [CFGRECID] = @deviceIdentifier AND [USERRIF] IN ({0})", command => command.ExecuteNonQuery(), false);
        }

        /// <summary>
        /// The panel's shared range starts at the shared minimum user number (CommonUserDetach reads it back).
        /// </summary>
        private void WriteUserNumberLimit(DbSession cn)
        {
            using (var command = cn.CreateCommand())
            {
                command.CommandText = "UPDATE [DevComUserRange] SET [MIN_USER_NO] = @minimumUserNumber WHERE [ID_DEVICE] = @deviceIdentifier;" +
                    " INSERT INTO [DevComUserRange] ([ID_DEVICE], [MIN_USER_NO]) SELECT @deviceIdentifier, @minimumUserNumber WHERE NOT EXISTS (SELECT 1 FROM [DevComUserRange] WHERE [ID_DEVICE] = @deviceIdentifier)";
                command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
                command.AddParameter("minimumUserNumber", DbType.Int32).Value = m_Settings.MinimumUserNumber;
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// All checks run for a user before its record is written, as PanelRecordWriter checks a
        /// new one. A failure throws mid-loop, and the surrounding transaction discards the rows
        /// already written.
        /// </summary>
        private void UpdatePinPrivileges(DeviceConfigReader device, DbSession cn, IDictionary<int, int> usersWithPins)
        {
            var deviceIdentifiers = new[] { m_DeviceIdentifier };
            using (var command = cn.CreateCommand())
            using (var codeChecker = new FieldWriter(m_PocketCipher, cn, deviceIdentifiers))
            using (var cardChecker = new SlotChecker(cn, deviceIdentifiers))
            {
                command.CommandText = "UPDATE [DEF_CON] SET [DEF_NAME] = @DEF_NAME, [REMARK] = @REMARK, [LONGITUDE] = @LONGITUDE, [LATITUDE] = @LATITUDE, [ALT] = @ALT," +
                    " [SOURCE] = @SOURCE, [SOURCE_NO] = @SOURCE_NO, [SOURCE1] = @SOURCE1, [SOURCE2] = @SOURCE2, [SOURCE3] = @SOURCE3, [SOURCE4] = @SOURCE4, [ROOM] = @ROOM," +
                    " [AREA] = @AREA, [ADDRESS] = @ADDRESS, [RESIDENT] = @RESIDENT, [AREA_NO] = @AREA_NO, [TEL] = @TEL, [CERT_NO] = @CERT_NO, [PROVIDER] = @PROVIDER, [CERT] = @CERT" +
                    " WHERE [PANEL_ID] = @PANEL_ID AND [DEVICE_NO] = @DEVICE_NO";
                command.AddParameter("@PANEL_ID", DbType.Int32).Value = m_DeviceIdentifier;
                var parameterUserIndex = command.AddParameter("@DEVICE_NO", DbType.Int32);
                foreach (var userWithPin in usersWithPins)
                {
                    var user = m_Users[userWithPin.Key];
                    var pinValue = UserDataAccessor.chh(user);
                    var secondCode = UserDataAccessor.chj(user);
                    var card = UserDataAccessor.chi(user);
                    if (!codeChecker.IsCodeAvailable(pinValue, device.GetDuress(), userWithPin.Value) || !codeChecker.IsSecondCodeAvailable(secondCode, device.GetDuress(), userWithPin.Value))
                    {
                        throw new NotSupportedException(string.Format("The PIN of common user {0} can't be used on the panel.", userWithPin.Key));
                    }

                    if (!string.IsNullOrEmpty(card) && cardChecker.IsUsedByOtherUser(card, userWithPin.Value))
                    {
                        throw new NotSupportedException(string.Format("The card {0} of common user {1} is used on the panel.", card, userWithPin.Key));
                    }

                    parameterUserIndex.Value = userWithPin.Value;
                    SetParameter(command, "@DEF_NAME", DbType.String, UserDataAccessor.cgv(user));
                    SetParameter(command, "@REMARK", DbType.String, UserDataAccessor.cgw(user));
                    SetParameter(command, "@LONGITUDE", DbType.String, UserDataAccessor.cgx(user));
                    SetParameter(command, "@LATITUDE", DbType.String, UserDataAccessor.cgy(user));
                    SetParameter(command, "@ALT", DbType.String, UserDataAccessor.cgz(user));
                    SetParameter(command, "@SOURCE", DbType.String, UserDataAccessor.cha(user));
                    SetParameter(command, "@SOURCE_NO", DbType.String, UserDataAccessor.chb(user));
                    SetParameter(command, "@SOURCE1", DbType.String, UserDataAccessor.chc(user));
                    SetParameter(command, "@SOURCE2", DbType.String, UserDataAccessor.chd(user));
                    SetParameter(command, "@SOURCE3", DbType.String, UserDataAccessor.che(user));
                    SetParameter(command, "@SOURCE4", DbType.String, UserDataAccessor.chf(user));
                    SetParameter(command, "@ROOM", DbType.String, UserDataAccessor.chg(user));
                    // Only the encrypted forms of the two codes are written; a null code is stored
                    // as NULL.
                    SetParameter(command, "@AREA", DbType.Binary, pinValue == null ? null : m_PocketCipher.EncryptData(pinValue));
                    SetParameter(command, "@ADDRESS", DbType.String, card);
                    SetParameter(command, "@RESIDENT", DbType.Int32, UserDataAccessor.dod(user));
                    SetParameter(command, "@AREA_NO", DbType.Binary, secondCode == null ? null : m_PocketCipher.EncryptData(secondCode));
                    SetParameter(command, "@TEL", DbType.Boolean, UserDataAccessor.doe(user));
                    SetParameter(command, "@CERT_NO", DbType.Boolean, UserDataAccessor.dof(user));
                    SetParameter(command, "@PROVIDER", DbType.Boolean, UserDataAccessor.doh(user));
                    SetParameter(command, "@CERT", DbType.Int32, UserDataAccessor.dog(user));
                    command.ExecuteNonQuery();
                }
            }
        }

        private static void SetParameter(IDbCommand command, string name, DbType type, object value)
        {
            var parameter = command.Parameters.Contains(name) ? (IDbDataParameter)command.Parameters[name] : command.AddParameter(name, type);
            parameter.Value = value ?? DBNull.Value;
        }

        /// <summary>
        /// Runs query ({0}: @userIndexN) for the user indexes in batches of at most 1000, with one
        /// named parameter per index; checked indexes are refused (user 1) before their batch runs.
        /// </summary>
        private void RunInBatches(DbSession cn, IEnumerable<int> userIndexes, string query, Action<IDbCommand> run, bool check)
        {
            using (var command = cn.CreateCommand())
            {
                var parameterNames = new List<string>();
                foreach (var userIndex in userIndexes)
                {
                    if (check)
                    {
                        DeviceConfigReader.ThrowIfFlagged(userIndex);
                    }

                    var parameterName = $"@userIndex{parameterNames.Count}";
                    parameterNames.Add(parameterName);
                    command.AddParameter(parameterName, DbType.Int32).Value = userIndex;
                    if (parameterNames.Count >= 1000)
                    {
                        Run(command, query, parameterNames, run);
                    }
                }

                if (parameterNames.Count > 0)
                {
                    Run(command, query, parameterNames, run);
                }
            }
        }

        private void Run(IDbCommand command, string query, List<string> parameterNames, Action<IDbCommand> run)
        {
            command.AddParameter("deviceIdentifier", DbType.Int32).Value = m_DeviceIdentifier;
            command.CommandText = string.Format(query, string.Join(",", parameterNames));
            run(command);
            // Names restart at userIndex0 after each batch, so clearing both lists together keeps
            // the names and the values in step.
            command.Parameters.Clear();
            parameterNames.Clear();
        }

        /// <summary>
        /// A shared user record read back from DEF_CON, by the property ids UserDataAccessor reads
        /// (the two codes decrypted).
        /// </summary>
        private sealed class SharedUserRecord : IUdCommonUserData
        {
            private readonly Dictionary<int, object> m_Properties = new Dictionary<int, object>();
            private readonly Dictionary<int, object> m_CustomProperties = new Dictionary<int, object>();

            internal SharedUserRecord(IUdPocketCipher cipher, IDataRecord record)
            {
                Add(m_Properties, 1004, record, "DEF_NAME");
                Add(m_Properties, 1005, record, "REMARK");
                Add(m_Properties, 1003, record, "LONGITUDE");
                Add(m_Properties, 1006, record, "LATITUDE");
                Add(m_Properties, 1007, record, "ALT");
                Add(m_Properties, 1008, record, "SOURCE");
                Add(m_Properties, 1009, record, "SOURCE_NO");
                Add(m_Properties, 1010, record, "SOURCE1");
                Add(m_Properties, 1011, record, "SOURCE2");
                Add(m_Properties, 2003, record, "SOURCE3");
                Add(m_Properties, 1012, record, "SOURCE4");
                Add(m_Properties, 2002, record, "ADDRESS");
                Add(m_Properties, 2006, record, "TEL");
                Add(m_Properties, 2005, record, "CERT_NO");
                Add(m_Properties, 2004, record, "PROVIDER");
                Add(m_CustomProperties, 1001, record, "RESIDENT");
                Add(m_CustomProperties, 1003, record, "CERT");
                var area = record.GetOrdinal("AREA");
                if (!record.IsDBNull(area))
                {
                    m_Properties[2001] = cipher.DecryptData((byte[])record.GetValue(area));
                }

                var areaNo = record.GetOrdinal("AREA_NO");
                if (!record.IsDBNull(areaNo))
                {
                    m_CustomProperties[1000] = cipher.DecryptData((byte[])record.GetValue(areaNo));
                }
            }

            public object GetProperty(bool custom, int id)
            {
                return (custom ? m_CustomProperties : m_Properties).TryGetValue(id, out var value) ? value : null;
            }

            private static void Add(Dictionary<int, object> properties, int id, IDataRecord record, string column)
            {
                var ordinal = record.GetOrdinal(column);
                if (!record.IsDBNull(ordinal))
                {
                    properties[id] = record.GetValue(ordinal);
                }
            }
        }
    }
}
