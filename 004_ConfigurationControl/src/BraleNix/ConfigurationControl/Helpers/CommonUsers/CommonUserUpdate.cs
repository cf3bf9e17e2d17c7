/*
 * Validates a common user's new credentials and writes them to the DevComPrivilege rows of every
 * registered device, then marks the user's pocket records on those devices for update. Execute
 * opens one DbSession from the first device's connection factory and passes it through the
 * validation and update helpers, so all reads and writes share that session. On success the open
 * session is handed back to the caller, who then owns it; on any exception it is disposed here.
 * Validation runs before the UPDATE in a fixed order: the card-required rule for user index 1,
 * then card and fingerprint length and duplication checks, then the face sample duplication check.
 */
using BraleNix.Config;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UdPluginApi.Framework;
using UdPluginApi.Utilities;
using UdPluginApi.Utilities.CommonUsers;
using UdPluginApi.Data;
using ZalvaRel.Extensions;
using ZalvaRel.IoC;

namespace BraleNix.ConfigurationControl.Helpers.CommonUsers
{
    /// <summary>
    /// Represents a set of common user services.
    /// </summary>
    public class CommonUserUpdate
    {
        /// <summary>
        /// Represents the indexes of the common user devices registered.
        /// </summary>
        private readonly IDictionary<int, IUdContext> _commonUserDevices;

        /// <summary>
        /// Represents the user index.
        /// </summary>
        private readonly int _userIndex;

        /// <summary>
        /// Represents the user data.
        /// </summary>
        private readonly IUdCommonUserData _userData;

        /// <summary>
        /// Represents the pocket cipher.
        /// </summary>
        private readonly IUdPocketCipher _pocketCipher;

        /// <summary>
        /// Initializes a new instance of the CommonUserUpdate class.
        /// </summary>
        /// <param name="commonUserDevices">The dictionary of common user devices.</param>
        /// <param name="userIndex">The user index.</param>
        /// <param name="userData">The user data.</param>
        public CommonUserUpdate(
            IDictionary<int, IUdContext> commonUserDevices,
            int userIndex,
            IUdCommonUserData userData)
        {
            _commonUserDevices = commonUserDevices;
            _userIndex = userIndex;
            _userData = userData;

            // The cipher comes from whichever context the dictionary enumerates first; with an
            // empty dictionary it stays null, and Execute then throws on First() before the cipher
            // is needed.
            var someDeviceContext = _commonUserDevices.Values.FirstOrDefault();

            _pocketCipher = someDeviceContext != null
                ? someDeviceContext.Resolve<IUdPocketCipher>()
                : null;
        }

        /// <summary>
        /// Executes the method to update user data.
        /// </summary>
        /// <returns>The transaction holding the updated user data.</returns>
        public IUdTransaction Execute()
        {
            // Set this flag to true just before return this transaction to the caller of this method.
            var success = false;

            // Connect to database using the transaction from the device pocket.
            var deviceContext = _commonUserDevices.First().Value;
            // The session is built from the first device's connection factory, so the rows of
            // every device are read and written through this single session; an empty device
            // dictionary throws InvalidOperationException here.
            var t = new DbSession(deviceContext.Resolve<IUdDbConnectionFactory>());

            try
            {
                // Any validation exception propagates out of the try with success still false, so
                // the finally block disposes the session before the caller sees the error.
                CheckInputForUpdatingCommonUser(t);

                // Runs only after the DevComPrivilege rows were updated, and covers every
                // registered device key, not just the first.
                AccessGroupWriter.MarkPocketRecordsForUpdate(
                    t,
                    _userIndex,
                    _commonUserDevices.Keys);

                // Set flag to return transaction to the caller.
                success = true;
                // The session is returned still open, and this class never commits it; committing
                // and disposing it becomes the caller's job.
                return t;
            }
            finally
            {
                // Disposal happens only on the failure path; on success the flag is true and the
                // session stays alive for the caller.
                if (!success)
                {
                    t.Dispose();
                }
            }
        }

        #region Helper methods

