/*
 * Declares the database lookups and updates an account-code check needs: finding a panel by
 * hardware GUID or by panel code, reading both from a device, checking firmware, writing corrected
 * values back, and reporting errors with a format and arguments. UdAccVerificationStatus holds the
 * check's outcomes and UdAccVerificationAction the follow-up actions.
 */
using System;
using UdPluginApi.Framework;
using UdPluginApi.Plugin;

namespace UdPluginApi
{
    public interface IUdAccountValidatorHelper
    {
        bool IsGuidInDB(Guid uuid);
        bool IsAccountCodeInDB(string panelCode);
        /// <summary>
        /// On success both out values hold the device's panel code and hardware GUID.
        /// </summary>
        bool TryReadPanelCodeAndHardwareID(int deviceIdentifier,out string panelCode, out Guid uuid);
        Guid? GetHardwareIDByPanelCode(string panelCode);
        string GetPanelCodeByHardwareID(Guid uuid);
        /// <summary>
        /// The nullable return lets an implementation give no id. There are two overloads, one by
        /// hardware GUID and one by panel code.
        /// </summary>
        int? GetPanelId(Guid guid);
        int? GetPanelId(string panelCode);
        bool CheckPanelFirmware(int deviceIdentifier, IUdDeviceInfo info);
        string GetPanelName(int deviceIdentifier);
        void AdjustHwID(int deviceIdentifier, Guid uuid);
        void AdjustAccountCode(int deviceIdentifier, string panelCode);
        void HardwareIDToDatabase(Guid uuid, string panelCode);
        void Error(int deviceId, int code, string format, params object[] args);
    }
    /// <summary>
    /// Many members are aliases that share a number with an earlier member, so a switch cannot
    /// carry two labels of the same value. For example, Verified, DriverInformationAccepted and
    /// Confirmed all equal OK (2).
    /// </summary>
    public enum UdAccVerificationStatus
    {
        None,
        AccountCodeDisabled,
        OK,
        Conflict,
        ConflictHwId,
        NewPanel,
        Mismatch,
        AccountCodeMismatch,
        AccountCodeNeedSync,
        HardwareIDMismatch,
        Error,
        AccountCodeToPanelSync,
        IncompatibleDevice,
        AssignAccountCode,
        AssignAccountCodeSync,
        DeviceNotFound,
        Subsequent,
        Invalid,
        WrongPanel,
        ValidPanelCode,
        NoPanelCode,
        ExistSameCode,
        ExistDifferentCodes,
        ExistDifferentCodesForFutureDevice,
        ReceivedFromDiscoveredDevice,
        ReceivedFromUnassignedDevice,
        ResolveConflicts,
        AccessPinCodeReverify,
        DeviceTimeout,
        Removed,
        // The account-code check CDC4 (023) shares with BraleNix (009).
        Verified = OK,
        /// <summary>
        /// The explicit Removed + 1 (30) restarts numbering after the aliases. Without it, the
        /// member after Verified would take OK + 1, which is 3, the number of Conflict.
        /// </summary>
        PanelNotFound = Removed + 1,
        PanelNotFoundByHwid,
        BadHardwareID,
        AccountCodeMatchPanelAccountCodeNotMatch,
        HardwareIDMatchButAccountCodeMismatch,
        OtherErrors,
        PanelCodeDisabled,
        BadFirmwareVersion,
        QuestionAccountCodeEmpty,
        OkHwIdsentNowAndVerified,
        OkAccountCodeUpdated,
        ExceptionInvalidName,
        ExceptionAccountCodeNotFound,
        ExceptionAccountCodeClashDetected,
        ExceptionDeviceAccountCodeMismatched,
        // EvteTix (010 PanelImportManager).
        VerificationSuccessful,
        /// <summary>
        /// Numbers continue implicitly: ExceptionDeviceAccountCodeMismatched is 44,
        /// VerificationSuccessful 45, this member 46, and so on to PanelDoesntExist at 54.
        /// </summary>
        VerificationBypassedOldDevice,
        FirmwareVersionCollision,
        ReplacedExistingAccCode,
        SwappedHwIds,
        AccountCodeChanged,
        AccCodeAlreadyInUse,
        ReadFromDatabaseError,
        PanelExists,
        PanelDoesntExist,
        // IXRIREL (001 AccountCodeValidator): its names for the same outcomes.
        NoVerification = None,
        /// <summary>
        /// These take earlier numbers, e.g. DriverIDDiffers is 9 (HardwareIDMismatch) and
        /// DeviceNotInDB is 31 (PanelNotFoundByHwid).
        /// </summary>
        DriverIDDiffers = HardwareIDMismatch,
        DataNotPresentOnDevice = DeviceNotFound,
        DriverInformationAccepted = OK,
        HardwareIDFoundInDB = ConflictHwId,
        PanelEnrolledTwice = Conflict,
        DuplicateSetupAccountNumber = ExistSameCode,
        DriverAccountsDiffers = AccountCodeMismatch,
        PatchFailure = Error,
        DeviceWrongPanelType = WrongPanel,
        DeviceNotInDB = PanelNotFoundByHwid,
        AccountCodeChangedWithoutHandshakeID,
        // The ZENBEZA plug-in's (040) names for the same results.
        Confirmed = OK,
        NotAvailable = AccountCodeDisabled,
        Duplicate = Conflict,
        DuplicateHardwareId = ConflictHwId,
        ChangeAccountCode = AccountCodeMismatch,
        ChangePhysicalDevice = HardwareIDMismatch,
        OldAndNewDifferentFromEachOthrer = Mismatch,
        Outdated = AccountCodeNeedSync,
        UnassociatedAccountCode = NewPanel
    }
    /// <summary>
    /// Numbered 0 to 9 in order; default(UdAccVerificationAction) is None.
    /// </summary>
    public enum UdAccVerificationAction
    {
        None,
        AccountCodeToDatabase,
        AccountCodeToPanel,
        AccountCodeToPanelSync,
        AccountCodeToBoth,
        HardwareIdToDatabase,
        Cancel,
        Break,
        ReidentifyDevice,
        Update
    }
}
