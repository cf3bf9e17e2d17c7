/// <summary>
/// Declares three members: a pending-changes check, snapshot creation, and discard.
/// </summary>
internal interface IPanelSource
{
    bool HasPendingChanges();

    object CreateSnapshot();

    void DiscardChanges();
}
