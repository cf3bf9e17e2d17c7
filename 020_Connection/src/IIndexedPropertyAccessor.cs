/*
 * Reads the status and value of one indexed element of a message property, and writes it.
 */
using Ace;

internal interface IIndexedPropertyAccessor
{
    PropertyStatus GetIndexedStatus(
        IMessage message,
        int index);
    object GetIndexedValue(
        IMessage message,
        int index);
    void SetIndexedValue(
        IMessage message,
        int index,
        object value);
}
