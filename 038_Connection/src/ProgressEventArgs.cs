/*
 * Immutable event data pairing a progress index with a message.
 */
using System;

internal sealed class ProgressEventArgs : EventArgs
{
    internal readonly int Index;
    internal readonly string Message;
    internal ProgressEventArgs(int index, string message)
    {
        this.Index = index;
        this.Message = message;
    }
}
