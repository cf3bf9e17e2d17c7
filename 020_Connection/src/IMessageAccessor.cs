using Ace;
using Ace.Api;
using Ace.Ats;
using SYTELOR.Utilities;
using SYTELOR.Utilities.Version;

/// <summary>
/// Reads and writes an indexed value in a message.
/// </summary>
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
