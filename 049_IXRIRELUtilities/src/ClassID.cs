/*
 * Class codes in hex; the values are not contiguous, and 0x06 to 0x09 have no member.
 */
namespace IXRIREL.Utilities
{
    public enum ClassID
    {
        Zone = 0x01,
        Area = 0x02,
        RAS = 0x03,
        DGP = 0x04,
        Panel = 0x05,
        System = 0x0A,
        CommPath = 0x11,
        Fob = 0x1C
    };
}
