/*
 * Starts and stops a panel: plainly, after a given start value, or driven by a message and
 * command.
 */
using SYTELOR.Panel.Connection.Log.Message;

internal interface IPanelOperations
{
    void Start();
    void Stop();
    void StartAfter(
        int start);
    void StartWithMessage(
        Ace.IMessage message,
        int command);
    void StopWithMessage(
        Ace.IMessage message,
        int command);
}
