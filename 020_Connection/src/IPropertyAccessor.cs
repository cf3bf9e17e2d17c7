/*
 * Checks whether a single message property is present, reads its status and value, and writes it.
 */
using Ace;

internal interface IPropertyAccessor
{
    bool IsPropertyPresent(
        IMessage message);
    PropertyStatus GetPropertyStatus(
        IMessage message);
    object GetPropertyValue(
        IMessage message);
    void SetPropertyValue(
        IMessage message,
        object value);
}
