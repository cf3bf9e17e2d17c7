/*
 * Checks a device's panel settings against the requested common-user settings, and in force mode
 * rewrites PIN lengths and duress in the database. It then sorts the device's user rows into users
 * the caller supplied and users it did not, and brings those rows into line with the caller's
 * data. Every step runs in one DbTransactionScope, which is committed only after all steps return.
 * An exception from any validation step leaves the scope uncommitted. Rows are sorted by their
 * index column against the keys of the users dictionary. The resulting uid sets then drive either
 * a remap pass or a load pass.
 */
namespace EvteTix.ConfigurationControl.Helpers.CommonUsers
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Text;
    using UdPluginApi.Framework;
    using UdPluginApi.Utilities.CommonUsers;
    using ZalvaRel.Configuration;
    using ZalvaRel.Extensions;

    /// <summary>
    /// To execute the assign of common user.
    /// </summary>
    public class CommonUserAssign
    {
        /// <summary>
        /// Device whose rows every command filters on; it is bound to each command's device
        /// parameter.
        /// </summary>
        private readonly int deviceContextIdentifier;
        private readonly IUdDbConnectionFactory dbConnectionFactory;
        private readonly bool force;
        private readonly IUdCommonUsersSettings settings;
        /// <summary>
        /// Caller's user data, keyed by the index column read in the three-argument AddMissingUser;
        /// RemapUserIndex reads entries by those same keys.
        /// </summary>
        private readonly IDictionary<int, IUdCommonUserData> users;
        /// <summary>
        /// May be null. A null delegate forces Execute into the remap branch even when no rows
        /// matched.
        /// </summary>
        private readonly Action<int, IUdCommonUserData> insertUser;
        private readonly UdPluginApi.Utilities.IUdPocketCipher pocketCipher;
        private readonly TypeMaker typeMaker;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonUserAssign"/> class.
        /// </summary>
        /// <param name="deviceIdentifier">The identifier of the BraleNix device.</param>
        /// <param name="dbConnectionFactory">The database connection factory object.</param>
        /// <param name="settings">The settings to assign.</param>
        /// <param name="pocketCipher">The pocket cipher encontroller.</param>
        /// <param name="typeMaker">The object to create instance of each extended field.</param>
        /// <param name="force">True, if user previous setting will be discarded, otherwise false.</param>
        /// <param name="users">The list of users keyed by unique-id.</param>
        /// <param name="insertUser">The delegate to insert a new user.</param>
        public CommonUserAssign(
            int deviceIdentifier,
            IUdDbConnectionFactory dbConnectionFactory,
            IUdCommonUsersSettings settings,
            UdPluginApi.Utilities.IUdPocketCipher pocketCipher,
            TypeMaker typeMaker,
            bool force,
            IDictionary<int, IUdCommonUserData> users,
            Action<int, IUdCommonUserData> insertUser)
        {
            this.deviceContextIdentifier = deviceIdentifier;
            this.dbConnectionFactory = dbConnectionFactory;
            this.force = force;
            this.settings = settings;
            this.users = users;
            this.insertUser = insertUser;
            this.pocketCipher = pocketCipher;
            this.typeMaker = typeMaker;
        }

        /// <summary>
        /// Executes the assign of common user.
        /// </summary>
        public void Execute()
        {
            using (DbTransactionScope transaction = new DbTransactionScope(this.dbConnectionFactory))
            {
                // Configuration is read through the same transaction, so later checks see values
                // written earlier in this scope.
                PanelConfiguration settingAwared = new PanelConfiguration(transaction, this.deviceContextIdentifier);

                // Rejects the request when the requested minimum user number is above the panel's
                // loaded value, or when the panel variant is below 4000.
                if (this.settings.MinimumUserNumber > settingAwared.LoadIntegerValue() ||
                    settingAwared.GetVariant() < 4000)
                {
                    throw new NotSupportedException(ResourceStrings.GetText10());
                }

                // Force mode validates and rewrites panel PIN and duress settings. Otherwise the
                // settings must already match the panel exactly, and nothing is written here.
                if (this.force)
                {
                    this.SaveSetting(settingAwared, transaction);
                }
                else
                {
                    this.SaveSetting(settingAwared);
                }

                // missingUsers collects uids whose index is absent from users. moveUsers maps a
                // present index to its uid, and the branch below is chosen from what these hold.
                HashSet<int> missingUsers = new HashSet<int>();
                Dictionary<int, int> moveUsers = new Dictionary<int, int>();
                this.AddMissingUser(transaction, missingUsers, moveUsers);
                // The remap branch runs when at least one row matched a supplied user, or when
                // there is no insertUser delegate to load rows into.
                if (moveUsers.Count > 0 || this.insertUser == null)
                {
                    // The batched command runs over the unmatched uids first. Then the purge and
                    // the remap of matched rows run, and last the bulk parameter update with the
                    // minimum user number.
                    this.AddMissingUser(transaction, missingUsers);
                    this.PurgeUserNoIukBuffer(transaction);
                    this.RemapUserIndex(settingAwared, transaction, moveUsers);
                    BulkParameterUpdater.UpdateValue(transaction, this.deviceContextIdentifier, this.settings.MinimumUserNumber);
                }
                else
                {
                    // Here moveUsers is empty, so LoadMissingUsers is the only thing that can fill
                    // it. The field update and SetInBatches run only if loading added entries.
                    if (missingUsers.Count > 0)
                    {
                        this.LoadMissingUsers(transaction, missingUsers, moveUsers);
                        if (moveUsers.Count > 0)
                        {
                            this.UpdateNewUserField(transaction, moveUsers);
                            BulkParameterUpdater.SetInBatches(transaction, this.deviceContextIdentifier, moveUsers.Keys);
                        }
                    }
                }

                // Reached only when no step above threw, so every write in this scope is committed
                // together.
                transaction.Commit();
            }
        }

        /// <summary>
        /// Maps the plugin API duress enum to the local Duress type. Any value not listed,
        /// including the API's None, falls to Duress.None, and callers treat that as unsupported.
        /// </summary>
        private static Duress GetDuressSetting(UdPluginApi.Utilities.CommonUsers.UdCommonUsers.Duress duress)
        {
            switch (duress)
            {
                case UdPluginApi.Utilities.CommonUsers.UdCommonUsers.Duress.Disable:
                    return Duress.Disable;

                case UdPluginApi.Utilities.CommonUsers.UdCommonUsers.Duress.IncLastDigit:
                    return Duress.IncLastDigit;

                case UdPluginApi.Utilities.CommonUsers.UdCommonUsers.Duress.AddLastDigit:
                    return Duress.AddLastDigit;

                case UdPluginApi.Utilities.CommonUsers.UdCommonUsers.Duress.AddFirstDigit:
                    return Duress.AddFirstDigit;

                default:
                    return Duress.None;
            }
        }

        /// <summary>
        /// Validation-only check used when force is false. Example: the panel has duress
        /// IncLastDigit and PIN length 6, so the settings must also say IncLastDigit and 6, or this
        /// throws. A settings duress of None is rejected outright. A panel PIN length below 4 is
        /// rejected even if the settings match it.
        /// </summary>
        private void SaveSetting(PanelConfiguration settingAwared)
        {
            Duress duress = settingAwared.GetDuress();
            if (this.settings.Duress == UdPluginApi.Utilities.CommonUsers.UdCommonUsers.Duress.None ||
                duress != GetDuressSetting(this.settings.Duress))
            {
                throw new NotSupportedException(ResourceStrings.GetText05());
            }

            int pinLength = settingAwared.GetPinLength();
            if (pinLength < 4 || pinLength != this.settings.PinLength)
            {
                throw new NotSupportedException(ResourceStrings.GetText07());
            }
        }

        /// <summary>
        /// Re-encrypts a PIN with a suffix appended to its plaintext. Example: a cipher of "1234"
        /// with suffix "00" becomes the cipher of "123400". A null cipher stays null, so an empty
        /// column is written back as DBNull.
        /// </summary>
        private byte[] ExtendPinCode(byte[] cipher, string suffix)
        {
            // nothing to extend without a cipher
            if (cipher == null)
            {
                return null;
            }

            // otherwise, decrypt the cipher, and encrypt the new value
            return this.pocketCipher.EncryptData(this.pocketCipher.DecryptData(cipher) + suffix);
        }

        /// <summary>
        /// Force-mode path. The mapped duress must be a defined value other than None, and the new
        /// PIN length must be 4 to 10. The new length may not be shorter than the panel's current
        /// one. An equal length skips the rewrite, but the duress update at the end still runs.
        /// </summary>
        private void SaveSetting(PanelConfiguration setting, DbTransactionScope transaction)
        {
            Duress duress = GetDuressSetting(this.settings.Duress);
            if (duress == Duress.None || !Enum.IsDefined(typeof(Duress), duress))
            {
                throw new NotSupportedException(ResourceStrings.GetText04());
            }

            if (this.settings.PinLength < 4 || this.settings.PinLength > 10)
            {
                throw new NotSupportedException(ResourceStrings.GetText11());
            }

            int oldPinLength = setting.GetPinLength();
            if (this.settings.PinLength < oldPinLength)
            {
                throw new NotSupportedException(ResourceStrings.GetText07());
            }

            // PINs are rewritten only when the length grows.
            if (this.settings.PinLength > oldPinLength)
            {
                IDbCommand command = transaction.CreateCommand();
                try
                {
                    // Sends the new PIN length for the device before the existing PINs are read
                    // back.
                    command.CommandText = StringLookup.Lookup(653533414);
                    command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = this.deviceContextIdentifier;
                    command.AddParameter(StringLookup.Lookup(653535010), DbType.Int32).Value = this.settings.PinLength;
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();

                    // Each entry holds a uid and its two 16-byte PIN ciphers, either of which may
                    // be null.
                    List<Tuple<int, byte[], byte[]>> pinCodes = new List<Tuple<int, byte[], byte[]>>();
                    command.CommandText = StringLookup.Lookup(653535024);
                    command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = this.deviceContextIdentifier;
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        int fieldUid = reader.GetOrdinal(StringLookup.Lookup(653535070)),
                            fieldPin = reader.GetOrdinal(StringLookup.Lookup(653562443)),
                            fieldPinA = reader.GetOrdinal(StringLookup.Lookup(653562615));
                        while (reader.Read())
                        {
                            // A buffer is allocated only for non-null columns, which keeps
                            // database NULL apart from real data. GetBytes then copies 16 bytes
                            // into each buffer.
                            Tuple<int, byte[], byte[]> pinCode = new Tuple<int, byte[], byte[]>(
                                reader.GetInt32(fieldUid),
                                reader.IsDBNull(fieldPin) ? null : new byte[16],
                                reader.IsDBNull(fieldPinA) ? null : new byte[16]);
                            if (pinCode.Item2 != null)
                            {
                                reader.GetBytes(fieldPin, 0, pinCode.Item2, 0, 16);
                            }

                            if (pinCode.Item3 != null)
                            {
                                reader.GetBytes(fieldPinA, 0, pinCode.Item3, 0, 16);
                            }

                            // All rows are collected while the reader is open. The update below
                            // reuses the same command object, and it runs only after the reader's
                            // using block has closed it.
                            pinCodes.Add(pinCode);
                        }
                    }

                    // Re-schema the pin codes
                    command.Parameters.Clear();
                    command.CommandText = StringLookup.Lookup(653535145);
                    // These parameters are created once and reassigned per row, so each
                    // ExecuteNonQuery sends the current row's values.
                    IDbDataParameter uid = command.AddParameter(StringLookup.Lookup(653559759), DbType.Int32),
                        pin0 = command.AddParameter(StringLookup.Lookup(653535222), DbType.Binary, 16),
                        pin1 = command.AddParameter(StringLookup.Lookup(653535177), DbType.Binary, 16);
                    // Padding is one '0' per added digit. Example: going from length 4 to 6 gives
                    // the suffix "00".
                    string suffix = new string('0', this.settings.PinLength - oldPinLength);
                    foreach (Tuple<int, byte[], byte[]> item in pinCodes)
                    {
                        // Rows with neither PIN set have nothing to extend and get no update.
                        if (item.Item2 == null && item.Item3 == null)
                        {
                            continue;
                        }

                        byte[] cipher0 = this.ExtendPinCode(item.Item2, suffix);
                        byte[] cipher1 = this.ExtendPinCode(item.Item3, suffix);
                        uid.Value = item.Item1;
                        pin0.Value = (object)cipher0 ?? DBNull.Value;
                        pin1.Value = (object)cipher1 ?? DBNull.Value;
                        command.ExecuteNonQuery();
                    }
                }
                finally
                {
                    command?.Dispose();
                }
            }

            // For the already defined, update the duress property
            IDbCommand setDuress = transaction.CreateCommand();
            try
            {
                setDuress.CommandText = StringLookup.Lookup(653535199);
                setDuress.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = this.deviceContextIdentifier;
                setDuress.AddParameter(StringLookup.Lookup(653534744), DbType.Int32).Value = (int)duress;
                setDuress.ExecuteNonQuery();
            }
            finally
            {
                setDuress?.Dispose();
            }
        }

        /// <summary>
        /// Runs one query for the device with the minimum user number and sorts each returned row
        /// by its index. Dictionary.Add throws if two rows share an index, which aborts Execute
        /// before commit.
        /// </summary>
        private void AddMissingUser(DbTransactionScope transaction, ICollection<int> missingUsers, IDictionary<int, int> moveUsers)
        {
            IDbCommand command = transaction.CreateCommand();
            try
            {
                command.CommandText = StringLookup.Lookup(653534830);
                command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = this.deviceContextIdentifier;
                command.AddParameter(StringLookup.Lookup(653534167), DbType.Int32).Value = this.settings.MinimumUserNumber;
                using (IDataReader reader = command.ExecuteReader())
                {
                    int fieldUid = reader.GetOrdinal(StringLookup.Lookup(653535070)),
                        fieldId = reader.GetOrdinal(StringLookup.Lookup(653572441));
                    while (reader.Read())
                    {
                        int uid = reader.GetInt32(fieldUid),
                            index = reader.GetInt32(fieldId);
                        if (!this.users.ContainsKey(index))
                        {
                            missingUsers.Add(uid);
                        }
                        else
                        {
                            moveUsers.Add(index, uid);
                        }
                    }
                }
            }
            finally
            {
                command?.Dispose();
            }
        }

        /// <summary>
        /// Runs the batched command over the given uids, 1000 parameters per statement. Parameter
        /// names come from the list position, so they restart at 0 for each batch. Example: 2500
        /// uids give statements of 1000, 1000 and then 500 after the loop. Empty input executes
        /// nothing. ThrowIfFlagged is called on each uid before it is added, so a throw stops the
        /// loop part way and the scope is left uncommitted.
        /// </summary>
        private void AddMissingUser(DbTransactionScope transaction, IEnumerable<int> missingUsers)
        {
            using (IDbCommand command = transaction.CreateCommand())
            {
                List<string> removeList = new List<string>();
                foreach (int uid in missingUsers)
                {
                    PanelConfiguration.ThrowIfFlagged(uid);
                    // The name is formatted from the current list count, so it stays unique within
                    // the batch being built.
                    string id = string.Format(StringLookup.Lookup(653533959), removeList.Count);
                    removeList.Add(id);
                    command.AddParameter(id, DbType.Int32).Value = uid;
                    if (removeList.Count >= 1000)
                    {
                        command.CommandText = string.Format(StringLookup.Lookup(653534862), string.Join(StringLookup.Lookup(653534089), removeList));
                        command.ExecuteNonQuery();
                        command.Parameters.Clear();
                        removeList.Clear();
                    }
                }

                // Sends the partial last batch that the in-loop 1000 threshold did not reach.
                if (removeList.Count > 0)
                {
                    command.CommandText = string.Format(StringLookup.Lookup(653534862), string.Join(StringLookup.Lookup(653534089), removeList));
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                }
            }
        }

        /// <summary>
        /// Uses the same 1000-per-statement batching as AddMissingUser. Each batch's command is
        /// handed to CommonUserData.LoadUsers together with insertUser and moveUsers, and LoadUsers
        /// runs and reads it.
        /// </summary>
        private void LoadMissingUsers(DbTransactionScope transaction, IEnumerable<int> missingUsers, IDictionary<int, int> moveUsers)
        {
            using (IDbCommand command = transaction.CreateCommand())
            {
                List<string> removeList = new List<string>();
                foreach (int uid in missingUsers)
                {
                    string id = string.Format(StringLookup.Lookup(653533959), removeList.Count);
                    removeList.Add(id);
                    command.AddParameter(id, DbType.Int32).Value = uid;
                    if (removeList.Count >= 1000)
                    {
                        command.CommandText = string.Format(StringLookup.Lookup(653534967), string.Join(StringLookup.Lookup(653534089), removeList));
                        CommonUserData.LoadUsers(this.pocketCipher, this.typeMaker, this.insertUser, command, moveUsers);
                        // Parameters are cleared after each batch, so the next batch again starts
                        // its names at 0.
                        command.Parameters.Clear();
                        removeList.Clear();
                    }
                }

                if (removeList.Count > 0)
                {
                    command.CommandText = string.Format(StringLookup.Lookup(653534967), string.Join(StringLookup.Lookup(653534089), removeList));
                    CommonUserData.LoadUsers(this.pocketCipher, this.typeMaker, this.insertUser, command, moveUsers);
                    command.Parameters.Clear();
                }
            }
        }

        /// <summary>
        /// Executes one statement for the device and the minimum user number and returns the
        /// affected row count. Execute ignores that count.
        /// </summary>
        private int PurgeUserNoIukBuffer(DbTransactionScope transaction)
        {
            using (IDbCommand command = transaction.CreateCommand())
            {
                command.CommandText = StringLookup.Lookup(653534522);
                command.AddParameter(StringLookup.Lookup(653557873), DbType.Int32).Value = this.deviceContextIdentifier;
                command.AddParameter(StringLookup.Lookup(653534167), DbType.Int32).Value = this.settings.MinimumUserNumber;
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The first code must be exactly the panel PIN length and must pass
        /// IsNumberAvailableAnyOrder. The second code must be that length and must pass
        /// IsNumberAvailable. A missing second code is allowed except for index 1. Each failure
        /// throws with the index in its message.
        /// </summary>
        private void CheckPinCode(PanelConfiguration setting, EncryptedLookup params0, string onDuress, string open, int index)
        {
            if (onDuress != null)
            {
                if (onDuress.Length != setting.GetPinLength() || !params0.IsNumberAvailableAnyOrder(onDuress, setting.GetDuress(), index))
                {
                    throw new NotSupportedException(string.Format(ResourceStrings.GetText06(), index));
                }
            }

            if (open != null)
            {
                if (open.Length != setting.GetPinLength() || !params0.IsNumberAvailable(open, setting.GetDuress(), index))
                {
                    throw new NotSupportedException(string.Format(ResourceStrings.GetText08(), index));
                }
            }
            else
            {
                if (index == 1)
                {
                    throw new NotSupportedException(ResourceStrings.GetText09());
                }
            }
        }

        /// <summary>
        /// Null or empty codes are skipped. Otherwise the code is rejected when the lookup already
        /// holds it for a different set than uid. uid here receives the users key passed by
        /// RemapUserIndex.
        /// </summary>
        private void SelectDuplicate(IdLookup rfidMap, string code, int uid)
        {
            if (string.IsNullOrEmpty(code))
            {
                return;
            }

            if (rfidMap.ExistsInSet(code, uid))
            {
                throw new NotSupportedException(string.Format(ResourceStrings.GetText03(), code, uid));
            }
        }

        /// <summary>
        /// Same batching as the other bulk methods, but it binds each pair's Value, which is the
        /// uid, and ignores the index key.
        /// </summary>
        private void UpdateNewUserField(DbTransactionScope transaction, IEnumerable<KeyValuePair<int, int>> missingUsers)
        {
            using (IDbCommand command = transaction.CreateCommand())
            {
                List<string> removeList = new List<string>();
                foreach (KeyValuePair<int, int> user in missingUsers)
                {
                    string id = string.Format(StringLookup.Lookup(653533959), removeList.Count);
                    removeList.Add(id);
                    command.AddParameter(id, DbType.Int32).Value = user.Value;
                    if (removeList.Count >= 1000)
                    {
                        command.CommandText = string.Format(StringLookup.Lookup(653534625), string.Join(StringLookup.Lookup(653534089), removeList));
                        command.ExecuteNonQuery();
                        command.Parameters.Clear();
                        removeList.Clear();
                    }
                }

                if (removeList.Count > 0)
                {
                    command.CommandText = string.Format(StringLookup.Lookup(653534625), string.Join(StringLookup.Lookup(653534089), removeList));
                    command.ExecuteNonQuery();
                    command.Parameters.Clear();
                }
            }
        }

        /// <summary>
        /// Both lookups are built for this one device within the transaction. They are disposed
        /// before the command is.
        /// </summary>
        private void RemapUserIndex(PanelConfiguration setting, DbTransactionScope transaction, IEnumerable<KeyValuePair<int, int>> moveUsers)
        {
            int[] deviceIds = new int[] { this.deviceContextIdentifier };
            using (IDbCommand command = transaction.CreateCommand())
            {
                using (IdLookup commonUserIndex = new IdLookup(transaction, deviceIds))
                {
                    using (EncryptedLookup params0 = new EncryptedLookup(this.pocketCipher, transaction, deviceIds))
                    {
                        command.Parameters.Clear();
                        command.CommandText = StringLookup.Lookup(653534662);
                        // One parameter set is created once and reassigned for every user. Column
                        // sizes are fixed here, for example 32 for each card text and 59 for
                        // caption.
                        IDbDataParameter id = command.AddParameter(StringLookup.Lookup(653559759), DbType.Int32),
                            rfid1 = command.AddParameter(StringLookup.Lookup(653540286), DbType.String, 32),
                            rfid2 = command.AddParameter(StringLookup.Lookup(653540237), DbType.String, 32),
                            rfid3 = command.AddParameter(StringLookup.Lookup(653540255), DbType.String, 32),
                            rfid4 = command.AddParameter(StringLookup.Lookup(653540335), DbType.String, 32),
                            rfid5 = command.AddParameter(StringLookup.Lookup(653540349), DbType.String, 32),
                            rfid6 = command.AddParameter(StringLookup.Lookup(653540337), DbType.String, 32),
                            rfid7 = command.AddParameter(StringLookup.Lookup(653540288), DbType.String, 32),
                            rfid8 = command.AddParameter(StringLookup.Lookup(653540305), DbType.String, 32),
                            facility = command.AddParameter(StringLookup.Lookup(653539878), DbType.String, 16),
                            safetyCode = command.AddParameter(StringLookup.Lookup(653539899), DbType.String, 20),
                            agc = command.AddParameter(StringLookup.Lookup(653539849), DbType.String, 16),
                            voc = command.AddParameter(StringLookup.Lookup(653577878), DbType.String, 16),
                            pinDbl = command.AddParameter(StringLookup.Lookup(653535222), DbType.Binary, 16),
                            caption = command.AddParameter(StringLookup.Lookup(653534081), DbType.String, 59),
                            language = command.AddParameter(StringLookup.Lookup(653539868), DbType.Int32),
                            pinAdn0 = command.AddParameter(StringLookup.Lookup(653539948), DbType.Binary, 16),
                            pinAdn0Op1 = command.AddParameter(StringLookup.Lookup(653539966), DbType.Boolean),
                            pinAdn0Op2 = command.AddParameter(StringLookup.Lookup(653539918), DbType.Boolean),
                            pinAdn0Op3 = command.AddParameter(StringLookup.Lookup(653539935), DbType.Boolean),
                            pinAdn0Format = command.AddParameter(StringLookup.Lookup(653540015), DbType.Int32);
                        foreach (KeyValuePair<int, int> user in moveUsers)
                        {
                            // Every key in moveUsers came from a users.ContainsKey check, so this
                            // indexer finds an entry.
                            IUdCommonUserData userData = this.users[user.Key];
                            string pinCode = CommonUserDataExtensions.GetText2001(userData);
                            string secondPinCode = CommonUserDataExtensions.GetTrimmedText1000(userData);
                            string cardCode = CommonUserDataExtensions.GetCardData2002(userData);
                            // Both validations run before any parameter is assigned, so a rejected
                            // user throws before its row is written. Rows already written stay
                            // uncommitted because Execute never reaches Commit.
                            this.SelectDuplicate(commonUserIndex, cardCode, user.Key);
                            this.CheckPinCode(setting, params0, pinCode, secondPinCode, user.Key);
                            // The update is bound to the uid, while the user data came from the
                            // index key.
                            id.Value = user.Value;
                            rfid1.Value = CommonUserDataExtensions.GetText1004(userData) ?? (object)DBNull.Value;
                            rfid2.Value = CommonUserDataExtensions.GetText1005(userData) ?? (object)DBNull.Value;
                            rfid3.Value = CommonUserDataExtensions.GetText1003(userData) ?? (object)DBNull.Value;
                            rfid4.Value = CommonUserDataExtensions.GetText1006(userData) ?? (object)DBNull.Value;
                            rfid5.Value = CommonUserDataExtensions.GetText1007(userData) ?? (object)DBNull.Value;
                            rfid6.Value = CommonUserDataExtensions.GetText1008(userData) ?? (object)DBNull.Value;
                            rfid7.Value = CommonUserDataExtensions.GetText1009(userData) ?? (object)DBNull.Value;
                            rfid8.Value = CommonUserDataExtensions.GetText1010(userData) ?? (object)DBNull.Value;
                            facility.Value = CommonUserDataExtensions.GetShortText1011(userData) ?? (object)DBNull.Value;
                            safetyCode.Value = CommonUserDataExtensions.GetShortText2003(userData) ?? (object)DBNull.Value;
                            agc.Value = CommonUserDataExtensions.GetShortText1012(userData) ?? (object)DBNull.Value;
                            voc.Value = CommonUserDataExtensions.GetShortText1003(userData) ?? (object)DBNull.Value;
                            // PIN plaintexts are stored only after pocketCipher encryption, and a
                            // null PIN becomes DBNull.
                            pinDbl.Value = pinCode == null ? (object)DBNull.Value : this.pocketCipher.EncryptData(pinCode);
                            caption.Value = cardCode ?? (object)DBNull.Value;
                            language.Value = CommonUserDataExtensions.GetNonZeroInt1001(userData) ?? (object)DBNull.Value;
                            pinAdn0.Value = secondPinCode == null ? (object)DBNull.Value : this.pocketCipher.EncryptData(secondPinCode);
                            pinAdn0Op1.Value = CommonUserDataExtensions.GetFlag2006(userData) ?? (object)DBNull.Value;
                            pinAdn0Op2.Value = CommonUserDataExtensions.GetFlag2005(userData) ?? (object)DBNull.Value;
                            pinAdn0Op3.Value = CommonUserDataExtensions.GetFlag2004(userData) ?? (object)DBNull.Value;
                            pinAdn0Format.Value = CommonUserDataExtensions.GetInt1003(userData) ?? (object)DBNull.Value;
                            command.ExecuteNonQuery();
                        }
                    }
                }
            }
        }
    }
}
