namespace RalroLin.Api
{
    /// <summary>
    /// Levels rise with access, from None to Exclusive.
    /// </summary>
    public enum EditLevel
    {
        None      = 0,
        Writer    = 1,
        Exclusive = 2,

        // Lock levels by the purpose the client locks a device for.
        BaseData   = 3,
        Instance   = 4,
        LockObject = 5,
        SingleUser = 6
    }
}
