/// <summary>
/// The images ResourceDataProvider serves. The host asks for a command's image by the command's
/// Identifier (RalroLin's LoadCommandImage), so the values follow the command ids in order.
/// </summary>
internal enum ImageKind
{
    UdpmNonExtendedOrAdvancedPic,
    UdpmNonExtendedOrAdvancedCorrupted,
    UdpmInCommunicationPic,
    HexKeyGracefullyScaled,
    DeviceLoggedpic,
    DeviceUnloggedpic,
    DeviceDisabledthemepic,
    DeviceUnloggedthemepic,
    DeviceUnloggedthemepicAlt,
    UdpmNonConfiguredPic,
    UdpmNonExtendedOrAdvancedPic_32x32,
    UdpmNonExtendedOrAdvancedPic_32x32Alt,
    DeviceUnloggedpic_32x32,
    DeviceDisabledthemepic_32x32,
    DeviceUnloggedthemepic_32x32,
    UdpmNonConfiguredPic_32x32,
}
