namespace ZalvaRel.Configuration
{
    /// <summary>
    /// Which delegate type a ContextMenuDescriptor holds.
    /// </summary>
    internal enum ActionKind
    {
        Empty,
        Ids,
        Id,
        NoParameter,
        Return
    }
}
