/// <summary>
/// Identifiers of the plug-in's icons and of its commands; the numbers are the ones the host asks
/// for.
/// </summary>
internal enum ResourceImageKind
{
    CdcDevice = 0,
    CsdDevice = 1,
    WarningTriangle = 2,
    Refresh = 3,
    Reboot = 4,
    Computer = 5,
    Upgrade = 6,
    Network = 7,
    CommandControlRunLight = 8,
    CommandControlRunDark = 9,
    InstrumentViewRunLight = 10,
    InstrumentViewRunDark = 11,
    Reserved1 = 3141,
    Reserved2 = 3142,
}
