/*
 * Describes the device template format that the import and export managers offer; its identifier
 * is what they compare against to choose template handling.
 */
using System;
using UdPluginApi.Data;

// Describes the device template file format offered for export.
internal struct DeviceTemplateFormatInfo : IUdManagerFormatInfo
{
    /// <summary>
    /// The members are implemented explicitly, so callers reach them only through
    /// IUdManagerFormatInfo, which is why PanelExportManager casts before reading the identifier.
    /// </summary>
    string IUdManagerFormatInfo.Description
    {
        get { return MessageTexts.txt_DeviceTemplateFormat; }
    }

    string IUdManagerFormatInfo.Filter
    {
        // The filter accepts files of any extension, so a template file is recognised by probing
        // its content, not by its name.
        get { return "Device template (*.*)|*.*"; }
    }

    Guid IUdManagerFormatInfo.FormatIdentifier
    {
        get { return new Guid("00000000-0000-0000-0000-000000000000"); }
    }

    bool IUdManagerFormatInfo.Native
    {
        get { return true; }
    }
}
