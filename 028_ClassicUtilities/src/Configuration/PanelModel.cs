/*
 * Numbers four panel models from one, so zero names none.
 */
namespace Classic.Utilities.Configuration
{
    public enum PanelModel
    {
        ATS1000 = 1,
        ATS2000 = 2,
        ATS3000 = 3,
        ATS4000 = 4
    }
}
