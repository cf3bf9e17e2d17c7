/*
 * Protocol codes for CID and VDS variants, with fixed values that are not contiguous.
 */
namespace ZENBEZA.ConfigurationControl.AccountEditor
{
    internal enum ProtocolCIDTypes
    {
        OH_CID = 4,
        SMS_CID = 9,
        VIDEO_CID = 15
    }

    internal enum ProtocolVDSTypes
    {
        VDS = 14,
        NVDS = 27
    }
}
