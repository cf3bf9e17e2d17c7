namespace ZENBEZA.ConfigurationControl.Helpers.CommonUsers
{
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;

    using UdPluginApi.Data;
    using UdPluginApi.Framework;
    using UdPluginApi.Utilities;
    using UdPluginApi.Utilities.CommonUsers;

    using ZalvaRel.Extensions;
    using ZalvaRel.IoC;

    /// <summary>
    /// Implements the update of the common user according to the requested user data.
    /// </summary>
    public class CommonUserUpdate
    {
        /// <summary>
        /// The common user's data on the devices' users it is (the columns CommonUserAssign writes it to).
        /// </summary>
        private const string UpdateUserSql =
            "update tZENBEZA_USER set CLogin = @TNAME, CFirstName = @TSURNAME, CLanguage = @TINITIALS, CMidName = @TIDENTIFICATION1, CLastName = @TIDENTIFICATION2, CAddr1 = @TIDENTIFICATION3, CAddr2 = @TTITLE, CTitle = @TADDRESS, CIssueCode = @TCITY, " +
            "UDField = @TPOSTALCODE, IDName = @TPHONE, CGender = @TFAX, CDuress = @VPOCKET_PIN_ENCRYPTED, CWinAcct = @TEMAIL, CSerialDataOutput = @TCARDCODE, IDSerOutputSettings = @TLANGUAGULARIO where ID_DEVICE in ({0}) and CAppID = @ID_USER_COMMON; ";

        /// <summary>
        /// Collection of devices where to create or update a common user.
        /// </summary>
        private readonly IDictionary<int, IUdContext> commonUserDevices;

        /// <summary>
        /// Identifier of the common user to be updated.
        /// </summary>
        private readonly int userIndex;

        /// <summary>
        /// Requested common user data.
        /// </summary>
        private readonly IUdCommonUserData userData;

        /// <summary>
        /// Pocket cipher for decoding the common user pin code.
        /// </summary>
        private readonly IUdPocketCipher pocketCipher;

        /// <summary>
        /// Initializes a new instance of the <see cref="CommonUserUpdate"/> class.
        /// </summary>
        /// <param name="commonUserDevices">
        /// Devices where the common user should be updated.
        /// </param>
        /// <param name="userIndex">
        /// The identifier.
        /// </param>
        /// <param name="userData">
        /// User data to be updated at the devices.
        /// </param>
        public CommonUserUpdate(IDictionary<int, IUdContext> commonUserDevices, int userIndex, IUdCommonUserData userData)
        {
            this.commonUserDevices = commonUserDevices;
            this.userIndex = userIndex;
            this.userData = userData;
            // The cipher is taken from the first device's context; with an empty dictionary it
            // stays null.
            this.pocketCipher = commonUserDevices.Values.Any() ? commonUserDevices.Values.First().Resolve<IUdPocketCipher>() : null;
        }

        /// <summary>
        /// Execute common user update.
        /// </summary>
        /// <returns>Returns the opened transaction.</returns>
        public IUdTransaction Execute()
        {
            bool success = false;
            // First() throws on an empty dictionary, so at least one device is required; that
            // device's connection factory is used for all writes.
            var firstDevice = this.commonUserDevices.Keys.First();
            var transaction = new DbTransactionScope(this.commonUserDevices[firstDevice].Resolve<IUdDbConnectionFactory>());

            try
            {
                this.UpdateUserData(transaction);
                BatchQueries.WriteBatch(transaction, this.userIndex, this.commonUserDevices.Keys);
                success = true;

                // On success the caller takes ownership of the transaction and must commit or
                // dispose it.
                return transaction;
            }
            finally
            {
                // Only a failed run disposes the transaction here, so a successful return hands it
                // over still open.
                if (!success)
                {
                    transaction.Dispose();
                }
            }
        }

        /// <summary>
        /// Update common user according to the requested user data.
        /// </summary>
        /// <param name="connection"> The connection.</param>
        private void UpdateUserData(DbTransactionScope connection)
        {
            string pin = CommonUserDataExtensions.GetFullText(this.userData);
            // User index 1 must have a PIN, while other users may leave it empty.
            if (this.userIndex == 1 && string.IsNullOrEmpty(pin))
            {
                throw new System.ArgumentException("ID_PINREQUIRED");
            }

            // Both validations run before any insert, so a rejected PIN or duplicate card data
            // writes nothing.
            this.ValidatePin(connection, pin);

            string cardData = CommonUserDataExtensions.GetFormattedCardData(this.userData);
            this.ValidatePerson(connection, cardData);

            System.Data.IDbCommand command = connection.CreateCommand();
            try
            {
                this.AssignParamsToCommand(command, pin, cardData);
                var groups = new List<string>();
                foreach (var commonUserDevice in this.commonUserDevices.Keys)
                {
                    // The name suffix is the current parameter count, which already includes the
                    // fixed user parameters, so names stay unique within one batch.
                    var parameterName = string.Format("@ID_DEVICE{0}", command.Parameters.Count);
                    groups.Add(parameterName);
                    command.AddParameter(parameterName, DbType.Int32).Value = commonUserDevice;

                    // Devices are sent in chunks whose size includes the fixed parameters; after
                    // each flush, parameters are cleared and the user parameters re-added so the
                    // next chunk starts clean.
                    if (command.Parameters.Count >= 1000)
                    {
                        // The user's rows on the matched devices take the user data, and one
                        // privilege row is inserted per matched device, taking that device's
                        // access level.
                        command.CommandText = string.Format(
                            UpdateUserSql + "insert into CDH_UCOM_PRIVILEGE(ID_USER_COMMON, TACCESSLEVEL)  select @ID_USER_COMMON, du.TACCESSLEVEL from DEVICE du where du.ID_DEVICE in ({0})",
                            string.Join(", ", groups));

                        command.ExecuteNonQuery();
                        command.Parameters.Clear();
                        groups.Clear();
                        this.AssignParamsToCommand(command, pin, cardData);
                    }
                }

                // Any remaining devices are written here; if the count landed exactly on a flush,
                // the list is empty and no extra insert runs.
                if (groups.Any())
                {
                    command.CommandText = string.Format(
                        UpdateUserSql + "insert into CDH_UCOM_PRIVILEGE(ID_USER_COMMON, TACCESSLEVEL)  select @ID_USER_COMMON, du.TACCESSLEVEL from DEVICE du where du.ID_DEVICE in ({0})",
                        string.Join(", ", groups));

                    command.ExecuteNonQuery();
                }
            }
            finally
            {
                if (command != null)
                {
                    command.Dispose();
                }
            }
        }

        /// <summary>
        /// Assigns parameters to command.
        /// </summary>
        /// <param name="command">
        /// The command.
        /// </param>
        /// <param name="pin">
        /// The pin.
        /// </param>
        /// <param name="cardData">
        /// The formatted card data.
        /// </param>
        private void AssignParamsToCommand(IDbCommand command, string pin, string cardData)
        {
            command.AddParameter("@ID_USER_COMMON", DbType.Int32).Value = this.userIndex;
            // Each value is bound to the column listed, so the column names do not match the
            // getter names; keep the pairs together when editing.
            command.AddParameter("@TNAME", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetNameText(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@TSURNAME", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetSurnameText(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@TINITIALS", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetFirstNameText(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@TIDENTIFICATION1", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetMiddleNameText(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@TIDENTIFICATION2", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetEmailText(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@TIDENTIFICATION3", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetPhoneText(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@TTITLE", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetAddressText(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@TADDRESS", DbType.String, 32).Value = (object)CommonUserDataExtensions.GetCityText(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@TCITY", DbType.String, 16).Value = (object)CommonUserDataExtensions.GetPostalCodeText(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@TPOSTALCODE", DbType.String, 20).Value = (object)CommonUserDataExtensions.GetCardNumberText(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@TPHONE", DbType.String, 16).Value = (object)CommonUserDataExtensions.GetCodeText(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@TFAX", DbType.String, 16).Value = (object)CommonUserDataExtensions.GetShortFirstNameText(this.userData) ?? System.DBNull.Value;
            // Only a null PIN stores DBNull. An empty string is still passed to EncryptData, and
            // that call requires a non-null cipher.
            command.AddParameter("@VPOCKET_PIN_ENCRYPTED", DbType.Binary, 16).Value = pin == null ? (object)System.DBNull.Value : this.pocketCipher.EncryptData(pin);
            command.AddParameter("@TEMAIL", DbType.String, 59).Value = (object)cardData ?? System.DBNull.Value;
            // The boxing cast with ?? only substitutes DBNull when the getter returns a nullable
            // with no value.
            command.AddParameter("@TCARDCODE", DbType.Int32).Value = (object)CommonUserDataExtensions.GetPinNumber(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@BYELLOWPASSAPB", DbType.Boolean).Value = (object)CommonUserDataExtensions.IsActiveFlag(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@BFINGERPRINT", DbType.Boolean).Value = (object)CommonUserDataExtensions.IsLockedFlag(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@BPALMPRINT", DbType.Boolean).Value = (object)CommonUserDataExtensions.IsAdminFlag(this.userData) ?? System.DBNull.Value;
            command.AddParameter("@TLANGUAGULARIO", DbType.Int32).Value = (object)CommonUserDataExtensions.GetBadgeNumber(this.userData) ?? System.DBNull.Value;
            ZENBEZA.Utilities.RemoteCredentials remoteCredentials = CommonUserDataExtensions.GetRemoteCredentials(this.userData);
            // When no remote credentials are set, the login, salt and hash all become DBNull
            // together.
            command.AddParameter("@TIDENREMOTE", DbType.String, 32).Value = (object)remoteCredentials?.Login ?? System.DBNull.Value;
            command.AddParameter("@VPASS_SALTREMOTE", DbType.Binary, 16).Value = (object)remoteCredentials?.Salt ?? System.DBNull.Value;
            command.AddParameter("@VPASS_HASHREMOTE", DbType.Binary, 32).Value = (object)remoteCredentials?.Hash ?? System.DBNull.Value;
        }

        /// <summary>
        /// Validates new desired pin code (if specified). Checks whether the pin code with the desired value isn't already
        /// present on one of devices the common user is matching.
        /// </summary>
        /// <param name="connection">The data base connection.</param>
        /// <param name="pin">The desired pin code or <c>null</c> be desired the pin code to be empty.</param>
        /// <exception cref="System.ArgumentException"> Thrown when the desired pin code is present having different common user index or the pin code is invalid. </exception>
        private void ValidatePin(DbTransactionScope connection, string pin)
        {
            int commonUserDevice = this.commonUserDevices.Keys.First();
            // PIN rules come from the first device's panel, which is assumed to apply to every
            // device.
            var panelLoader = new PanelLoader(connection, commonUserDevice);

            // An empty PIN skips format and uniqueness checks.
            if (string.IsNullOrEmpty(pin))
            {
                return;
            }

            if (!panelLoader.IsValidCode(pin))
            {
                throw new System.ArgumentException(string.Format(ZENBEZA.Config.CultureResources.GetString("ID_PINCODEVALIDES"), panelLoader.GetCodeLength()));
            }

            // The uniqueness check covers every target device and allows the PIN already held by
            // this user index.
            var validator = new DuressCodeValidator(this.pocketCipher, connection, this.commonUserDevices.Keys);
            try
            {
                // The duress value comes from the panel, so a PIN clashing with another user's
                // code under duress rules is also rejected.
                if (!string.IsNullOrEmpty(pin) && !validator.CanUseCode(pin, panelLoader.GetDuress(), this.userIndex))
                {
                    throw new System.ArgumentException(ZENBEZA.Config.CultureResources.GetString("ID_PINEXISTSFORDIFFERENT"));
                }
            }
            finally
            {
                ((System.IDisposable)validator).Dispose();
            }
        }

        /// <summary>
        /// Tests the desired value whether it isn't already taken by a different common user.
        /// </summary>
        /// <param name="connection">The data base connection.</param>
        /// <param name="cardData">The desired common user value.</param>
        /// <exception cref="System.NotSupportedException"> Thrown when the value is already taken by a different common user. </exception>
        private void ValidatePerson(DbTransactionScope connection, string cardData)
        {
            // Empty card data is allowed without any uniqueness check.
            if (string.IsNullOrEmpty(cardData))
            {
                return;
            }

            var validator = new IdExistenceChecker(connection, this.commonUserDevices.Keys);
            try
            {
                // The check spans all target devices and ignores this user's own value.
                if (validator.ExistsInSet(cardData, this.userIndex))
                {
                    throw new System.NotSupportedException(ZENBEZA.Config.CultureResources.GetString("ID_APPLICATION_TOOLTIP_145"));
                }
            }
            finally
            {
                ((System.IDisposable)validator).Dispose();
            }
        }
    }
}
