/*
 * Panel model numbers start at one, so the default value zero matches no member.
 */
namespace SYTELOR.Utilities.Configuration
{
    public enum PanelModel
    {
        SYTELOR   = 1,
        CDC4EN = 2,
        ACCIO  = 3,
        ProNic7 = 4,
        ProNic11 = 5,
        ProNic12 = 6,
    }
}
