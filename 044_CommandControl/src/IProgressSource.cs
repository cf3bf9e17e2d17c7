using System;

/// <summary>
/// Source of progress notifications.
/// </summary>
internal interface IProgressSource
{
    /// <summary>
    /// Handlers are called when progress is reported or reset.
    /// </summary>
    void AddProgressChangedHandler(EventHandler handler);

    void RemoveProgressChangedHandler(EventHandler handler);

    /// <summary>
    /// Current and total give the fraction done; step names the phase.
    /// </summary>
    void ReportProgress(int current, int total, int step);

    void ResetProgress();
}
