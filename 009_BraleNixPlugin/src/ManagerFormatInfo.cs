using System;
using UdPluginApi.Data;

/// <summary>
/// Interface that defines standard manager file format information.
/// </summary>
internal struct ManagerFormatInfo : IUdManagerFormatInfo
{
    /// <summary>
    /// Gets a user readable description of the file format. This text will be shown in the open/save file dialog 'files
    /// of type' combo box.
    /// </summary>
    string IUdManagerFormatInfo.Description => ResourceStrings.LocalizedText77();

    /// <summary>
    /// Gets a file dialog filter that will be used to show file names that match this file format. If the file type is
    /// used for remote back/restore, then this will not be used when searching for files on the remote host.
    /// </summary>
    string IUdManagerFormatInfo.Filter => "*.BraleNix";

    /// <summary>
    /// Gets unique identifier for file format.
    /// </summary>
    Guid IUdManagerFormatInfo.FormatIdentifier => new Guid("83490A8F-8C97-4099-B7BC-E02BFFCEABB9");

    /// <summary>
    /// Gets a value indicating whether this is a native file format to the device manager.
    /// </summary>
    bool IUdManagerFormatInfo.Native => false;
}
