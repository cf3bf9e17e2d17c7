/*
 * Panel models are numbered 1 to 8. No member is 0, so default(PanelModel) has no name.
 */
namespace IXRIREL.Utilities
{
    public enum PanelModel
    {
        ATS1000A = 1,
        ATS2000A = 2,
        ATS1000AIP = 3,
        ATS2000AIP = 4,
        ATS1000AC = 5,
        ATS2000AC = 6,
        ATS1000AIPC = 7,
        ATS2000AIPC = 8
    }
}