        /// <summary>
        /// Checks the input for updating common user and stores it for all devices.
        /// </summary>
        /// <param name="t">The transaction object.</param>
        private void CheckInputForUpdatingCommonUser(DbSession t)
        {
            IDbCommand cmdForStoringIndicesOfDevicesWithoutIndices;
            List<string> deviceParameterNames;

            var CardNumber = UserDataAccessor.GetCardNumber(_userData);
            // User index 1 must carry a card number; null and empty are both rejected, while other
            // users may leave the card blank.
            if (_userIndex == 1 && string.IsNullOrEmpty(CardNumber))
            {
                throw new ArgumentException("strEmptyCommonUserCard");
            }

            var FingerprintData = UserDataAccessor.GetFingerprintData(_userData);

            // Duplication checks run before any UPDATE, so input rejected here leaves the
            // DevComPrivilege rows untouched in this session.
            CheckInputCardFingerDuplicationAtUsers(t, CardNumber, FingerprintData);

            var Facesample = UserDataAccessor.GetFacesample(_userData);

            CheckInputCardFingerFaceDuplicationAtUsers(t, Facesample);

            cmdForStoringIndicesOfDevicesWithoutIndices = t.CreateCommand();

            try
            {
                // The {0} placeholder is filled with a comma-separated list of device parameter
                // names for each batch, so one statement updates this user's row on many devices
                // at once.
                var updateSql = @"
UPDATE DevComPrivilege
SET
    CARD = @Card,
    FINGER1 = @Finger1,
    FINGER2 = @Finger2,
    FINGER3 = @Finger3,
    FINGER4 = @Finger4,
    FINGER5 = @Finger5,
    FINGER6 = @Finger6,
    FINGER7 = @Finger7,
    FINGER8 = @Finger8,
    FINGER9 = @Finger9,
    FINGER10 = @Finger10,
    PASSWORD = @Password,
    FACESAMPLE = @Facesample,
    DEVCOM = @DevCom,
    CODE = @Code,
    DURESS = @Duress,
    CARDACTIVE = @CardActive,
    DOORANTIPASSBACK = @DoorAntipassback,
    DISPACCESS = @DispAccess,
    CARDMODE = @CardMode
WHERE
        ID_DEVCOMPRIVILEGE = @PrivIndex AND
        ID_DEVICE_UD6 IN ({0})";

                // The 21 shared value parameters are bound first; because device names are taken
                // from the current parameter count, the first device parameter is named
                // @DevIndex21.
                AddUpdateParameters(cmdForStoringIndicesOfDevicesWithoutIndices, CardNumber, FingerprintData, Facesample);

                deviceParameterNames = new List<string>();

                foreach (var deviceIndex in _commonUserDevices.Keys)
                {
                    var parameterName = string.Format("@DevIndex{0}", cmdForStoringIndicesOfDevicesWithoutIndices.Parameters.Count);
                    deviceParameterNames.Add(parameterName);
                    cmdForStoringIndicesOfDevicesWithoutIndices.AddParameter(parameterName, DbType.Int32).Value = deviceIndex;

                    // Store the collected devices when the parameter limit is reached.
                    if (cmdForStoringIndicesOfDevicesWithoutIndices.Parameters.Count >= 1000)
                    {
                        // A batch is flushed once the command holds 1000 parameters, which is 21
                        // shared ones plus 979 device indices. For example, 2000 devices give
                        // UPDATE batches of 979, 979 and a final 42.
                        cmdForStoringIndicesOfDevicesWithoutIndices.CommandText =
                            string.Format(updateSql, string.Join(", ", deviceParameterNames));
                        cmdForStoringIndicesOfDevicesWithoutIndices.ExecuteNonQuery();

                        // Clearing drops the shared values as well, so they are re-added below and
                        // the device names restart at @DevIndex21.
                        cmdForStoringIndicesOfDevicesWithoutIndices.Parameters.Clear();
                        deviceParameterNames.Clear();
                        AddUpdateParameters(cmdForStoringIndicesOfDevicesWithoutIndices, CardNumber, FingerprintData, Facesample);
                    }
                }

                // Flushes the devices that did not fill a whole batch; when the device count is an
                // exact multiple of 979 the list is empty after the last flush and no extra UPDATE
                // runs.
                if (CollectionHelper.HasItems(deviceParameterNames))
                {
                    cmdForStoringIndicesOfDevicesWithoutIndices.CommandText =
                        string.Format(updateSql, string.Join(", ", deviceParameterNames));
                    cmdForStoringIndicesOfDevicesWithoutIndices.ExecuteNonQuery();
                }
            }
            finally
            {
                if (cmdForStoringIndicesOfDevicesWithoutIndices != null)
                {
                    cmdForStoringIndicesOfDevicesWithoutIndices.Dispose();
                }
            }
        }

