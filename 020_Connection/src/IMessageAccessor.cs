/*
 * Gets and sets a value on a message, addressed by an integer index.
 */
using Ace;
using Ace.Ats;
using SYTELOR.Utilities;

internal interface IMessageAccessor
{
    object GetMessageValue(
        IMessage message,
        int index);
    void SetMessageValue(
        IMessage message,
        int index,
        object value);
}
