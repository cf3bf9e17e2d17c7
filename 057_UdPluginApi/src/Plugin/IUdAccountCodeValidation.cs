/*
 * Checks an account code against an outgoing or incoming device connection and returns a
 * UdAccVerificationStatus. The incoming check also returns the stored panel display name. Two
 * helpers test an account code's format and emptiness.
 */
using System;
using UdPluginApi.Framework;

namespace UdPluginApi.Plugin
{
    public interface IUdAccountCodeValidation
    {
        UdAccVerificationStatus VerifyOutPhysicalConnection(int deviceIdentifier, Guid uuid, IUdDeviceInfo info);
        UdAccVerificationStatus VerifyInPhysicalConnection(Guid uuid, IUdDeviceInfo info, out string dbPanelDisplayName);
        bool ValidateAccFormat(string accountCode);
        bool AccIsNullOrEmpty(string accountCode);
    }
}
