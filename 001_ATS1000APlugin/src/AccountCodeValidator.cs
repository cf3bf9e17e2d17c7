/*
 * Checks whether a device's account code (its custom identifier) and the patched hardware GUID
 * agree with the values the helper reports for the panel and the database, and returns a
 * UdAccVerificationStatus. The outgoing check compares the code and GUID read for a device manager
 * against the patched pair. The incoming check looks up the GUID stored for the account code, and
 * it also checks panel firmware before accepting. When a record lacks a GUID or code, both checks
 * can write the missing value through the helper before they accept. Every read, write and error
 * report goes through the injected helper.
 */
using IXRIREL.Panel.Connection;
using IXRIREL.Utilities;
using System;
using System.Linq;
using UdPluginApi;
using UdPluginApi.Plugin;

internal sealed class AccountCodeValidator : IUdAccountCodeValidation
{
    /// <summary>
    /// This is the only state the class holds. Each lookup, database write and error message below
    /// goes through it.
    /// </summary>
    private readonly IUdAccountValidatorHelper _accountValidatorHelper;

    internal AccountCodeValidator(IUdAccountValidatorHelper accountValidatorHelper)
    {
        _accountValidatorHelper = accountValidatorHelper;
    }

    #region IUdAccountCodeValidation members

    UdAccVerificationStatus IUdAccountCodeValidation.VerifyOutPhysicalConnection(int deviceMgrId, Guid patchedHardwareID, IUdDeviceInfo deviceInfo)
    {
        // Without an IUdCustomDeviceInfo that carries a non-empty identifier, there is no account
        // code to compare, so only the hardware GUID is checked.
        if (!(deviceInfo is IUdCustomDeviceInfo dev) || string.IsNullOrEmpty(dev.CustomIdentifier))
        {
            // Only a successful read that gives a non-empty GUID different from the patched one
            // counts as a conflict. A failed read or an empty panel GUID falls through.
            if (_accountValidatorHelper.TryReadPanelCodeAndHardwareID(deviceMgrId, out var panelCode, out var panelHardwareID) && panelHardwareID != Guid.Empty && panelHardwareID != patchedHardwareID)
            {
                return UdAccVerificationStatus.DriverIDDiffers;
            }
            // The patched GUID is written for this device manager only when no database record
            // already holds it. Either way the result is NoVerification.
            if (!_accountValidatorHelper.IsGuidInDB(patchedHardwareID))
            {
                _accountValidatorHelper.AdjustHwID(deviceMgrId, patchedHardwareID);
            }

            return UdAccVerificationStatus.NoVerification;
        }

        // From here on the device has an account code, so panel data that can't be read is
        // reported instead of being skipped.
        if (!_accountValidatorHelper.TryReadPanelCodeAndHardwareID(deviceMgrId, out var panelPhysicallyConnectedCode, out var panelPhysicallyConnectedHardwareId))
        {
            return UdAccVerificationStatus.DataNotPresentOnDevice;
        }

        var patchedDev = new Tuple<string, Guid>(dev.CustomIdentifier, patchedHardwareID);
        // A null panel code becomes empty, so the case-insensitive comparison below can't throw,
        // and the empty-code tests treat it as missing.
        var physDev = new Tuple<string, Guid>(panelPhysicallyConnectedCode ?? string.Empty, panelPhysicallyConnectedHardwareId);

        // data matches
        if (patchedDev.Item1.Equals(physDev.Item1, StringComparison.InvariantCultureIgnoreCase))
        {
            // Hardware IDs match
            if (patchedDev.Item2.Equals(physDev.Item2))
            {
                return UdAccVerificationStatus.DriverInformationAccepted;
            }
            // Setup was downloaded from another database
            if (_accountValidatorHelper.IsGuidInDB(patchedDev.Item2))
            {
                _accountValidatorHelper.Error(0, 0, ResourceStrings.GetResourceText1(), new object[] { deviceInfo.DisplayIdentifier });
                return UdAccVerificationStatus.HardwareIDFoundInDB;
            }

            // Device was not enrolled by UltraDownload. For some reason hardware ID was not set
            if (Guid.Empty == physDev.Item2)
            {
                // The panel is not enrolled and the host devices and setup device are same, just need to update the GUID in panel
                _accountValidatorHelper.AdjustHwID(deviceMgrId, patchedDev.Item2);
                return UdAccVerificationStatus.DriverInformationAccepted;
            }

            // The panel is enrolled but with different hardware ID
            return UdAccVerificationStatus.PanelEnrolledTwice;
        }

        // Hardware IDs match, but data does not match
        var patchedDevSetup = patchedDev.Item2;
        if (patchedDevSetup.Equals(physDev.Item2))
        {
            // Example: patched code "A1" already in the database. A panel code of "" gives
            // NoVerification with no write, while a panel code of "B2" gives
            // DuplicateSetupAccountNumber.
            if (_accountValidatorHelper.IsAccountCodeInDB(patchedDev.Item1))
            {
                return string.IsNullOrEmpty(physDev.Item1) ? UdAccVerificationStatus.NoVerification : UdAccVerificationStatus.DuplicateSetupAccountNumber;
            }
            // The device account is not enrolled and the host devices and setup device are same only account must be updated

            if (string.IsNullOrEmpty(physDev.Item1))
            {
                _accountValidatorHelper.AdjustAccountCode(deviceMgrId, patchedDev.Item1);
                return UdAccVerificationStatus.NoVerification;
            }

            // Both codes are set and they differ while the GUIDs are equal.
            return UdAccVerificationStatus.DriverAccountsDiffers;
        }

        // Both values are written only for a blank panel (empty GUID and empty code) when the
        // patched GUID and the patched code are both unused in the database.
        if (Guid.Empty == physDev.Item2 && !_accountValidatorHelper.IsGuidInDB(patchedDev.Item2) && string.IsNullOrEmpty(physDev.Item1) && !_accountValidatorHelper.IsAccountCodeInDB(patchedDev.Item1))
        {
            // Device was not enrolled by UltraDownload. For some reason hardware ID was not set
            _accountValidatorHelper.AdjustAccountCode(deviceMgrId, patchedDev.Item1);
            _accountValidatorHelper.AdjustHwID(deviceMgrId, patchedDev.Item2);
            return UdAccVerificationStatus.NoVerification;
        }

        // Two devices are enrolled in network
        if (!string.IsNullOrEmpty(physDev.Item1))
        {
            // The GUIDs differ and the panel has its own code, so the error names both the patched
            // code and the panel code.
            _accountValidatorHelper.Error(deviceMgrId, 0, ResourceStrings.GetResourceText41(), new object[] { patchedDev.Item1, physDev.Item1 });
            return UdAccVerificationStatus.PatchFailure;
        }
        // The panel code is empty, but the adoption test above failed, so the error names the
        // device instead.
        _accountValidatorHelper.Error(deviceMgrId, 0, ResourceStrings.GetResourceText42(), new object[] { deviceInfo.DisplayIdentifier });

        return UdAccVerificationStatus.PatchFailure;
    }

