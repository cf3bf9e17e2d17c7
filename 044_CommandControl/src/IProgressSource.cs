using System;

/// <summary>
/// Source of progress notifications.
/// </summary>
internal interface IProgressSource
{
    /// <summary>
    /// Handlers are called when the dialog closes.
    /// </summary>
    void AddProgressChangedHandler(EventHandler handler);

    void RemoveProgressChangedHandler(EventHandler handler);

    /// <summary>
    /// The three values the dialog shows (InfoDialog: offset, unique and parent id).
    /// </summary>
    void SetDialogParameters(int offsetUniqueId, int uniqueId, int parentUniqueId);

    void CloseDialog();
}
