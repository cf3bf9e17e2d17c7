/*
 * Checks whether a device's custom identifier, used as an account code, and a physical connection
 * ID agree with the code and hardware ID the database holds for a panel, and reports the outcome
 * as a verification status. VerifyOutPhysicalConnection starts from a known panel ID.
 * VerifyInPhysicalConnection starts from only the connection ID and the code, and finds the panel
 * through them. Both can write a missing code or hardware ID back through the helper, each write
 * following a lookup that shows the value is not yet stored. ValidateAccFormat and
 * AccIsNullOrEmpty look only at the code text.
 */
using System;
using UdPluginApi;
using UdPluginApi.Plugin;

internal sealed class AccountCodeValidator : IUdAccountCodeValidation
{
    /// <summary>
    /// All database reads, writes and error reports go through this helper; the class keeps no
    /// other state.
    /// </summary>
    private readonly IUdAccountValidatorHelper _accountValidatorHelper;

    internal AccountCodeValidator(IUdAccountValidatorHelper accountValidatorHelper)
    {
        this._accountValidatorHelper = accountValidatorHelper;
    }

    /// <summary>
    /// Compares the device's custom identifier and the incoming connection ID with what is stored
    /// for panelID. Without a custom identifier, only the hardware ID is checked. With one, the
    /// codes are compared first and the hardware IDs second, so a code match with an ID mismatch
    /// and the reverse reach different statuses.
    /// </summary>
    UdAccVerificationStatus IUdAccountCodeValidation.VerifyOutPhysicalConnection(int panelID, Guid physicalConnectionID, IUdDeviceInfo deviceInfo)
    {
        // A device of another type, or one whose custom identifier is null or empty, goes to the
        // hardware-ID-only branch in the outer else.
        if ((deviceInfo is IUdCustomDeviceInfo custDevice) && !string.IsNullOrEmpty(custDevice.CustomIdentifier))
        {
            // An unreadable panel stops here, before any comparison or write.
            if (!this._accountValidatorHelper.TryReadPanelCodeAndHardwareID(panelID, out var currAccountCode, out var currPhysicalConnectionId))
            {
                return UdAccVerificationStatus.PanelNotFound;
            }

            Tuple<string, Guid> expected = new Tuple<string, Guid>(custDevice.CustomIdentifier, physicalConnectionID);
            // A null stored code becomes empty, so the comparisons and IsNullOrEmpty checks below
            // treat null and empty alike.
            Tuple<string, Guid> current = new Tuple<string, Guid>(currAccountCode ?? string.Empty, currPhysicalConnectionId);
            Guid expectedHardwareID = expected.Item2;
            // Codes compare case-insensitively under the invariant culture, so a device code
            // "ab12" matches a stored "AB12" and takes this branch.
            if (expected.Item1.Equals(current.Item1, StringComparison.InvariantCultureIgnoreCase))
            {
                if (expectedHardwareID.Equals(current.Item2))
                {
                    return UdAccVerificationStatus.Verified;
                }
                else if (this._accountValidatorHelper.IsGuidInDB(expected.Item2))
                {
                    // The code matches, but the incoming connection ID is already stored and is
                    // not this panel's hardware ID; this is reported and nothing is written.
                    this._accountValidatorHelper.Error(0, 0,
                         ResourceStrings.LocalizedText1(),
                         deviceInfo.DisplayIdentifier);

                    return UdAccVerificationStatus.Error;
                }
                else
                {
                    // A panel with an empty stored hardware ID adopts the unused incoming ID. A
                    // different non-empty stored ID gives BadHardwareID with no write.
                    if (Guid.Empty == current.Item2)
                    {
                        this._accountValidatorHelper.AdjustHwID(panelID, expected.Item2);
                        return UdAccVerificationStatus.Verified;
                    }
                    else
                    {
                        return UdAccVerificationStatus.BadHardwareID;
                    }
                }
            }
            else
            {
                // From here on the codes differ. When the hardware IDs match, the result turns on
                // whether the device's code is already stored.
                if (expectedHardwareID.Equals(current.Item2))
                {
                    if (this._accountValidatorHelper.IsAccountCodeInDB(expected.Item1))
                    {
                        // An empty stored code gives OK without adopting the device's code,
                        // because that code already exists in the database.
                        if (string.IsNullOrEmpty(current.Item1))
                        {
                            return UdAccVerificationStatus.OK;
                        }
                        else
                        {
                            return UdAccVerificationStatus.AccountCodeMatchPanelAccountCodeNotMatch;
                        }
                    }
                    else
                    {
                        // The device's code is not stored anywhere, so an empty stored code is
                        // filled with it. A different non-empty stored code is a mismatch.
                        if (string.IsNullOrEmpty(current.Item1))
                        {
                            this._accountValidatorHelper.AdjustAccountCode(panelID, expected.Item1);
                            return UdAccVerificationStatus.OK;
                        }
                        else
                        {
                            return UdAccVerificationStatus.HardwareIDMatchButAccountCodeMismatch;
                        }
                    }
                }
                else if (Guid.Empty == current.Item2 && !this._accountValidatorHelper.IsGuidInDB(expected.Item2))
                {
                    // This branch already knows the stored hardware ID is empty and the incoming
                    // ID is unused. If the stored code is also empty and the device's code is
                    // unused, the panel takes both values.
                    if (string.IsNullOrEmpty(current.Item1) && !this._accountValidatorHelper.IsAccountCodeInDB(expected.Item1))
                    {
                        this._accountValidatorHelper.AdjustAccountCode(panelID, expected.Item1);
                        this._accountValidatorHelper.AdjustHwID(panelID, expected.Item2);
                        return UdAccVerificationStatus.OK;
                    }

                    // Reaching here means the stored code is non-empty or the device's code is
                    // already stored. The first case reports both codes; the second reports only
                    // the device's display identifier.
                    if (!string.IsNullOrEmpty(current.Item1))
                    {
                        this._accountValidatorHelper.Error(panelID, 0,
                            ResourceStrings.LocalizedText64(),
                            expected.Item1,
                            current.Item1);
                        return UdAccVerificationStatus.OtherErrors;
                    }
                    else
                    {
                        this._accountValidatorHelper.Error(panelID, 0,
                            ResourceStrings.LocalizedText65(),
                            deviceInfo.DisplayIdentifier);
                        return UdAccVerificationStatus.OtherErrors;
                    }
                }
                else
                {
                    // The stored hardware ID holds another value, or the incoming ID is already
                    // stored. The error chosen depends only on whether a stored code exists, the
                    // same split as above, and nothing is written.
                    if (!string.IsNullOrEmpty(current.Item1))
                    {
                        this._accountValidatorHelper.Error(panelID, 0,
                            ResourceStrings.LocalizedText64(),
                            expected.Item1,
                            current.Item1);
                        return UdAccVerificationStatus.OtherErrors;
                    }

                    this._accountValidatorHelper.Error(panelID, 0,
                            ResourceStrings.LocalizedText65(),
                            deviceInfo.DisplayIdentifier);
                    return UdAccVerificationStatus.OtherErrors;
                }
            }
        }
        else
        {
            // Without a usable custom identifier only the hardware ID matters: a panel already
            // bound to a different, non-empty ID is refused.
            if (this._accountValidatorHelper.TryReadPanelCodeAndHardwareID(panelID, out var currAccountCode, out var currPhysicalConnectionId)
                && currPhysicalConnectionId != Guid.Empty && currPhysicalConnectionId != physicalConnectionID)
            {
                return UdAccVerificationStatus.PanelCodeDisabled;
            }

            // This runs even when the panel could not be read, since a failed read only skips the
            // refusal above. An incoming ID not yet stored is assigned to the panel, and OK is
            // returned either way.
            if (!this._accountValidatorHelper.IsGuidInDB(physicalConnectionID))
            {
                this._accountValidatorHelper.AdjustHwID(panelID, physicalConnectionID);
            }

            return UdAccVerificationStatus.OK;
        }
    }

