/*
 * Declares three enums: the DGP models, the device categories a DGP item can be (held in
 * DGPItemData.deviceType), and the wireless DGP input modes.
 */
using System.Windows.Forms;
using ZalvaRel.Configuration;

namespace Classic.ConfigurationControl
{
    public enum DGPType
    {
        DGPFourDoor,
        DGP1230,
        DGP1234,
        DGP1235
    };

    public enum DGPDeviceType
    {
        DGPZone,
        DGPFob,
        DGPCard,
        DGPDoor,
        DGPFLoor,
        DGPMacroLogic
    };



    public enum WirelessDGPMode
    {
        WDGP16InputsMode,
        WDGP32InputsMode,
        WDGP13InputsMode,
        WDGP29InputsMode,
    }
}