        /// <summary>
        /// Adds the common user data parameters to the command.
        /// </summary>
        /// <param name="cmd">The command.</param>
        /// <param name="cardNumber">The card number.</param>
        /// <param name="fingerprintData">The fingerprint data.</param>
        /// <param name="facesample">The face sample.</param>
        private void AddUpdateParameters(IDbCommand cmd, string cardNumber, string fingerprintData, string facesample)
        {
            // PrivIndex takes the user index, so on each listed device the UPDATE targets the row
            // whose ID_DEVCOMPRIVILEGE equals the common user index.
            cmd.AddParameter("PrivIndex", DbType.Int32).Value = _userIndex;
            // Each missing value maps to DBNull.Value, which writes NULL into the column instead
            // of leaving the old value in place.
            cmd.AddParameter("Card", DbType.String, 32).Value =
                (UserDataAccessor.GetCard(_userData) ?? (object)DBNull.Value);

            cmd.AddParameter("Finger1", DbType.String, 32).Value =
                (UserDataAccessor.GetFinger1(_userData) ?? (object)DBNull.Value);
            cmd.AddParameter("Finger2", DbType.String, 32).Value =
                (UserDataAccessor.GetFinger2(_userData) ?? (object)DBNull.Value);
            cmd.AddParameter("Finger3", DbType.String, 32).Value =
                (UserDataAccessor.GetFinger3(_userData) ?? (object)DBNull.Value);
            cmd.AddParameter("Finger4", DbType.String, 32).Value =
                (UserDataAccessor.GetFinger4(_userData) ?? (object)DBNull.Value);
            cmd.AddParameter("Finger5", DbType.String, 32).Value =
                (UserDataAccessor.GetFinger5(_userData) ?? (object)DBNull.Value);
            cmd.AddParameter("Finger6", DbType.String, 32).Value =
                (UserDataAccessor.GetFinger6(_userData) ?? (object)DBNull.Value);
            cmd.AddParameter("Finger7", DbType.String, 32).Value =
                (UserDataAccessor.GetFinger7(_userData) ?? (object)DBNull.Value);
            cmd.AddParameter("Finger8", DbType.String, 16).Value =
                (UserDataAccessor.GetFinger8(_userData) ?? (object)DBNull.Value);
            cmd.AddParameter("Finger9", DbType.String, 20).Value =
                (UserDataAccessor.GetFinger9(_userData) ?? (object)DBNull.Value);
            cmd.AddParameter("Finger10", DbType.String, 16).Value =
                (UserDataAccessor.GetFinger10(_userData) ?? (object)DBNull.Value);

            cmd.AddParameter("Password", DbType.String, 16).Value =
                (UserDataAccessor.GetPassword(_userData) ?? (object)DBNull.Value);

            // Facesample binds the card number encrypted with the pocket cipher, or NULL when the
            // card number is null; an empty string is still encrypted.
            cmd.AddParameter("Facesample", DbType.Binary, 16).Value =
                (cardNumber == null ? (object)DBNull.Value : _pocketCipher.EncryptData(cardNumber));

            // DevCom binds the face sample string passed in, or NULL when it is null.
            cmd.AddParameter("DevCom", DbType.String, 59).Value =
                (facesample ?? (object)DBNull.Value);

            cmd.AddParameter("Code", DbType.Int32).Value =
                (UserDataAccessor.GetCode(_userData) ?? (object)DBNull.Value);

            // Duress binds the fingerprint data encrypted with the pocket cipher, or NULL when the
            // data is null.
            cmd.AddParameter("Duress", DbType.Binary, 16).Value =
                (fingerprintData == null ? (object)DBNull.Value : _pocketCipher.EncryptData(fingerprintData));

            cmd.AddParameter("CardActive", DbType.Boolean).Value =
                (UserDataAccessor.GetCardActive(_userData) ?? (object)DBNull.Value);

            cmd.AddParameter("DoorAntipassback", DbType.Boolean).Value =
                (UserDataAccessor.GetDoorAntipassback(_userData) ?? (object)DBNull.Value);

            cmd.AddParameter("DispAccess", DbType.Boolean).Value =
                (UserDataAccessor.GetDispAccess(_userData) ?? (object)DBNull.Value);

            cmd.AddParameter("CardMode", DbType.Int32).Value =
                (UserDataAccessor.GetCardMode(_userData) ?? (object)DBNull.Value);
        }

