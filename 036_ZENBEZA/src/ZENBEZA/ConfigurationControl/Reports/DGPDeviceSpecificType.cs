/*
 * DGP model types. ATS1235 jumps to 3 and CDC4EN to 10, so 2 and 9 are unused.
 */
namespace ZENBEZA.ConfigurationControl.Reports
{
    internal enum DGPDeviceSpecificType
    {
        ATS1210,
        ATS1230,
        ATS1235 = 3,
        ATS1238,
        ATS125x,
        ATS1203,
        ATS1236,
        SYTELOR,
        CDC4EN = 10
    }

}
