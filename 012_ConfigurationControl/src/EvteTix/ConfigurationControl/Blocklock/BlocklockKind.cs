namespace EvteTix.ConfigurationControl.Blocklock
{
    /// <summary>
    /// The kinds of door lock the Blocklock wizard creates (one creator each in Blocklock/Creators).
    /// </summary>
    public enum BlocklockKind
    {
        BlocklockA,
        BlocklockBWithRAS,
        LockWithRAS
    }
}