    /// <summary>
    /// deviceName is filled in only on DeviceWrongPanelType results. Every other path leaves it
    /// empty.
    /// </summary>
    UdAccVerificationStatus IUdAccountCodeValidation.VerifyInPhysicalConnection(Guid patchedHardwareID, IUdDeviceInfo deviceInfo, out string deviceName)
    {
        deviceName = string.Empty;

        if (!(deviceInfo is IUdCustomDeviceInfo device) || string.IsNullOrEmpty(device.CustomIdentifier))
        {
            return UdAccVerificationStatus.NoVerification;
        }

        var patchedDev = new Tuple<Guid, string>(patchedHardwareID, device.CustomIdentifier);
        // The result is the GUID stored for this account code. Null means no record has the code,
        // and Guid.Empty means a record has the code but no GUID.
        var physDev = _accountValidatorHelper.GetHardwareIDByPanelCode(patchedDev.Item2);
        
        if (!physDev.HasValue)
        {
            if (_accountValidatorHelper.IsGuidInDB(patchedHardwareID))
            {
                // When the patched GUID is known and its panel passes the firmware check, the code
                // is adopted only if that panel has none yet.
                if (_accountValidatorHelper.GetPanelId(patchedHardwareID) is int patchedPanelId && _accountValidatorHelper.CheckPanelFirmware(patchedPanelId, deviceInfo))
                {
                    if (string.IsNullOrEmpty(_accountValidatorHelper.GetPanelCodeByHardwareID(patchedHardwareID)))
                    {
                        _accountValidatorHelper.AdjustAccountCode(patchedPanelId, patchedDev.Item2);
                        return UdAccVerificationStatus.DriverInformationAccepted;
                    }
                    return UdAccVerificationStatus.DriverAccountsDiffers;
                }

                // The name of the panel that owns the patched GUID is returned so the caller can
                // report the type mismatch.
                deviceName = _accountValidatorHelper.GetPanelName((int)_accountValidatorHelper.GetPanelId(patchedHardwareID));
                return UdAccVerificationStatus.DeviceWrongPanelType;
            }

            return UdAccVerificationStatus.DeviceNotInDB;
        }

        if (physDev.Value == Guid.Empty)
        {
            // The record holding this code has no GUID, so its panel is looked up by account code.
            var patchedDevPanelId = _accountValidatorHelper.GetPanelId(patchedDev.Item2);

            // The patched GUID already belongs to another record, so this is a duplicate setup
            // unless the firmware check fails first.
            if (_accountValidatorHelper.IsGuidInDB(patchedHardwareID))
            {
                if (!_accountValidatorHelper.CheckPanelFirmware(patchedDevPanelId.Value, deviceInfo))
                {
                    deviceName = _accountValidatorHelper.GetPanelName(patchedDevPanelId.Value);
                    return UdAccVerificationStatus.DeviceWrongPanelType;
                }
                return UdAccVerificationStatus.DuplicateSetupAccountNumber;
            }

            // Device is not registered with UD. The UD hardware ID is 000 ... 000!
            if (!_accountValidatorHelper.CheckPanelFirmware(patchedDevPanelId.Value, deviceInfo))
            {
                deviceName = _accountValidatorHelper.GetPanelName(patchedDevPanelId.Value);
                return UdAccVerificationStatus.DeviceWrongPanelType;
            }

            // This stores the patched GUID on the record that holds this account code.
            _accountValidatorHelper.HardwareIDToDatabase(patchedHardwareID, patchedDev.Item2);
            return UdAccVerificationStatus.DriverInformationAccepted;

        }

        if (physDev.Value == patchedDev.Item1)
        {
            // The two GUIDs are equal here, so the firmware check and the name lookup refer to the
            // same panel.
            if (!_accountValidatorHelper.CheckPanelFirmware(_accountValidatorHelper.GetPanelId(patchedHardwareID).Value, deviceInfo))
            {
                deviceName =
                    _accountValidatorHelper.GetPanelName(_accountValidatorHelper.GetPanelId(physDev.Value).Value);
                return UdAccVerificationStatus.DeviceWrongPanelType;
            }
            return UdAccVerificationStatus.DriverInformationAccepted;
        }

        // The stored GUID differs and the patched GUID also belongs to some record, so the two
        // can't be reconciled.
        if (_accountValidatorHelper.IsGuidInDB(patchedDev.Item1))
        {
            _accountValidatorHelper.Error(0, 0, ResourceStrings.GetResourceText42(), new object[] { deviceInfo.DisplayIdentifier });
            return UdAccVerificationStatus.PatchFailure;
        }

        // The patched GUID is new, but the code is enrolled under another GUID. The result is
        // PanelEnrolledTwice unless the firmware doesn't match.
        if (!_accountValidatorHelper.CheckPanelFirmware(_accountValidatorHelper.GetPanelId(physDev.Value).Value, deviceInfo))
        {
            deviceName = _accountValidatorHelper.GetPanelName(_accountValidatorHelper.GetPanelId(physDev.Value).Value);
            return UdAccVerificationStatus.DeviceWrongPanelType;
        }

        return UdAccVerificationStatus.PanelEnrolledTwice;
    }

    bool IUdAccountCodeValidation.ValidateAccFormat(string accountCode)
    {
        string UA_VALID_ALPHANUM = 1258784610.ToAbonentString();
        // Null is rejected, and so is any code longer than 16 characters. For example, a
        // 17-character code returns false. An empty string passes, because Array.Exists finds no
        // offending character.
        if (accountCode == null || accountCode.Length > 16)
        {
            return false;
        }

        return !Array.Exists(accountCode.ToCharArray(), delegate (char c)
        {
            // A character fails when it is not in the allowed-character string built just above.
            return !UA_VALID_ALPHANUM.Contains(c);
        });
    }

    bool IUdAccountCodeValidation.AccIsNullOrEmpty(string accountCode)
    {
        return string.IsNullOrEmpty(accountCode);
    }

    #endregion
}
