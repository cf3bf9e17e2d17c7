/*
 * Reports fixed format metadata: a localized description from MessageTexts.jm, a filter and a
 * format GUID built from StringTable entries, and Native false.
 */
using System;

internal struct ManagerFormatInfo : global::UdPluginApi.Data.IUdManagerFormatInfo {
    string global::UdPluginApi.Data.IUdManagerFormatInfo.Description => MessageTexts.jm();

    string global::UdPluginApi.Data.IUdManagerFormatInfo.Filter => StringTable.sl(-1373200707);

    System.Guid global::UdPluginApi.Data.IUdManagerFormatInfo.FormatIdentifier => new System.Guid(StringTable.sl(-1373200567));

    bool global::UdPluginApi.Data.IUdManagerFormatInfo.Native => false;
}