        /// <summary>
        /// Checks the input for card finger duplication at users.
        /// </summary>
        /// <param name="t">The transaction object.</param>
        /// <param name="cardNumber">The card number.</param>
        /// <param name="fingerprintData">The fingerprint data.</param>
        private void CheckInputCardFingerDuplicationAtUsers(DbSession t, string cardNumber, string fingerprintData)
        {
            // Use the first device.
            var deviceIdentifier = _commonUserDevices.Keys.First();

            // Length rules come from the first device's configuration only, and the same reader
            // supplies the duress value to both duplication checks.
            var userPack = new DeviceConfigReader(t, deviceIdentifier);

            // When both card and fingerprint are null or empty, no length or duplication check
            // runs.
            if (!string.IsNullOrEmpty(cardNumber) || !string.IsNullOrEmpty(fingerprintData))
            {
                // Both values are length-checked as soon as either is present, so a valid card
                // alongside an unsupported fingerprint value still fails; the message reports the
                // expected length.
                if (!userPack.IsValidLength(cardNumber) || !userPack.IsValidLength(fingerprintData))
                {
                    throw new ArgumentException(
                        string.Format(
                            CultureResources.GetString("strNotSupportedCardFormat"),
                            userPack.GetExpectedLength()));
                }

                // The field writer is built over all registered device keys and the pocket cipher.
                var ffm = new FieldWriter(
                    _pocketCipher,
                    t,
                    _commonUserDevices.Keys);

                try
                {
                    // The card number goes through the iris-sample comparison and the fingerprint
                    // data through the fingerprint-template comparison, each with the current user
                    // index; either failure throws the same resource message.
                    if (!string.IsNullOrEmpty(cardNumber) &&
                        !ffm.CheckDifferentUserForBothIrisSamples(
                            cardNumber,
                            userPack.GetDuress(),
                            _userIndex))
                    {
                        throw new ArgumentException(
                            CultureResources.GetString("strFingerprintTemplateDuplicated"));
                    }

                    if (!string.IsNullOrEmpty(fingerprintData) &&
                        !ffm.CheckDifferentUserForBothFingerprintTemplates(
                            fingerprintData,
                            userPack.GetDuress(),
                            _userIndex))
                    {
                        throw new ArgumentException(
                            CultureResources.GetString("strFingerprintTemplateDuplicated"));
                    }
                }
                finally
                {
                    // Disposed in finally so the writer is released whether a check throws or
                    // passes.
                    ffm.Dispose();
                }
            }
        }

        /// <summary>
        /// Checks the input for card finger face duplication at users.
        /// </summary>
        /// <param name="t">The transaction object.</param>
        /// <param name="faceSample">The face sample.</param>
        private void CheckInputCardFingerFaceDuplicationAtUsers(DbSession t, string faceSample)
        {
            // A null or empty face sample skips this check entirely.
            if (!string.IsNullOrEmpty(faceSample))
            {
                var fcm = new SlotChecker(t, _commonUserDevices.Keys);

                try
                {
                    // A face sample the checker reports as used by another user across the
                    // registered devices is rejected with NotSupportedException, unlike the
                    // ArgumentException thrown by the card and fingerprint checks.
                    if (fcm.IsUsedByOtherUser(
                            faceSample,
                            _userIndex))
                    {
                        throw new NotSupportedException(CultureResources.GetString("strNonSupportedFunction"));
                    }
                }
                finally
                {
                    // Disposed in finally so the checker is released on both the passing and the
                    // throwing path.
                    fcm.Dispose();
                }
            }
        }

        #endregion
    }
}
