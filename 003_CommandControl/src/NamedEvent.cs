using System;
using BraleNix.Utilities;

/// <summary>
/// Output column information wrapper
/// </summary>
internal sealed class NamedEvent
{
    /// <summary>
    /// Formatted output column information 
    /// </summary>
    private readonly string _text;
    /// <summary>
    /// Output column identifier
    /// </summary>
    internal readonly short eventCode;
    /// <summary>
    /// Type of the event
    /// </summary>
    internal readonly EventType eventKind;
    /// <summary>
    /// Related subscription
    /// </summary>
    private EventSubscription _subscription;

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="id">Output column identifier</param>
    /// <param name="eventType">Type of the event</param>
    /// <param name="text">Formatted output column information</param>
    internal NamedEvent(short id, EventType eventType, string text)
    {
        // The text is fixed at construction and is what ToString returns for display.
        eventCode = id;
        _text = text;

        eventKind = eventType;
    }

    /// <summary>
    /// Returns the related subscription
    /// </summary>
    internal EventSubscription GetSubscription() => _subscription;

    /// <summary>
    /// Sets the related subscription
    /// </summary>
    /// <param name="subscription">Subscription</param>
    internal void SetSubscription(EventSubscription subscription)
    {
        // The subscription can be replaced or cleared at any time; it is not required at
        // construction.
        _subscription = subscription;
    }

    /// <summary>
    /// Returns a string that represents the current object.
    /// </summary>
    /// <returns>A string that represents the current object.</returns>
    public override string ToString() => _text;
}
