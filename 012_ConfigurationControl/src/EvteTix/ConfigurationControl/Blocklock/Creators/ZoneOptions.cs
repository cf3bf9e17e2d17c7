namespace EvteTix.ConfigurationControl.Blocklock.Creators
{
    // The zone option values the lock wizard writes. The panel's own numbering of these options is
    // not in the tree; the members are the ones the wizard names.

    internal enum InputMode
    {
        Secure
    }

    internal enum RestoreMode
    {
        AutoReset
    }

    internal enum TamperDisabled
    {
        No
    }

    internal enum ExitTimeEnabled
    {
        No
    }

    internal enum EntryTimeEnabled
    {
        No
    }

    internal enum IOExpansionDevIds
    {
        Blocklock
    }
}
