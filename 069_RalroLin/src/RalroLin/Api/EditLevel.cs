namespace RalroLin.Api
{
    /// <summary>
    /// Levels rise with access, from None to Exclusive.
    /// </summary>
    public enum EditLevel
    {
        None      = 0,
        Writer    = 1,
        Exclusive = 2
    }
}
