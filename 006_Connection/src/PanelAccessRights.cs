/*
 * Each member is a distinct bit, so rights combine with bitwise OR and None means no rights.
 */
using System;

[Flags]
internal enum PanelAccessRights
{
    None = 0,
    Upload = 1,
    Download = 2,
    LogRead = 4,
    Control = 8,
    Diagnostics = 0x10,
    Monitor = 0x20,
    FirmwareUpgrade = 0x40,
    SkipChangeEncryption = 0x80
}