    /// <summary>
    /// Locates the panel from the incoming connection ID and the device's custom identifier instead
    /// of from a panel ID. The panel's firmware is checked against the device before every Verified
    /// result. errorMessage is set only with BadFirmwareVersion: to the panel's name, or to empty
    /// when no panel ID was found. Without a usable custom identifier the result is OK and nothing
    /// is looked up.
    /// </summary>
    UdAccVerificationStatus IUdAccountCodeValidation.VerifyInPhysicalConnection(Guid physicalConnectionID, IUdDeviceInfo deviceInfo, out string errorMessage)
    {
        errorMessage = string.Empty;

        if((deviceInfo is IUdCustomDeviceInfo custDevice) 
            && !string.IsNullOrEmpty(custDevice.CustomIdentifier))
        {
            Tuple<Guid, string> maybeNewCombination = new Tuple<Guid, string>(physicalConnectionID, custDevice.CustomIdentifier);
            // The lookup by code has three outcomes, handled in this order below: null when no
            // panel holds the code, Guid.Empty when the code is stored with an empty hardware ID,
            // or the stored ID itself.
            Guid? maybeExistingHardwareID = this._accountValidatorHelper.GetHardwareIDByPanelCode(maybeNewCombination.Item2);
            if (null == maybeExistingHardwareID)
            {
                //No such panel code in database:
                if (this._accountValidatorHelper.IsGuidInDB(physicalConnectionID))
                {
                    // The code is new but the connection ID is known, so the panel is found
                    // through the ID.
                    int? maybeIdPanel = this._accountValidatorHelper.GetPanelId(physicalConnectionID);
                    // A missing panel ID ends in BadFirmwareVersion with an empty error message.
                    if (!maybeIdPanel.HasValue || !this._accountValidatorHelper.CheckPanelFirmware(maybeIdPanel.Value, deviceInfo))
                    {
                        errorMessage = maybeIdPanel.HasValue ? this._accountValidatorHelper.GetPanelName(maybeIdPanel.Value) : string.Empty;
                        return UdAccVerificationStatus.BadFirmwareVersion;
                    }
                    else
                    {
                        // A panel with no code takes the device's code. One that already has a
                        // different code gives a mismatch and is left unchanged.
                        if (string.IsNullOrEmpty(this._accountValidatorHelper.GetPanelCodeByHardwareID(physicalConnectionID)))
                        {
                            this._accountValidatorHelper.AdjustAccountCode(maybeIdPanel.Value, maybeNewCombination.Item2);
                            return UdAccVerificationStatus.Verified;
                        }
                        else
                        {
                            return UdAccVerificationStatus.HardwareIDMatchButAccountCodeMismatch;
                        }
                    }
                }

                // Neither the code nor the connection ID is stored.
                return UdAccVerificationStatus.PanelNotFoundByHwid;
            }
            else
            {
                if (maybeExistingHardwareID.Value == Guid.Empty)
                {
                    // The code is stored with an empty hardware ID, so the panel is found by its
                    // code.
                    int? nextPanelId = this._accountValidatorHelper.GetPanelId(maybeNewCombination.Item2);
                    // The incoming ID is already stored elsewhere, so it is not written to this
                    // panel even when the firmware check passes.
                    if (this._accountValidatorHelper.IsGuidInDB(physicalConnectionID))
                    {
                        if (!this._accountValidatorHelper.CheckPanelFirmware(nextPanelId.Value, deviceInfo))
                        {
                            errorMessage = this._accountValidatorHelper.GetPanelName((int)nextPanelId);
                            return UdAccVerificationStatus.BadFirmwareVersion;
                        }
                        else
                        {
                            return UdAccVerificationStatus.AccountCodeMatchPanelAccountCodeNotMatch;
                        }
                    }
                    else
                    {
                        if (!this._accountValidatorHelper.CheckPanelFirmware(nextPanelId.Value, deviceInfo))
                        {
                            errorMessage = this._accountValidatorHelper.GetPanelName((int)nextPanelId);
                            return UdAccVerificationStatus.BadFirmwareVersion;
                        }
                        else
                        {
                            // The incoming ID is written as the hardware ID for this code only
                            // when the ID is unused and the firmware check passes.
                            this._accountValidatorHelper.HardwareIDToDatabase(physicalConnectionID, maybeNewCombination.Item2);
                            return UdAccVerificationStatus.Verified;
                        }
                    }
                }

                else if (maybeExistingHardwareID.Value == maybeNewCombination.Item1)
                {
                    // Code and connection ID already agree, so only the firmware can fail. Looking
                    // the panel up by either GUID gives the same panel, because the two are equal.
                    if (!this._accountValidatorHelper.CheckPanelFirmware((int)this._accountValidatorHelper.GetPanelId(physicalConnectionID), deviceInfo))
                    {
                        errorMessage = this._accountValidatorHelper.GetPanelName((int)this._accountValidatorHelper.GetPanelId((Guid)maybeExistingHardwareID));
                        return UdAccVerificationStatus.BadFirmwareVersion;
                    }
                    else
                        return UdAccVerificationStatus.Verified;
                }
                else
                {
                    // The code is bound to a different hardware ID. If the incoming ID is also
                    // stored, that is reported as an error.
                    if (this._accountValidatorHelper.IsGuidInDB(maybeNewCombination.Item1))
                    {
                        this._accountValidatorHelper.Error(0, 0,
                            ResourceStrings.LocalizedText65(),
                            deviceInfo.DisplayIdentifier);

                        return UdAccVerificationStatus.OtherErrors;
                    }
                    else
                    {
                        // Otherwise the firmware of the panel that owns the code is checked, and a
                        // pass still ends in BadHardwareID.
                        if (!this._accountValidatorHelper.CheckPanelFirmware((int)this._accountValidatorHelper.GetPanelId((Guid)maybeExistingHardwareID), deviceInfo))
                        {
                            errorMessage = this._accountValidatorHelper.GetPanelName((int)this._accountValidatorHelper.GetPanelId((Guid)maybeExistingHardwareID));
                            return UdAccVerificationStatus.BadFirmwareVersion;
                        }

                        return UdAccVerificationStatus.BadHardwareID;
                    }
                }
            }
        }
        else
        {
            return UdAccVerificationStatus.OK;
        }
    }

    /// <summary>
    /// Accepts a code of at most 16 characters containing no semicolon. Null fails and the empty
    /// string passes. For example, "1234567890ABCDEF" (16 characters) passes, while a 17-character
    /// code or "12;34" fails.
    /// </summary>
    bool IUdAccountCodeValidation.ValidateAccFormat(string accountCode)
    {
        var invalidChars = new[] { ';' };

        if (accountCode == null || accountCode.Length > 16) return false;

        // Each character is compared, as a one-character string, with every entry of invalidChars,
        // so adding entries to that array widens the rejected set.
        return !Array.Exists(accountCode.ToCharArray(), ch => Array.Exists(invalidChars, ch2 => string.Equals(ch.ToString(), ch2.ToString())));
    }

    /// <summary>
    /// Unlike ValidateAccFormat, this treats the empty string as a missing code.
    /// </summary>
    bool IUdAccountCodeValidation.AccIsNullOrEmpty(string accountCode)
        => string.IsNullOrEmpty(accountCode);
}
