/*
 * Takes two callbacks: one for numeric progress and one for text messages.
 */
using System;

internal interface IProgressReporter
{
    void SetProgressHandlers(Action<int> progress, Action<string> message);
}
