/*
 * Subset of PanelModel with only the AVIP models, sharing their values.
 */
namespace EvteTix.Utilities
{
    public enum PanelModelVDS
    {
        ATS1500AVIP = (int)PanelModel.ATS1500AVIP,
        ATS3500AVIP = (int)PanelModel.ATS3500AVIP,
        ATS4500AVIP = (int)PanelModel.ATS4500AVIP
    }
}
