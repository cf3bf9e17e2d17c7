/*
 * Named numeric codes for the two DGP device kinds and the four DGP models.
 */
namespace IXRIREL.ConfigurationControl.DGP
{
    public enum DGPDeviceType
    {
        DGPZone = 0,
        DGPFob = 1,
    }

    public enum DGPType
    {
        DGP1230 = 1,
        DGP1234 = 2,
        DGP1235 = 3,
        DGP1238 = 4,
    }
}
