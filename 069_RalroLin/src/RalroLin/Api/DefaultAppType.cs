namespace RalroLin.Api
{
    public enum DefaultAppType
    {
        None        = 0,
        MINETEC     = 1,
        ATS8550     = 2,
        /// <summary>
        /// The numeric values may be stored, so they must not be renumbered.
        /// </summary>
        OnlyATS8550 = 3,

        // The programs name themselves; each runs as the application type it serves.
        GuiClient       = ATS8550,
        CommMonitor     = ATS8550,
        ServicesManager = ATS8550,
        Dot4            = ATS8550,
        AsPlugin        = ATS8550
    }
}
