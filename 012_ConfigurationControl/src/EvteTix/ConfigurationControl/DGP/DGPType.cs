/*
 * Declares DGPType, whose members carry fixed numbers that are not contiguous (no member is 8),
 * and DGPDeviceType, whose three members are implicitly numbered 0 to 2.
 */
using System.Windows.Forms;
using ZalvaRel.Configuration;

namespace EvteTix.ConfigurationControl.DGP
{
    public enum DGPType
    {
        DGPStandard = 0,
        DGP1230 = 1,
        DGP1234 = 2, DGP1235 = 3, DGP1238 = 4, DGP125x = 5, 
        DGPAdvanced = 6, DGP1236 = 7, DGP1290 = 9
    };

    public enum DGPDeviceType
    {
        DGPZone, DGPFob, DGPMacroLogic
    };
}
