using System;

/// <summary>
/// Source of view actions.
/// </summary>
internal interface IViewActionSource
{
    /// <summary>
    /// Handlers run when RaiseAction is called.
    /// </summary>
    void AddActionHandler(EventHandler handler);

    void RemoveActionHandler(EventHandler handler);

    void SetActionText(string text);

    /// <summary>
    /// Numeric value attached to the next raised action.
    /// </summary>
    void SetActionValue(int value);

    void RaiseAction();

    // PirCamDlg's progress dialog (ProgressDialog): its cancel button, closing and progress.
    void AddOnCancelSelected(EventHandler handler);

    void CloseDialog();

    void SetProgress(int percent);
}
