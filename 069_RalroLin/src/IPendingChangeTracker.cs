/// <summary>
/// Contract that reports, as a boolean, whether an implementer has pending changes.
/// </summary>
internal interface IPendingChangeTracker
{
    bool HasPendingChanges();
}
