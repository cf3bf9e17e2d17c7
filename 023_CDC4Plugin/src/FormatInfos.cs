using System;
using UdPluginApi.Data;

/// <summary>
/// The device file of the plug-in: a device with its data, encrypted (export, backup and the native
/// import share this identifier).
/// </summary>
internal sealed class CdcDeviceConfigFormatInfo : IUdManagerFormatInfo
{
    internal static readonly Guid FormatId = new Guid("5C0E5E4B-2D4F-4C39-9C43-0B6F0D6B2E11");

    string IUdManagerFormatInfo.Description => "CDC4 device";

    string IUdManagerFormatInfo.Filter => "Spectra-Cap";

    Guid IUdManagerFormatInfo.FormatIdentifier => FormatId;

    bool IUdManagerFormatInfo.Native => true;
}

/// <summary>
/// A device exported as an empty template.
/// </summary>
internal struct EmptyFormatInfo : IUdManagerFormatInfo
{
    private static readonly Guid FormatId = new Guid("0E6B9C1A-7A5B-4F5E-8D0C-3B1B8F4E6A22");

    string IUdManagerFormatInfo.Description => "CDC4 template";

    string IUdManagerFormatInfo.Filter => "Spectra-Cap";

    Guid IUdManagerFormatInfo.FormatIdentifier => FormatId;

    bool IUdManagerFormatInfo.Native => true;
}

/// <summary>
/// The backup of a device; backups are matched on the device file's identifier.
/// </summary>
internal sealed class ConfigBackupFormatInfo : IUdManagerFormatInfo
{
    string IUdManagerFormatInfo.Description => "CDC4 backup";

    string IUdManagerFormatInfo.Filter => "Spectra-Cap";

    Guid IUdManagerFormatInfo.FormatIdentifier => CdcDeviceConfigFormatInfo.FormatId;

    bool IUdManagerFormatInfo.Native => true;
}
