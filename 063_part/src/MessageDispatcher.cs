using System;
using System.Threading;
using Ace;

/// <summary>
/// Hands what the link receives to the registered listeners: messages to IEventListener, quoted
/// text to ITextListener, errors to IExceptionListener and link state to IConnectionStateListener.
/// </summary>
internal sealed class MessageDispatcher
{
    private static readonly MessageDispatcher s_default = new MessageDispatcher(null);

    private readonly ISender _sender;
    private IListener[] _listeners = new IListener[0];

    internal MessageDispatcher(ISender sender)
    {
        _sender = sender;
    }

    /// <summary>
    /// A dispatcher without listeners, used while none is set.
    /// </summary>
    internal static MessageDispatcher GetDefault()
    {
        return s_default;
    }

    internal void AddListener(IListener listener)
    {
        IListener[] current = _listeners, original;
        do
        {
            original = current;
            if (Array.IndexOf(original, listener) >= 0)
            {
                return;
            }

            var updated = new IListener[original.Length + 1];
            original.CopyTo(updated, 0);
            updated[original.Length] = listener;
            current = Interlocked.CompareExchange(ref _listeners, updated, original);
        }
        while (current != original);
    }

    internal void RemoveListener(IListener listener)
    {
        IListener[] current = _listeners, original;
        do
        {
            original = current;
            int index = Array.IndexOf(original, listener);
            if (index < 0)
            {
                return;
            }

            var updated = new IListener[original.Length - 1];
            Array.Copy(original, 0, updated, 0, index);
            Array.Copy(original, index + 1, updated, index, original.Length - index - 1);
            current = Interlocked.CompareExchange(ref _listeners, updated, original);
        }
        while (current != original);
    }

    /// <summary>
    /// Returns true when a listener processed the message.
    /// </summary>
    internal bool Dispatch(IMessage message)
    {
        var processed = false;
        foreach (var listener in _listeners)
        {
            var eventListener = listener as IEventListener;
            if (eventListener != null && eventListener.Received(_sender, message))
            {
                processed = true;
            }
        }

        return processed;
    }

    /// <summary>
    /// Returns true when a listener processed the text.
    /// </summary>
    internal bool DispatchText(string text)
    {
        var processed = false;
        foreach (var listener in _listeners)
        {
            var textListener = listener as ITextListener;
            if (textListener != null && textListener.Received(_sender, text))
            {
                processed = true;
            }
        }

        return processed;
    }

    internal void ReportError(Exception error)
    {
        foreach (var listener in _listeners)
        {
            (listener as IExceptionListener)?.ExceptionRaised(_sender, error);
        }
    }

    internal void ReportConnectionState(bool online)
    {
        foreach (var listener in _listeners)
        {
            (listener as IConnectionStateListener)?.ConnectionState(_sender, online);
        }
    }
}
