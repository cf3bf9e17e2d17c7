using System;

/// <summary>
/// Source of state change events that can be started and stopped.
/// </summary>
internal interface IEventSource
{
    /// <summary>
    /// Handlers added here are called when the source's state changes.
    /// </summary>
    void AddStateChangedHandler(EventHandler handler);

    void RemoveStateChangedHandler(EventHandler handler);

    /// <summary>
    /// Start and Stop control whether state change events are raised.
    /// </summary>
    void Start();

    void Stop();

    void Refresh();
}
