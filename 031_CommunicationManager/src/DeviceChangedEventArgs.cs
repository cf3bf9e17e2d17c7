/*
 * An immutable event payload that describes one device change: which device and plugin, its
 * address and source number, what kind of change happened and the account verification status. The
 * short constructor leaves IsFlagged false and Note null. The longer one chains to it and then
 * sets those two fields, so both constructors fill every other field the same way.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UdPluginApi;
using UdPluginApi.Plugin;

[SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP2100:RegionRules", Justification = "Legacy region structure")]
[SuppressMessage("StyleCopPlus.StyleCopPlusRules", "SP0100:AdvancedNamingRules", Justification = "Legacy naming structure")]
internal sealed class DeviceChangedEventArgs : EventArgs
{
    /// <summary>
    /// Public readonly fields, not properties, so they can be set only in a constructor and then
    /// read directly by event consumers.
    /// </summary>
    public readonly DeviceEventKind ChangeKind;
    public readonly int SourceNumber;
    public readonly Uri Address;
    public readonly IUdDeviceInfo DeviceInfo;
    public readonly UdAccVerificationStatus VerificationStatus;
    public readonly bool IsFlagged;
    public readonly Guid PluginType;
    public readonly Guid DeviceIdentifier;
    public readonly string Note;

    public DeviceChangedEventArgs(
        IUdDeviceInfo deviceInfo,
        Guid deviceIdentifier,
        Guid pluginType,
        Uri address,
        int sourceNumber,
        DeviceEventKind changeKind,
        UdAccVerificationStatus verificationStatus)
    {
        DeviceInfo = deviceInfo;
        DeviceIdentifier = deviceIdentifier;
        PluginType = pluginType;
        Address = address;
        SourceNumber = sourceNumber;
        ChangeKind = changeKind;
        VerificationStatus = verificationStatus;
    }

    /// <summary>
    /// Use this overload when the flag and note must travel with the event; the shared fields are
    /// assigned by the chained constructor before the body runs.
    /// </summary>
    public DeviceChangedEventArgs(
        IUdDeviceInfo deviceInfo,
        Guid deviceIdentifier,
        Guid pluginType,
        Uri address,
        int sourceNumber,
        DeviceEventKind changeKind,
        UdAccVerificationStatus verificationStatus,
        bool isFlagged,
        string note)
        : this(deviceInfo, deviceIdentifier, pluginType, address, sourceNumber, changeKind, verificationStatus)
    {
        IsFlagged = isFlagged;
        Note = note;
    }
}
