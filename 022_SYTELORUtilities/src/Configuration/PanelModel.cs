namespace SYTELOR.Utilities.Configuration
{
    public enum PanelModel
    {
        SYTELOR   = 1,
        CDC4EN = 2,
        ACCIO  = 3,
    }
}
