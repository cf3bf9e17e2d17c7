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
        OnlyATS8550 = 3
    }
}
